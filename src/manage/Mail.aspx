<%@ Page Language="C#" Inherits="manage_Mail" %>
<!DOCTYPE html>
<html>
<head runat="server">
<meta charset="utf-8" />
<title>邮箱列表</title>
<script type="text/javascript">
function dialogOpen() { var p = document.getElementById("progress"); if (p) p.scrollIntoView(); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div>邮箱分类：<asp:Label ID="lblLabel" runat="server" /></div>
<div>导入邮箱(CSV)：<asp:FileUpload ID="fileImps" runat="server" />
<asp:Button ID="btnImport" runat="server" Text="导入" OnClick="btnImport_Click" />
<asp:LinkButton ID="LinkButton1" runat="server" OnClick="lbtnSaveTempter_Click">下载导入模板</asp:LinkButton></div>
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><asp:Label ID="lblKai" runat="server" /></ContentTemplate></asp:UpdatePanel>
<table border="1">
<tr><th>选择</th><th>别名</th><th>邮箱</th><th>分类</th><th>操作</th></tr>
<asp:Repeater ID="Repeater1" runat="server" OnItemCommand="Lnk_Click">
<ItemTemplate>
<tr><td><input type="checkbox" name="Item" value="<%# Eval("ID") %>" /></td><td><%# Server.HtmlEncode(Eval("FromName").ToString()) %></td><td><%# Eval("ReEmail") %></td><td><%# Server.HtmlEncode(Eval("TypeName").ToString()) %></td>
<td><asp:LinkButton ID="lnkDelete" runat="server" CommandName="DeleteAdmin" CommandArgument='<%# Eval("ID") %>' OnClientClick="return confirm('确定删除此邮箱？');">删除</asp:LinkButton></td></tr>
</ItemTemplate>
</asp:Repeater>
</table>
<div>共 <asp:Label ID="Allnum" runat="server" /> 个邮箱
<asp:Label ID="Toppage" runat="server" /> <asp:Label ID="Nextpage" runat="server" /> <asp:Label ID="Downpage" runat="server" /> <asp:Label ID="Endpage" runat="server" />
页次：<asp:Label ID="Nowpage" runat="server" />/<asp:Label ID="PageSize" runat="server" />页 <asp:Label ID="pagess" runat="server" />
每页 <asp:TextBox ID="txtPage" runat="server" Width="30" AutoPostBack="true" OnTextChanged="txtPage_TextChanged" /> 个
<asp:RangeValidator ID="RangeValidator1" runat="server" ControlToValidate="txtPage" Type="Integer" MinimumValue="1" MaximumValue="1000" Display="Dynamic" ErrorMessage="每页数量须为1-1000的整数" />
转到第 <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" /> 页</div>
<div><asp:Button ID="Button2" runat="server" Text="删除选中" OnClick="btnDeleteAll_Click" OnClientClick="return confirm('确定删除选中的邮箱？');" />
移动选中到 <asp:DropDownList ID="drtype" runat="server" /> <asp:Button ID="Button1" runat="server" Text="移动" OnClick="btnMove_Click" /></div>
</form>
</body>
</html>
