using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using CheckAppPagesnNamespace;
using CheckFileExtnamespace;
using DbConnNameSpace;

public partial class MIS_app_callback_uploadimg : System.Web.UI.Page
{
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// This is the starting value, and get_user_info puts the same literal back when the stored
    /// value is empty.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";  

    protected void Page_Load(object sender, EventArgs e)
    {
        //获取传过来的参数
        username = Common.FilterWord(Request["username"]==null ? "" :Request["username"]);
        //完整 用户名/机身码/项目码
        string username_whole = Request["username"] == null ? "" : Request["username"];
        string phone_sn = Request["phone_sn"] == null ? "" : Request["phone_sn"];
        string page_sn = Request["page_sn"] == null ? "" : Request["page_sn"];
        //是否提交了，判断是否为空格
        if (username+"CS" =="CS" || phone_sn+"CS" =="CS" || page_sn+"CS" =="CS")
        {
            // Adding "CS" and comparing with "CS" is true only for an empty string, so any missing
            // parameter ends up here.
            Response.Write("info_error");
            Response.End();
            return;
        }
        //是不是违法入侵
        if (username != username_whole)
        {
            // This is reached when Common.FilterWord returned something other than the raw
            // username. Response.End ends the response before the checks below run.
            Response.Write("非法入侵！");
            Response.End();
        }

        //根据信息判断是真的用户过来的
        CheckAppPagesnNamespace.CheckAppPagesn check_sn_bl = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_state = check_sn_bl.check_pagesn(username, phone_sn, page_sn);
                
        //如果不为空返回1
        if (check_state == 1)
        {
            //获取基本用户信息
            get_user_info(username);


            //获取上传的文件
            HttpFileCollection uploadFiles = System.Web.HttpContext.Current.Request.Files;
            for (int i = 0; i < uploadFiles.Count; i++)
            {
                //要上传的文件
                string uploadDir = System.IO.Path.GetFullPath(Server.MapPath("~") + "Files\\user_pic\\");
                // GetFullPath resolves any "..\" in the username. For example, "..\x" resolves to
                // Files\x.jpg, whose directory is not user_pic, so the comparison below rejects
                // it.
                string uploadPath = System.IO.Path.GetFullPath(uploadDir + username + ".jpg");
                //判断文件的类型 
                String formatName = System.IO.Path.GetExtension(uploadPath).ToLower();
                CheckFileExtnamespace.CheckFileExt check_bl = new CheckFileExtnamespace.CheckFileExt();
                // An empty result means the extension is accepted. The extension always comes from
                // the ".jpg" suffix of uploadPath.
                string checkstate = check_bl.CheckErrorFileExt(formatName);
                if (!string.Equals(System.IO.Path.GetDirectoryName(uploadPath), uploadDir.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                {
                    Response.Write("check_error");
                }
                else if ("" != checkstate)
                {
                    Response.Write("check_error");
                }
                else
                {
                    // SaveAs replaces any existing picture, because the file name depends only on
                    // the username.
                    uploadFiles[0].SaveAs(uploadPath);
                }
            }


            //更新数据库用户信息
            update_userinf_app();
        }
        else
        {
            // check_pagesn did not return 1, so nothing is saved or updated.
            Response.Write("check_error");
        }
    }

    /// <summary>
    /// The update runs after the upload loop whether or not that loop saved anything, so a picture
    /// already on disk also sets pic_state to 1.
    /// </summary>
    private void update_userinf_app()
    {
        //获取上传的文件
        string uploadPath = Server.MapPath("~") + "Files\\user_pic";
        DirectoryInfo dir = new DirectoryInfo(uploadPath);
        FileInfo[] finfo = dir.GetFiles(username + ".jpg");
        if (finfo.Length == 0)
        {
            return;
        }

        string filename = finfo[0].Name;
        if (filename == (username + ".jpg"))
        {
            DbConn dbconn_bl = new DbConn();
            string sqlup;
            // Doubling single quotes keeps the name inside the SQL literal; for example, o'k
            // becomes o''k.
            string safe_username = username.Replace("'", "''");
            // For the username ab, down_pic_user becomes ",ab,".
            sqlup = "update userinf_app set pic_state=1,down_pic_user=',"+safe_username+",' where username='" +safe_username+ "';";
            dbconn_bl.ExecSQL(sqlup);
        }
    }

    /// <summary>
    /// Only the first matching row is read. If there is no row, every field keeps its initial
    /// value.
    /// </summary>
    private void get_user_info(String username)
    {
        string strSql;
        
        strSql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + username.Replace("'", "''") + "'";
        DbConn dbconn_bl = new DbConn();          
        DataSet userinfo = dbconn_bl.GetDataSet(strSql, "menuTable");
        DataTable userTable = userinfo.Tables["menuTable"];
        if (userTable != null && userTable.Rows.Count > 0)
        {
            user_name = userTable.Rows[0]["name"].ToString();
            user_dept = userTable.Rows[0]["userdept"].ToString();
            user_position_all_code = userTable.Rows[0]["position_all_code"].ToString();            
            user_assist_position_all_code = userTable.Rows[0]["assist_position_all_code"].ToString();
        
            if(user_assist_position_all_code+"CS"=="CS")
            {
             user_assist_position_all_code = "jalnevik2015";
            }
        }        
    }

    /// <summary>
    /// An empty param gives "". A length greater than param.Length makes Substring throw.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }

        //return the result of the operation
        return result;
    }
    private string Right(string param, int length)
    {
        //start at the index based on the lenth of the sting minus
        //the specified lenth and assing it a variable
        string result = "";
        if (param.Length > 0)
        {
            // The start index is the string's length minus length. For example, "abcdef" with 2
            // starts at 4 and returns "ef".
            result = param.Substring(param.Length - length, length);
        }

        //return the result of the operation
        return result;
    }   
}
