/*
 * Handles the document server's save callback for one uploaded file, named by visitcode, and
 * answers every request with a small JSON object. It first checks the visitcode length and a SHA1
 * token built from a key stored in the database plus the visitcode. It then looks up the file
 * record and maps its stored path, from the \files\ segment on, under the site root. It reads the
 * JSON request body and, only when status is "2" with a url, downloads the edited file over the
 * original. The first save also backs up the original, and each successful save adds a timestamped
 * copy with a history row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;
using System.Text;
using System.IO;
using System.Web.Script.Serialization;

public partial class mis_uploader_onlyoffice_cb : System.Web.UI.Page
{

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Every reply, errors included, is sent as UTF-8 JSON.
        Response.ContentType = "application/json";
        Response.ContentEncoding = Encoding.UTF8;
        string visitcode = Common.FilterWord(Request["visitcode"] ?? "");
        string tk = Common.FilterWord(Request["tk"] ?? "");
        string file_physical_path = "";
        string file_ext = "";
        string file_hash_name = "";
        string file_weburl = "";
        // visitcode must be 20 to 50 characters after filtering, or the request stops before any
        // database access.
        if (visitcode.Length > 50 || visitcode.Length < 20) { Response.Write("{\"error\":1,\"message\":\"illegal invasion\"}"); return; }
        //验证tk，防止非法文件路径
        string safekey = "";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataTable dt = conn.GetDataSet("select info_content_0 from all_around_information where interid='100024'", "dtcp").Tables["dtcp"];
        if (dt != null && dt.Rows.Count > 0)
        {
            safekey = dt.Rows[0]["info_content_0"].ToString();
        }
        string originaltkstr = safekey + "jalnevik" + visitcode;
        // This call returns an uppercase hex digest and the comparison is case-sensitive, so a
        // lowercase tk does not match.
        string responsetk = FormsAuthentication.HashPasswordForStoringInConfigFile(originaltkstr, "SHA1");
        if (responsetk != tk) { Response.Write("{\"error\":1,\"message\":\"illegal invasion\"}"); return; }
        // oauser is used only in log entries and history rows, and may be at most 50 characters.
        string oauser = Common.FilterWord(Request["oauser"] ?? ""); //oa账号
        if (oauser.Length > 50) { Response.Write("{\"error\":1,\"message\":\"illegal invasion\"}"); return; }
        //根据visitcode判断是否可以在线编辑
        DataTable dt_file = conn.GetDataSet("select top 1 file_ext,file_hash_name,file_physical_path from mis_uploader_fileinf where visitcode='" + visitcode.Replace("'", "''") + "'", "dt").Tables["dt"];
        if (dt_file != null && dt_file.Rows.Count > 0)
        {
            file_hash_name = dt_file.Rows[0]["file_hash_name"].ToString();
            file_physical_path = dt_file.Rows[0]["file_physical_path"].ToString();
            file_ext = dt_file.Rows[0]["file_ext"].ToString();
            //验证文件路径是否有效
            if (file_physical_path.ToLower().Contains("\\files\\"))
            {
                int i = file_physical_path.ToLower().IndexOf("\\files\\");
                // Example: "D:\old\Files\2020\a.docx" becomes "\Files\2020\a.docx", the web url
                // becomes "/Files/2020/a.docx", and the physical path becomes the site root plus
                // "\Files\2020\a.docx".
                file_physical_path = file_physical_path.Substring(i); //截取\files\..
                file_weburl = file_physical_path.Replace('\\','/'); //兼容linux文件路径
                //映射文件物理位置到服务器目录
                file_physical_path = Server.MapPath("~").TrimEnd('\\') + "\\" + file_physical_path.TrimStart('\\'); //映射到物理路径
            }
            else
            {
                Response.Write("{\"error\":1,\"message\":\"illegal fileurl\"}");
                return;
            }
        }
        else
        {
            Response.Write("{\"error\":1,\"message\":\"file not exist\"}");
            return;
        }
        try
        {
            //读取流
            String body;
            using (StreamReader sr = new StreamReader(Request.InputStream, Encoding.UTF8))
            {
                body = sr.ReadToEnd();
            }
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // A JSON object deserializes to a dictionary, which is why ContainsKey and the string
            // indexer work on data.
            dynamic data = serializer.Deserialize<dynamic>(body);

            if (data == null || !data.ContainsKey("key") || !data.ContainsKey("status"))
            {
                Response.Write("{\"error\":1,\"message\":\"Missing required fields\"}");
                return;
            }
            // Any other status, or status 2 without a url, skips file handling and gets the
            // success reply.
            if (data["status"].ToString() == "2" && data.ContainsKey("url"))
            {
                //文档更新，url不为空，只从配置的文档服务器下载
                if (new Uri(data["url"].ToString()).GetLeftPart(UriPartial.Authority) != new Uri(System.Configuration.ConfigurationManager.AppSettings["OnlyOfficeServerUrl"]).GetLeftPart(UriPartial.Authority)) { Response.Write("{\"error\":1,\"message\":\"illegal fileurl\"}"); return; }
                string fileurl = "";
                string p = ""; //路径变量，用在操作文件中
                //先备份一份副本到新路径
                string newFilename = "";
                string rewriteUrl = "";
                //先查询历史版本表中是否存在
                dt_file.Clear();
                // When an earlier history row exists, its path is kept as fileurl for restoring
                // and the original is not backed up again.
                dt_file = conn.GetDataSet("select top 1 id,file_url from mis_uploader_file_history where visitcode='" + visitcode.Replace("'", "''") + "' order by id desc", "dt").Tables["dt"];
                if (dt_file != null && dt_file.Rows.Count > 0)
                {
                    //记录仍保存在表中就直接获取值，不再拷贝
                    fileurl = dt_file.Rows[0]["file_url"].ToString();
                }
                else
                {
                    //加标识代表备份原文件
                    newFilename = DateTime.Now.ToString("yyyyMMddHHmmss") + GenerateStringID() + file_ext;
                    // Replace changes every occurrence of file_hash_name, so the copy lands in the
                    // same folder under the new name.
                    p = file_physical_path.Replace(file_hash_name, newFilename); //替换物理路径
                    rewriteUrl = file_weburl.Replace(file_hash_name, newFilename); //替换url地址
                    // File.Copy without the overwrite flag throws if the target already exists,
                    // which sends the request to the catch.
                    File.Copy(file_physical_path, p);
                    //添加备份原始文件操作日志
                    Common.InsertActionLog("在线编辑文档", visitcode, "", oauser, "备份原文件到新路径", "新路径：" + p);
                    //添加数据库记录文件历史版本,标识为原始版本
                    conn.ExecSQL("insert into mis_uploader_file_history(file_url,file_weburl,visitcode,inputor,origin_flag)values('" + p.Replace("'", "''") + "','" + rewriteUrl.Replace("'", "''") + "','" + visitcode.Replace("'", "''") + "','" + oauser.Replace("'", "''") + "',1)");
                }
                //服务器从指定url地址下载文件到指定路径，覆盖原文件
                using (WebClient client = new WebClient())
                {
                    // The downloaded bytes replace the live file in place, and the backup or
                    // earlier history copy keeps the prior content.
                    byte[] bits = client.DownloadData(data["url"].ToString());
                    File.WriteAllBytes(file_physical_path, bits);
                }
                if (File.Exists(file_physical_path))
                {
                    //添加文件历史记录，自动以时间戳为新文件命名，防止文件覆盖
                    newFilename = DateTime.Now.ToString("yyyyMMddHHmmss") + GenerateStringID() + file_ext;
                    // Each successful save gets its own timestamped copy, so history rows never
                    // share a file.
                    string copypath = file_physical_path.Replace(file_hash_name, newFilename);
                    rewriteUrl = file_weburl.Replace(file_hash_name, newFilename);
                    File.Copy(file_physical_path, copypath);
                    //保存历史记录到数据库
                    conn.ExecSQL("insert into mis_uploader_file_history(file_url,file_weburl,visitcode,inputor)values('" + copypath.Replace("'", "''") + "','" + rewriteUrl.Replace("'", "''") + "','" + visitcode.Replace("'", "''") + "','" + oauser.Replace("'", "''") + "')");
                    Common.InsertActionLog("在线编辑文档", visitcode, "", oauser, "成功更新文档", "");
                }
                else
                {
                    //更新文档失败则复制上一版本替换
                    File.Copy(fileurl, file_physical_path, true);
                    Common.InsertActionLog("在线编辑文档", visitcode, "", oauser, "更新文档失败，已还原上一版本", "");
                }
            }
            // The same reply is sent whether a save was applied or the status needed no action.
            Response.Write("{\"error\":0}");
        }
        catch (Exception ex)
        {
            // The client gets a fixed message, and the exception text goes only to the action log.
            Response.Write("{\"error\":1,\"message\":\"出现错误，管理员可查看操作日志\"}");
            Common.InsertActionLog("在线编辑文档", visitcode, "", oauser, "在线编辑office文档回调报错", ex.Message);
        }
    }

    /// <summary>
    /// 生成GUID字符串
    /// </summary>
    /// <returns></returns>
    private string GenerateStringID()
    {
        // Multiplies (byte + 1) over all 16 GUID bytes in a long, which wraps around in the
        // default unchecked context.
        long i = 1;
        foreach (byte b in Guid.NewGuid().ToByteArray())
            i *= (b + 1);
        // Subtracts the current ticks and formats the result as lowercase hex, so a negative value
        // prints as 16 two's-complement digits.
        return string.Format("{0:x}", i - DateTime.Now.Ticks);
    }
}
