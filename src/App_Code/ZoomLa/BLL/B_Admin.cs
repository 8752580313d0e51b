/*
 * Guards admin pages: an unauthenticated request is sent to the forms-authentication login page,
 * and its response is ended.
 */
using System.Web;
using System.Web.Security;

namespace ZoomLa.BLL
{
    public class B_Admin
    {
        /// <summary>
        /// 管理员未登录时转到登录页，页面不再执行
        /// </summary>
        public void CheckIsLogin()
        {
            if (!HttpContext.Current.Request.IsAuthenticated)
            {
                FormsAuthentication.RedirectToLoginPage();
                HttpContext.Current.Response.End();
            }
        }
    }
}
