/*
 * Admin page that lists mail-receive addresses in pages, filters them by the TypeName query value,
 * and lets the user delete entries, move them to another type, download a CSV template and import
 * addresses from an uploaded CSV. Page_Load checks the login and builds the type links, then bind
 * picks the rows and Bind pages them into Repeater1 and builds the paging links. Those links carry
 * TypeName, page size and type back in the query string. The import writes a progress page and
 * script calls straight into the response while it inserts rows. Delete and move handlers end with
 * a redirect to Mail.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZoomLa.BLL;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using ZoomLa.Common;
using ZoomLa.Model;

public class manage_Mail : CustomerPageAction
{
    protected ScriptManager ScriptManager1;
    protected Label lblLabel;
    protected UpdatePanel UpdatePanel1;
    protected FileUpload fileImps;
    protected Button btnImport;
    protected LinkButton LinkButton1;
    protected Label lblKai;
    protected Repeater Repeater1;
    protected Label Allnum;
    protected Label Toppage;
    protected Label Nextpage;
    protected Label Downpage;
    protected Label Endpage;
    protected Label Nowpage;
    protected Label PageSize;
    protected Label pagess;
    protected TextBox txtPage;
    protected DropDownList DropDownList1;
    protected RangeValidator RangeValidator1;
    protected Button Button2;
    protected DropDownList drtype;
    protected Button Button1;
    protected HtmlForm form1;

    /// <summary>
    /// Holds the table from the latest bind; Page_Load, bindtype and btnImport_Click declare their
    /// own local dt instead.
    /// </summary>
    DataTable dt = new DataTable();
    B_Admin badmin = new B_Admin();
    M_MailType mmt = new M_MailType();
    B_MailType bmt = new B_MailType();
    M_MailReceive mmr = new M_MailReceive();
    B_MailReceive bmr = new B_MailReceive();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, before any data is read.
        badmin.CheckIsLogin();
        // Type links and the grid are built only on the first request; postback handlers call bind
        // themselves.
        if (!IsPostBack)
        {
            DataTable dt = bmt.Sel();//邮箱分类
            string typeLinks = "";
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (!string.IsNullOrEmpty(dt.Rows[i]["TypeName"].ToString()))
                    {
                        // TypeName is URL-encoded in the href and HTML-encoded in the text; every
                        // link, the last included, is followed by " | ".
                        typeLinks = typeLinks + "<a href=\"Mail.aspx?TypeName=" + Server.UrlEncode(dt.Rows[i]["TypeName"].ToString()) + "\">" + Server.HtmlEncode(dt.Rows[i]["TypeName"].ToString()) + "</a>" + " | ";
                    }
                }
                lblLabel.Text = typeLinks;
            }
            bind();//邮箱数据
            bindtype();
        }
    }

    protected void bind()
    {
        // A non-empty TypeName selects that type's rows, otherwise all rows are loaded.
        string typeName = string.IsNullOrEmpty(Request.QueryString["TypeName"]) ? "" : Request.QueryString["TypeName"];
        if (!string.IsNullOrEmpty(typeName))
        {
            dt = bmr.SelType(typeName);
            Bind(dt);
        }
        else
        {
            dt = bmr.SelAll();
            // When SelAll gives no rows, Bind is not called, so the repeater and paging labels are
            // not rebound.
            if (dt != null && dt.Rows.Count > 0)
            {
                mmr.ID = Convert.ToInt32(dt.Rows[0]["ID"]);
                mmr.Remail = dt.Rows[0]["ReEmail"].ToString();
                mmr.Type = Convert.ToInt32(dt.Rows[0]["Type"]);
                mmr.FromName = dt.Rows[0]["FromName"].ToString();
                mmt.TypeName = dt.Rows[0]["TypeName"].ToString();
                Bind(dt);
            }
        }
    }

    protected void bindtype()
    {
        DataTable dt = bmt.Sel();//分类数据

        // Values are type IDs; btnMove_Click writes the selected one into the "type" field.
        drtype.DataSource = dt;
        drtype.DataValueField = "ID";
        drtype.DataTextField = "TypeName";
        drtype.DataBind();
    }

    protected void Bind(DataTable dt)//绑定数据和列表
    {
        // A posted DropDownList1 value wins over the CurrentPage query value; a missing value
        // converts to 0 and is then raised to 1.
        int currentpage = 0;
        if (Request.Form["DropDownList1"] != null)
        {
            currentpage = Convert.ToInt32(Request.Form["DropDownList1"]);
        }
        else
        {
            currentpage = Convert.ToInt32(Request.QueryString["CurrentPage"]);
        }

        if (currentpage <= 0)
        {
            currentpage = 1;
        }

        PagedDataSource objdata = new PagedDataSource();
        objdata.DataSource = dt.DefaultView;
        objdata.AllowPaging = true;
        // Default is 20 rows; a query txtPage overrides it, and a posted txtPage overrides both
        // because it is assigned last.
        objdata.PageSize = 20;

        if (Request.QueryString["txtPage"] != null && Request.QueryString["txtPage"] != "")
        {
            objdata.PageSize = Convert.ToInt32(Request.QueryString["txtPage"]);
        }

        if (Request.Form["txtPage"] != null && Request.Form["txtPage"] != "")
        {
            objdata.PageSize = Convert.ToInt32(Request.Form["txtPage"]);
        }

        // Pages are 1-based for the user and 0-based in PagedDataSource.
        objdata.CurrentPageIndex = currentpage - 1;
        // If one page holds every row, page 1 is forced: 15 rows at size 20 shows page 1 whatever
        // was requested.
        if (dt != null && objdata.PageSize >= dt.Rows.Count)
        {
            objdata.CurrentPageIndex = 0; currentpage = 1;
        }

        Repeater1.DataSource = objdata;
        Repeater1.DataBind();

        Allnum.Text = dt.Rows.Count.ToString();

        // Example: 45 rows at size 20 gives 3 pages; on page 3 DownPage would be 4, so it is
        // clamped to 3 and Downpage is disabled.
        int pagecount = objdata.PageCount;
        int UpPage = currentpage - 1;
        int DownPage = currentpage + 1;
        if (pagecount <= currentpage)
        {
            DownPage = pagecount;
            Downpage.Enabled = false;
        }
        else
        {
            Downpage.Enabled = true;
        }

        // On page 1 UpPage is 0, so Nextpage, which holds the previous-page link, is disabled.
        if (UpPage <= 0)
        {
            UpPage = 0;
            Nextpage.Enabled = false;
        }
        else
        {
            Nextpage.Enabled = true;
        }

        // Both values are URL-encoded because they are concatenated into unquoted href attributes.
        string typeName = Server.UrlEncode(string.IsNullOrEmpty(Request.QueryString["TypeName"]) ? "" : Request.QueryString["TypeName"]);
        string typeParam = Server.UrlEncode(Request["type"] ?? "");
        // Currentpage=0 lands on page 1 because Bind raises values of 0 or less to 1.
        Toppage.Text = "<a href=?Currentpage=0&TypeName=" + typeName + "&txtPage=" + objdata.PageSize + "&type=" + typeParam + ">首页</a>";
        if (Nextpage.Enabled)
        {
            Nextpage.Text = "<a href=?Currentpage=" + UpPage.ToString() + "&TypeName=" + typeName + "&txtPage=" + objdata.PageSize + "&type=" + typeParam + ">上一页</a>";
        }
        else
        {
            Nextpage.Text = "上一页";
        }

        if (Downpage.Enabled)
        {
            Downpage.Text = "<a href=?Currentpage=" + DownPage.ToString() + "&TypeName=" + typeName + "&txtPage=" + objdata.PageSize + "&type=" + typeParam + ">下一页</a>";
        }
        else
        {
            Downpage.Text = "下一页";
        }

        Endpage.Text = "<a href=?Currentpage=" + pagecount.ToString() + "&TypeName=" + typeName + "&txtPage=" + objdata.PageSize + "&type=" + typeParam + ">尾页</a>";
        Nowpage.Text = currentpage.ToString();
        PageSize.Text = pagecount.ToString();
        txtPage.Text = objdata.PageSize.ToString();
        // The jump list is rebuilt with 1..pagecount on every bind, then the item equal to the
        // current page is selected.
        DropDownList1.Items.Clear();

        for (int i = 1; i <= pagecount; i++)
        {
            DropDownList1.Items.Add(i.ToString());
        }

        for (int i = 0; i < DropDownList1.Items.Count; i++)
        {
            if (DropDownList1.Items[i].Value == Nowpage.Text)
            {
                DropDownList1.SelectedValue = Nowpage.Text;
            }
        }
    }

    protected void txtPage_TextChanged(object sender, EventArgs e)
    {
        ViewState["page"] = "1";
        bind();
    }
    /// <summary>
    /// Bind reads the newly posted DropDownList1 value as the page number.
    /// </summary>
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)//下拉页数
    {
        bind();
    }

    /// <summary>
    /// CommandArgument is the row ID; after a successful delete, the redirect drops the query
    /// string, so the type filter and page are reset. A failed delete does nothing.
    /// </summary>
    protected void Lnk_Click(object sender, RepeaterCommandEventArgs e)
    {
        if (e.CommandName == "DeleteAdmin")
        {
            if (bmr.DelAdminById(Convert.ToInt32(e.CommandArgument)))
            {
                bind();
                //回到刷新页面
                Response.Redirect("Mail.aspx");
            }
        }
    }

    protected void btnImport_Click(object sender, EventArgs e)
    {
        // beginProgress writes and flushes the progress page before the upload is checked or read.
        Page.ClientScript.RegisterStartupScript(GetType(), "", "<script>dialogOpen()</script>");
        beginProgress();
        //上传文件
        string filename = fileImps.FileName;//获得上传文件名
        // ToLower makes the check case-insensitive, so ".CSV" is accepted.
        string fileExtension = Path.GetExtension(filename).ToLower();
        if (fileExtension != ".csv")
        {
            Response.Write("<script>alert('上传的文件不是符合扩展名csv,请重新选择!')</script>");
            return;
        }
        // The file is saved under the client's file name in ~/xls/, which is created if missing.
        string filepath = Server.MapPath("~/xls/");//获得我们在项目中建的文件夹
        if (!FileSystemObject.IsExist(filepath, FsoMethod.Folder))
        {
            FileSystemObject.CreateFileFolder(filepath);
        }
        try
        {
            fileImps.SaveAs(filepath + filename);//保存文件
        }
        catch(Exception ex)
        {
            throw ex;
        }
        DataTable dt = new DataTable();
        FileStream fs = new FileStream(filepath + filename, FileMode.Open, FileAccess.Read);
        // Encoding.Default is the system ANSI code page, matching the GB2312 template that Educe
        // writes.
        StreamReader sr = new StreamReader(fs, Encoding.Default);
        try
        {
            string line = "";
            string[] aryline;
            int tableColumn = 0;
            bool firstLine = true;
            // The first line supplies the column names; later lines are split on plain commas with
            // no quote handling. Fields beyond the header are dropped, and missing ones stay
            // empty.
            while ((line = sr.ReadLine()) != null)
            {
                aryline = line.Split(',');
                if (firstLine)
                {
                    firstLine = false;
                    tableColumn = aryline.Length;
                    //创建列
                    for (int i = 0; i < tableColumn; ++i)
                    {
                        DataColumn dc = new DataColumn(aryline[i]);
                        dt.Columns.Add(dc);
                    }
                }
                else
                {
                    DataRow dr = dt.NewRow();
                    for (int j = 0; j < tableColumn && j < aryline.Length; ++j)
                    {
                        dr[j] = aryline[j];
                    }
                    dt.Rows.Add(dr);
                }
            }
            sr.Close();//关闭前要把流都关闭
            fs.Close();
        }
        catch (Exception ex)
        {
            throw ex;
        }
        finally//不管有没有程序 都运行
        {
            // Runs after success or failure, closes the streams and deletes the saved upload.
            sr.Close();//关闭前要把流都关闭
            fs.Close();
            if (File.Exists(filepath + filename))
            {
                File.Delete(filepath + filename);
            }
        }

        int successnum = 0;
        int failnum = 0;

        // Progress is reported per row: with 4 rows it is 25, 50, 75, 100.
        int count = dt.Rows.Count;
        for (int i = 0; i < count; i++)
        {
            double rowNum = i + 1;
            int RealPercentage = Convert.ToInt32((rowNum / count) * 100);
            setProgress(RealPercentage);

            M_MailReceive mmr = new M_MailReceive();
            // The 别名 and 邮箱 columns must exist in the header; Educe's template provides both
            // names.
            mmr.FromName = dt.Rows[i]["别名"].ToString();
            mmr.Remail = dt.Rows[i]["邮箱"].ToString();
            // Every imported address gets Type 2.
            mmr.Type = 2;
            mmr.CreateTime = DateTime.Now;
            // Rows that pass both checks but where insertEmail does not return 1 are counted in
            // neither total.
            if (Filtered(dt.Rows[i]["邮箱"].ToString()) && RegexMailValid(dt.Rows[i]["邮箱"].ToString()))
            {
                if (bmr.insertEmail(mmr) == 1)
                {
                    successnum++;
                }
            }
            else
            {
                failnum++;
            }
        }

        finishProgress();

        // Reports both counts and then sends the browser back to Mail.aspx.
        Response.Write("<script>alert('导入" + successnum + "封邮箱！" + failnum + "封邮箱重复或不符合邮箱地址规则！！');location.href='Mail.aspx';</script>");
    }

    /// <summary>
    /// 判断邮箱是否符合邮箱规则
    /// </summary>
    /// <param name="str">需要判断的邮箱地址</param>
    private bool RegexMailValid(string str)
    {
        string pattern = @"^[\w-]+(\.[\w-]+)*@[\w-]+(\.[\w-]+)+$";
        if (Regex.IsMatch(str, pattern))
        {
            return true;
        }
        return false;
    }

    protected bool Filtered(string mail)
    {
        //功能是过滤重复的邮箱的
        DataTable dtt = bmr.Sel();
        // The whole table is reloaded for each address and compared exactly, so case differences
        // count as different addresses.
        for (int u = 0; u < dtt.Rows.Count; u++)
        {
            if (dtt.Rows[u]["ReEmail"].ToString().Equals(mail))
            {
                return false;
            }
        }

        return true;
    }

    protected void lbtnSaveTempter_Click(object sender, EventArgs e)
    {
        Educe();
    }

    private void Educe()
    {
        string header = "别名,";
        header += "邮箱,";
        // File name is the current date as yyyyMMdd followed by a label; it is URL-encoded in
        // Content-Disposition and the body is sent as GB2312.
        string tableName = DateTime.Now.ToString("yyyyMMdd") + "邮箱列表导入模板";
        StringWriter stringWriter = new StringWriter();
        stringWriter.WriteLine(header);
        Response.AddHeader("Content-Disposition", "attachment; filename=" + Server.UrlEncode(tableName) + ".csv");
        Response.ContentEncoding = Encoding.GetEncoding("GB2312");
        Response.Write(stringWriter.ToString());
        // Ends the response so that no page markup follows the CSV header.
        Response.End();
    }

    protected void btnDeleteAll_Click(object sender, EventArgs e)
    {
        // Item carries the selected checkbox values, joined by commas.
        if (Request.Form["Item"] == null)
        {
            return;
        }

        string IDlist = Request.Form["Item"];
        string[] ids = IDlist.Split(',');

        try
        {
            if (ids.Length > 0)
            {
                foreach (string id in ids)
                {
                    // An exception on any ID jumps to the error message, so the remaining IDs are
                    // not deleted.
                    bmr.Del(DataConverter.CLng(id));
                }
            }
        }
        catch
        {
            function.WriteErrMsg("删除失败");
        }

        bind();
        Response.Redirect("Mail.aspx");
    }

    protected void btnMove_Click(object sender, EventArgs e)
    {
        string IDList = Request.Form["Item"];
        string typeStr = drtype.SelectedValue;
        if (!string.IsNullOrEmpty(IDList))
        {
            string[] ids = IDList.Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                // Each entry is passed through CLng, so only numeric text reaches the list given
                // to UpdateByField.
                ids[i] = DataConverter.CLng(ids[i]).ToString();
            }
            IDList = string.Join(",", ids);
            // Sets the "type" field of every listed row to the ID chosen in drtype.
            if (bmr.UpdateByField("type", typeStr, IDList))
            {
                bind();
            }
        }

        // Redirects whether or not anything was moved.
        Response.Redirect("Mail.aspx");
    }

    private void beginProgress()
    {
        // ProgressBar.html is read from the page's own folder as GB2312, and the flush lets the
        // browser show it before the rows are processed.
        string ProgressPath = Path.Combine(Server.MapPath("."), "ProgressBar.html");//邮箱进度条页面
        StreamReader sr = new StreamReader(ProgressPath, Encoding.GetEncoding("GB2312"));
        string str = sr.ReadToEnd();
        sr.Close();
        Response.Write(str);
        Response.Flush();
    }

    private void setProgress(int percent)
    {
        // The name SetPorgressBar, spelled as here, is what the progress page's script is called
        // by; each call is flushed so the bar moves during the import.
        string str = "<script>SetPorgressBar('" + percent.ToString() + "'); </script>";
        Response.Write(str);
        Response.Flush();
    }

    private void finishProgress()
    {
        // Signals the progress page that the import loop has finished, before the summary alert is
        // written.
        string str = "<script>SetCompleted();</script>";
        Response.Write(str);
        Response.Flush();
    }
}
