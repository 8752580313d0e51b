/*
 * Reads, adds, deletes and bulk-updates rows of the ZL_MailReceive table through SqlHelper, and
 * lists each address together with its type name from ZL_MailType.
 */
using System.Data;
using ZoomLa.Model;
using ZoomLa.SQLDAL;

namespace ZoomLa.BLL
{
    public class B_MailReceive
    {
        //邮箱带分类名，分类不存在的邮箱也列出
        private const string SelWithType = "SELECT A.ID, A.ReEmail, A.FromName, A.Type, A.CreateTime, B.TypeName FROM ZL_MailReceive A LEFT JOIN ZL_MailType B ON A.Type = B.ID";

        public DataTable Sel()
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_MailReceive");
        }

        public DataTable SelAll()
        {
            return SqlHelper.ExecuteTable(SelWithType + " ORDER BY A.ID");
        }

        public DataTable SelType(string typeName)
        {
            // Filtering on B.TypeName drops addresses whose Type has no matching ZL_MailType row,
            // because the LEFT JOIN leaves their TypeName null.
            return SqlHelper.ExecuteTable(SelWithType + " WHERE B.TypeName = @p0 ORDER BY A.ID", typeName);
        }

        public int insertEmail(M_MailReceive model)
        {
            return SqlHelper.ExecuteSql("INSERT INTO ZL_MailReceive (ReEmail, FromName, Type, CreateTime) VALUES (@p0, @p1, @p2, @p3)", model.Remail, model.FromName, model.Type, model.CreateTime);
        }

        public bool Del(int id)
        {
            // Returns true only when a row with that ID existed and was deleted.
            return SqlHelper.ExecuteSql("DELETE FROM ZL_MailReceive WHERE ID = @p0", id) > 0;
        }

        public bool DelAdminById(int id)
        {
            return Del(id);
        }

        /// <param name="idList">以逗号分隔的ID</param>
        public bool UpdateByField(string field, string value, string idList)
        {
            // field is placed in the SQL as the column name and idList goes inside IN (...) as
            // given, e.g. "1,2,3"; only value is bound, as @p0.
            return SqlHelper.ExecuteSql("UPDATE ZL_MailReceive SET " + field + " = @p0 WHERE ID IN (" + idList + ")", value) > 0;
        }
    }
}
