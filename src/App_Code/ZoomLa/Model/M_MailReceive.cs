/*
 * Holds one ZL_MailReceive row; Remail maps to the ReEmail column, and Type holds a ZL_MailType
 * ID.
 */
using System;

namespace ZoomLa.Model
{
    public class M_MailReceive
    {
        public int ID { get; set; }
        public string Remail { get; set; }
        public int Type { get; set; }
        public string FromName { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
