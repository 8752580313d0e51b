/*
 * Lists the ID and name of every mail type from ZL_MailType, ordered by ID.
 */
using System.Data;
using ZoomLa.SQLDAL;

namespace ZoomLa.BLL
{
    public class B_MailType
    {
        public DataTable Sel()
        {
            return SqlHelper.ExecuteTable("SELECT ID, TypeName FROM ZL_MailType ORDER BY ID");
        }
    }
}
