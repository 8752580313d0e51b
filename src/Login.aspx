<%-- Stand-in for the CMS's admin sign-in, which is not in this source: ASP.NET Forms authentication against the <credentials> in web.config. --%>
<%@ Page Language="C#" %>
<script runat="server">
    string msg = "";
    void Page_Load(object sender, EventArgs e)
    {
        string name = Request.Form["name"];
        if (name == null) return;
        if (FormsAuthentication.Authenticate(name, Request.Form["password"]))
        {
            FormsAuthentication.SetAuthCookie(name, false);
            Response.Redirect("~/manage/Mail.aspx");
        }
        msg = "用户名或密码错误";
    }
</script>
<!DOCTYPE html>
<html><head><meta charset="utf-8" /><title>管理员登录</title></head>
<body><form method="post">
用户名 <input name="name" /> 密码 <input name="password" type="password" /> <input type="submit" value="登录" /> <%= msg %>
</form></body></html>
