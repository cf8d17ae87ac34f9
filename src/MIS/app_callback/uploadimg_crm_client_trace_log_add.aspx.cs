using System;
using System.Data;
using System.IO;
using System.Web;

public partial class MIS_app_callback_uploadimg_crm_client_trace_log_add : System.Web.UI.Page
{
    public MIS_app_callback_uploadimg_crm_client_trace_log_add()
    {
    }

    /// <summary>
    /// user_assist_position_all_code starts at a fixed default so it has a value even when
    /// get_user_info finds no row; get_user_info restores the same value when the stored code is
    /// blank.
    /// </summary>
    protected string username = "", user_name = "", user_dept = "", user_assist_position_all_code = "jalnevik2015", user_position_all_code = "";

    protected string pic_name = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        username = Request["username"] ?? "";
        pic_name = Common.FilterWord(Request["pic_name"] ?? "");
        string new_username = Request["username"] ?? ""; //用图片名称和用户名验证身份，防止别的人通过href跳转

        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        // Appending "CS" and comparing to "CS" is true for both null and empty, so one test covers
        // missing and blank parameters.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || pic_name + "CS" == "CS")
        {
            Response.Write("info_error"); return;
        }
        // new_username is the unfiltered username, so a picture name that FilterWord altered fails
        // this test; Response.End stops the request, so nothing below runs.
        if (pic_name != new_username)
        {
            Response.Write("非法入侵！"); Response.End();
        }
        CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn_test = new CheckAppPagesnNamespace.CheckAppPagesn();
        int Return_Value = CheckAppPagesn_test.check_pagesn(username, phone_sn, page_sn);//如果验证通过，则返回1
        // Any result other than 1 writes "check_error", with no user lookup and no file write.
        if (Return_Value == 1)
        {
            get_user_info(username);

            HttpFileCollection hfs = HttpContext.Current.Request.Files;
            for (int i = 0; i < hfs.Count; i++)
            {
                string imageDir = Path.GetFullPath(Server.MapPath("~") + @"Files\upload\image\");
                // The target name is always pic_name plus ".jpg", whatever extension is checked
                // below; GetFullPath resolves any ".." segments so the prefix test below sees the
                // real target folder.
                string filePath = Path.GetFullPath(Server.MapPath("~") + @"Files\upload\image\" + pic_name + ".jpg");
                string file_name = pic_name;
                string file_ext = "";
                // The extension comes from pic_name after its last dot, capped at 10 characters,
                // lowercased and trimmed of dots: "a.JPG" gives ".JPG", then ".jpg", then "jpg";
                // with no dot the empty string is checked.
                int pos = file_name.LastIndexOf(".");
                string filename = "";
                string newFileName = "";
                if (pos > -1)
                {
                    filename = file_name.Substring(pos);
                    newFileName = file_name.Substring(pos);
                }
                if (filename.Length > 10)
                {
                    filename = Common.Left(filename, 10);
                    newFileName = Common.Left(newFileName, 10);
                }
                if (filename != "") { filename = filename.ToLower(); }
                file_ext = filename;
                file_ext = file_ext.Trim('.');
                CheckFileExtnamespace.CheckFileExt CheckFileExt_test = new CheckFileExtnamespace.CheckFileExt();
                string st = CheckFileExt_test.CheckErrorFileExt(file_ext);
                // A non-empty message from CheckErrorFileExt rejects the extension, and the prefix
                // test rejects a path resolving outside imageDir; either case writes
                // "check_error", skips saving and the loop continues.
                if (st != "" || !filePath.StartsWith(imageDir, StringComparison.OrdinalIgnoreCase))
                {
                    Response.Write("check_error");
                }
                else
                {
                    hfs[0].SaveAs(filePath);
                }
            }
        }
        else
        {
            Response.Write("check_error");
            return;
        }
    }

    private void update_userinf_app()
    {
        string file_path = Server.MapPath("~") + @"Files\user_pic";
        DirectoryInfo di = new DirectoryInfo(file_path);
        FileInfo[] files = di.GetFiles(username + ".jpg");
        string file_sub_fi = files[0].Name;
        if (file_sub_fi == username + ".jpg")
        {
            DbConnNameSpace.DbConn DbConn_test = new DbConnNameSpace.DbConn();
            string safe_username = username.Replace("'", "''");
            string sqlStr = "update userinf_app set pic_state=1,down_pic_user=',"+safe_username+",' where username='"+safe_username+"';";
            DbConn_test.ExecSQL(sqlStr);
        }
    }

    private void get_user_info(string username)
    {
        // Only the first row is read; with no table or no rows, the fields keep their earlier
        // values.
        string SQLStr = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + username.Replace("'", "''") + "'";
        DbConnNameSpace.DbConn DbConn_test = new DbConnNameSpace.DbConn();
        DataSet DS_DataTable = DbConn_test.GetDataSet(SQLStr, "menuTable");
        DataTable menuTable = DS_DataTable.Tables["menuTable"];
        if (menuTable != null)
        {
            if (menuTable.Rows.Count > 0)
            {
                user_name = menuTable.Rows[0]["name"].ToString();
                user_dept = menuTable.Rows[0]["userdept"].ToString();
                user_position_all_code = menuTable.Rows[0]["position_all_code"].ToString();
                user_assist_position_all_code = menuTable.Rows[0]["assist_position_all_code"].ToString();
                if (user_assist_position_all_code + "CS" == "CS") { user_assist_position_all_code = "jalnevik2015"; }
            }
        }
    }

    /// <summary>
    /// Returns "" for an empty string; otherwise length must not exceed param.Length or Substring
    /// throws ArgumentOutOfRangeException, e.g. Left("abcdef", 3) gives "abc".
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// Same rule counted from the end: Right("abcdef", 2) takes Substring(4, 2) and gives "ef".
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
