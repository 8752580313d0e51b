/*
 * Runs SQL against the SQLite file App_Data/mail.db, with a new connection for each call and
 * arguments bound by their position.
 */
using System.Data;
using System.Web.Hosting;
using Mono.Data.Sqlite;

namespace ZoomLa.SQLDAL
{
    /// <summary>
    /// 数据库访问：SQLite 数据库 App_Data/mail.db，参数依次为 @p0, @p1 ...
    /// </summary>
    public static class SqlHelper
    {
        private static SqliteCommand CreateCommand(string sql, object[] args)
        {
            SqliteConnection conn = new SqliteConnection("Data Source=" + HostingEnvironment.MapPath("~/App_Data/mail.db"));
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
            {
                // The position sets the name: ExecuteSql(sql, "a", 3) binds @p0 = "a" and @p1 = 3.
                cmd.Parameters.AddWithValue("@p" + i, args[i]);
            }
            return cmd;
        }

        public static DataTable ExecuteTable(string sql, params object[] args)
        {
            DataTable dt = new DataTable();
            using (SqliteCommand cmd = CreateCommand(sql, args))
            using (cmd.Connection)
            {
                // Fill opens and closes the connection itself, so no Open call is needed here; the
                // using blocks dispose of the command and the connection.
                new SqliteDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }

        public static int ExecuteSql(string sql, params object[] args)
        {
            using (SqliteCommand cmd = CreateCommand(sql, args))
            using (cmd.Connection)
            {
                // ExecuteNonQuery needs an open connection, and it returns the number of rows
                // changed.
                cmd.Connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
