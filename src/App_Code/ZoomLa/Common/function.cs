/*
 * Writes an HTML-encoded error message and ends the response, so any markup in msg shows as plain
 * text.
 */
using System.Web;

namespace ZoomLa.Common
{
    public static class function
    {
        /// <summary>
        /// 输出错误信息并结束页面
        /// </summary>
        public static void WriteErrMsg(string msg)
        {
            HttpContext.Current.Response.Write(HttpUtility.HtmlEncode(msg));
            HttpContext.Current.Response.End();
        }
    }
}
