namespace ZoomLa.BLL
{
    /// <summary>
    /// 后台页面的基类
    /// </summary>
    public class CustomerPageAction : System.Web.UI.Page
    {
    }
}
