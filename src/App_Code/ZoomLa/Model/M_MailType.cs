/*
 * Carries a mail type name, matching the TypeName column of ZL_MailType.
 */
namespace ZoomLa.Model
{
    public class M_MailType
    {
        public string TypeName { get; set; }
    }
}
