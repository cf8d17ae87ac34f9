/*
 * Handles a posted file upload: it checks the caller's session and looks up the user, works out
 * each file's extension, and saves each permitted file under a year/month folder with a generated
 * name. Each saved file is also recorded with Common.InsertUploadFileBackupList. When the request
 * field oledtoffic is "1", only Office extensions are accepted, each save is written to the action
 * log, and the reply is just "OK". Otherwise the reply is a one-element JSON array with
 * save_sucess and file_src. get_user_info must run before any save, because the log row reads the
 * department it fills in.
 */
using System;
using System.Web;
using System.IO;
using System.Data;
using System.Text;

public partial class MIS_mb_app_save_uploadfile : System.Web.UI.Page
{
    protected string extname = "";
    protected string username = "";
    protected string username_cn = "";
    protected string userdept_cn = "";
    protected string return_pathname = "";// 用于存放 文件的 虚拟路径
    protected string sql_result = "";
    protected string filename = "";
    protected string checkBlackExtResult = "";
    protected string errorExt = "";
    /// <summary>
    /// Any failed check ends the response before the files are touched.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        HttpFileCollection uploadFiles = System.Web.HttpContext.Current.Request.Files;
        username = Common.GetCookie("oabusyusername");
        string judge_type = Request["oledtoffic"];
        // Appending "CS" makes a missing field compare as "CS", so this branch runs only when
        // oledtoffic is exactly "1".
        if ((judge_type + "CS") == "1CS")
        {
            string onlyOfficeSave = new UserEfficacyNameSpace.UserEfficacy().GetUserEfficacy();
        }
        else
        {
            int rc = new UserEfficacyNameSpace.UserEfficacy().mbapp_GetUserEfficacy();
            if (rc != 0) { Response.Write("info_error"); Response.End(); }
        }
        // This also fills username_cn and userdept_cn for later use.
        bool has_user_power = get_user_info(username);
        if (has_user_power == false)
        {
            Response.Write("未通过身份验证，请重新登录");
            Response.End();
        }

        if (uploadFiles.Count > 0)
        {
            for (int i = 0; i < uploadFiles.Count; i++)
            {
                filename = uploadFiles[i].FileName;

                string filesize = uploadFiles[i].ContentLength.ToString();
                filename = Common.FilterWord(filename);

                extname = "";
                // The suffix keeps its dot: "report.final.DOCX" gives ".DOCX", which is lowercased
                // to ".docx" and trimmed to "docx".
                int loc = filename.LastIndexOf(".");
                string fileTitle = "";
                string fileExt = "";
                if (loc > -1)
                {
                    fileTitle = filename.Substring(loc);
                    fileExt = filename.Substring(loc);
                }
                // Suffixes longer than 10 characters are passed through Common.Left with 10.
                if (fileExt.Length > 10){
                    fileTitle = Common.Left(fileTitle, 10);
                    fileExt = Common.Left(fileExt, 10);
                }
                if(fileExt != ""){
                    fileExt = fileExt.ToLower();
                }
                extname = fileExt;
                extname = extname.Trim('.');
                extname = extname.Trim(' ');

                // If the name has no dot, Path.GetExtension is tried next.
                if (extname == "")
                {
                    try{
                        extname = Path.GetExtension(filename);
                        extname = extname.Trim('.');
                        extname = extname.Trim(' ');
                    }catch (Exception){}
                }
                // The last fallback reads the form field filename_sd. It turns each character back
                // into its ISO-8859-1 byte and decodes those bytes as UTF-8. The result also
                // replaces filename, which the log later reports.
                if (extname == "")
                {
                    try{
                        string s = Request.Form["filename_sd"] ?? "";
                        if((s+"CS") != "CS")
                        {
                            byte[] bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(s);
                            filename = System.Text.Encoding.UTF8.GetString(bytes);
                            filename = Common.FilterWord(filename);
                            extname = Path.GetExtension(filename);
                            extname = extname.Trim('.');
                            extname = extname.Trim(' ');
                        }
                    }catch (Exception){}
                }
                if (extname != "")
                {
                    DateTime now = DateTime.Now;
                    // The month has no zero padding, so March 2024 gives files\attmgn\2024\3.
                    string pathname1 = @"files\attmgn\" + now.Year.ToString() + @"\" + now.Month.ToString();

                    // A timestamp to the second, a hex value from GenerateStringID and the user
                    // name together make the stored name.
                    string savename = now.ToString("yyyyMMddHHmmss") + GenerateStringID() + username;
                    string straight_name = savename + "." + extname;
                    string pathname = Server.MapPath("~") + pathname1 + @"\" + straight_name;
                    string DirPath = Server.MapPath("~") + pathname1 + "\\";

                    // This URL-encoded path is what file_src returns for the last saved file.
                    return_pathname = @"\" + pathname1 + @"\" + straight_name;
                    return_pathname = Server.UrlEncode(return_pathname);

                    if(judge_type + "CS" == "1CS" && Array.IndexOf(new string[] { "doc", "docx", "xls", "xlsx", "ppt", "pptx" }, extname.ToLower()) < 0){
                        Response.Write("请上传office格式文件");
                        Response.End();
                    }

                    if (!Directory.Exists(DirPath))
                    {
                        Directory.CreateDirectory(DirPath);
                    }

                    CheckFileExtnamespace.CheckFileExt checkFileExt = new CheckFileExtnamespace.CheckFileExt();
                    // A non-empty result names the blocked extension, and the file is then not
                    // saved.
                    errorExt = checkFileExt.CheckErrorFileExt(extname);
                    if (errorExt!=""){
                        errorExt = "不允许上传的类型 " + errorExt;
                    }
                    else{
                        uploadFiles[i].SaveAs(pathname);

                        int year = now.Year;
                        Common.InsertUploadFileBackupList(year.ToString(), now.Month.ToString(), straight_name, filesize);
                        if (judge_type + "CS" == "1CS"){
                            saveOperationLog();
                        }
                    }
                }
                else
                {
                    errorExt = "获取文件后缀名失败！请使用浏览器上传。";
                }
            }
            // The reply reflects the errorExt value left after the last loop pass.
            if (errorExt == "")
            {
                sql_result = sql_result + "{\"save_sucess\":\"1\",";
                sql_result = sql_result + "\"file_src\":\"" + return_pathname + "\"}";
            }
            else
            {
                sql_result = sql_result + "{\"save_sucess\":\"" + errorExt + "\",";
                sql_result = sql_result + "\"file_src\":\"javascript:void(0);\"}";
            }
        }
        else
        {
            // With no files posted, save_sucess is "0" and file_src is empty.
            sql_result = sql_result + "{\"save_sucess\":\"0\",";
            sql_result = sql_result + "\"file_src\":\"" + return_pathname + "\"}";
        }

        if(judge_type + "CS" == "1CS"){
            Response.Write("OK");
            return;
        }
        Response.Write("[" + sql_result + "]");
    }

    /// <summary>
    /// The user name fills both source_id and inputor. userdept_cn comes from get_user_info, and
    /// every value is quoted through SqlEscape.
    /// </summary>
    private void saveOperationLog(){ // 存储 操作记录
        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
        string currentUserIp = Common.GetIP();
        string CurrentPageName = System.Web.HttpContext.Current.Request.ServerVariables["url"];
        string insertSql = "insert into mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('OA','"
                            +SqlEscape(username)+"','"+SqlEscape(username)+"','"+SqlEscape(userdept_cn)+"',getdate(),'"+SqlEscape(currentUserIp)+"','在线编辑后保存文件："+SqlEscape(filename)+"');";
        dbconn.ExecSQL(insertSql);
    }

    /// <summary>
    /// Returns true only when userinf_view has a row for the name. It reads name and department
    /// from the first row.
    /// </summary>
    private bool get_user_info(string str1)
    {
        bool b = false;
        string Sqlstr = "select ID,name,userdept from userinf_view where username='" + SqlEscape(str1) + "'";
        DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();

        DataSet ds = dbconn.GetDataSet(Sqlstr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null)
        {
            if (dt.Rows.Count > 0)
            {
                username_cn = dt.Rows[0]["name"].ToString();
                userdept_cn = dt.Rows[0]["userdept"].ToString();
                b = true;
            }
        }
        return b;
    }

    private static string SqlEscape(string value)
    {
        // Null becomes "" and each single quote is doubled, so O'Neil becomes O''Neil inside the
        // quoted literal.
        return (value ?? "").Replace("'", "''");
    }
    
    /// <summary>
    /// Multiplies (byte + 1) over the 16 GUID bytes. Bytes 0x0F and 0x01 alone would give 16 × 2 =
    /// 32. It then subtracts the current ticks and formats the result as hex.
    /// </summary>
    private string GenerateStringID(){ 
        long i = 1;
        Guid g = Guid.NewGuid();
        // The default unchecked context lets the long product wrap around instead of throwing.
        foreach (byte b in g.ToByteArray()){ i *= (b + 1); }
        // A negative result prints as two's complement, so -1 becomes "ffffffffffffffff".
        return string.Format("{0:x}", i - DateTime.Now.Ticks);
    }
}
