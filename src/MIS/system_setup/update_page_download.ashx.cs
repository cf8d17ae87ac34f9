/*
 * Reads one page_version row with download_flag 2 and downloads the files it names from the
 * UpdatePageUrl base to matching paths under the site root. These are the page, its compiled form
 * and a DLL. Progress goes back as script that writes into the parent frame. Afterwards the row's
 * page_site gets redirect_back set to 1 and the browser moves to that page after one second. When
 * no row matches, the parent frame shows a completion message instead.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Data.SqlClient;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.IO;
using System.Data.SqlClient;

public class update_page_download : System.Web.IHttpHandler
{

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/html";
        // GetUserEfficacy runs before any query or download in this request.
        UserEfficacyNameSpace.UserEfficacy userefficacy_manage = new UserEfficacyNameSpace.UserEfficacy();
        userefficacy_manage.GetUserEfficacy();
        DbConnNameSpace.DbConn myConn = new DbConnNameSpace.DbConn();

        DataSet DS_3;
        DataTable Dtbl_a;

        string page_site = "";
        string page_compiled_name = "";
        string page_dll_name = "";
        var finish_page_url = HttpContext.Current.Request["finish_page_url"];

        // The query uses top 1, so each request handles at most one pending page row.
        String Sql_get_update_page_url = "select top 1 page_site,page_compiled_name,page_dll_name from page_version where download_flag=2";
        DS_3 = myConn.GetDataSet(Sql_get_update_page_url, "menuTable");
        Dtbl_a = DS_3.Tables["menuTable"];

        if (Dtbl_a != null && Dtbl_a.Rows.Count > 0)
        {
            page_site = Dtbl_a.Rows[0]["page_site"].ToString();
            page_compiled_name = Dtbl_a.Rows[0]["page_compiled_name"].ToString();
            page_dll_name = Dtbl_a.Rows[0]["page_dll_name"].ToString();
        }

        // The parent frame's total_num element gets the row count, which is only ever 0 or 1
        // because of top 1.
        HttpContext.Current.Response.Write(@"<script>window.parent.document.getElementById('total_num').innerHTML='" + Dtbl_a.Rows.Count + "';</script>");

        if (Dtbl_a.Rows.Count == 0)
        {
            HttpContext.Current.Response.Write(@"<script>window.parent.document.getElementById('update_auto_p_cscs').innerHTML ='<br><br><br><br><img src=""/mis/images/downloads.gif"" width=""48"" height=""48"" border=""0""><br><span style=""font-weight:bold;color:green;"" >升级完成，请重新进入！！！</span></p>';</script>");
        }

        // The string plus "CS" equals "CS" only when the string is empty, so this block runs only
        // when page_site has a value.
        if (page_site + "CS" != "CS")
        {
            string url = System.Configuration.ConfigurationManager.AppSettings["UpdatePageUrl"] + page_site;
            string name = Path.GetFileName(url);
            string path = HttpContext.Current.Server.MapPath("/");
            // Example: a root of C:\site\ and a page_site of /mis/a/b.aspx give
            // C:\site\\mis\a\b.aspx. The next line collapses that to C:\site\mis\a\b.aspx, and the
            // line after removes b.aspx, leaving the folder C:\site\mis\a\.
            path += page_site.Replace("/", @"\");
            path = path.Replace(@"\\", @"\");
            // Replace removes every occurrence of the file name, not only the final one.
            path = path.Replace(name, "");
            if (url + "CS" != "CS")
            {
                HttpRemoteDownload Downloader = new HttpRemoteDownload(url, path);
                Downloader.DownloadFile();
                HttpContext.Current.Response.Write(url + "<br>");
                HttpContext.Current.Response.Write(path + "<br>");
                HttpContext.Current.Response.Write(name + "<br>");
            }
        }

        if (page_compiled_name + "CS" != "CS")
        {
            string url = System.Configuration.ConfigurationManager.AppSettings["UpdatePageUrl"] + page_compiled_name;
            string path = HttpContext.Current.Server.MapPath("/");
            // Unlike the page_site path, this one keeps the file name and does not collapse double
            // backslashes.
            path += page_compiled_name.Replace("/", @"\");
            if (url + "CS" != "CS")
            {
                string name = Path.GetFileName(url);
                HttpRemoteDownload Downloader = new HttpRemoteDownload(url, path);
                Downloader.DownloadFile();
                HttpContext.Current.Response.Write(name + "<br>");
            }
        }

        if (page_dll_name + "CS" != "CS")
        {
            string url = System.Configuration.ConfigurationManager.AppSettings["UpdatePageUrl"] + page_dll_name;
            string path = HttpContext.Current.Server.MapPath("/");
            path += page_dll_name.Replace("/", @"\");
            if (url + "CS" != "CS")
            {
                string name = Path.GetFileName(url);
                HttpRemoteDownload Downloader = new HttpRemoteDownload(url, path);
                Downloader.DownloadFile();
                HttpContext.Current.Response.Write(name + "<br>");
            }
        }

        if (page_site + "CS" != "CS")
        {
            // Apostrophes are doubled so the value stays inside the quoted SQL literal.
            string Sql_set_update_log = "update page_version set redirect_back=1 where page_site='" + page_site.Replace("'", "''") + "';";
            myConn.ExecSQL(Sql_set_update_log);

            HttpContext.Current.Response.Write(page_site + "<br>");
            // The browser is sent to page_site after 1000 ms.
            HttpContext.Current.Response.Write(@"<script>setTimeout(""window.self.location='" + page_site + @"';"",1000);</script>");
        }
    }

    public bool IsReusable
    {
        get
        {
            // Returning false means ASP.NET does not reuse this handler instance for another
            // request.
            return false;
        }
    }
}
