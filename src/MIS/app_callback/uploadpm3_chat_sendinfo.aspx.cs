using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CheckFileExtnamespace;
using CheckAppPagesnNamespace;
using DbConnNameSpace;

/// <summary>
///聊天功能：上传语音文件
/// </summary>
public class MIS_app_callback_uploadpm3_chat_sendinfo : System.Web.UI.Page
{
    /// <summary>
    /// 用户账号
    /// </summary>
    protected string username = "";

    /// <summary>
    /// 用户姓名
    /// </summary>
    protected string user_name = "";

    /// <summary>
    /// 部门
    /// </summary>
    protected string user_dept = "";

    /// <summary>
    /// 短职务
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";

    /// <summary>
    /// 职务
    /// </summary>
    protected string user_position_all_code = "";

    /// <summary>
    /// PM3文件名
    /// </summary>
    protected string mp3_name = "";

    /// <summary>
    /// 处理事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.End();

        #region 读取Get/Post过来的参数
        username = Common.FilterWord(Request["username"]);
        mp3_name = Common.FilterWord(Request["mp3_name"]);
        string phone_sn = Common.FilterWord(Request["phone_sn"]);
        string page_sn = Common.FilterWord(Request["page_sn"]);
        #endregion
        // A null or empty value gives "CS" once "CS" is appended, so both cases count as missing.
        if(username+"CS"=="CS" || phone_sn+"CS"=="CS" || page_sn+"CS"=="CS" || mp3_name+"CS"=="CS")
        {
            Response.Write("info_error");
            return;
        }

        #region 对接口调用校验
        CheckAppPagesnNamespace.CheckAppPagesn thisCheck = new CheckAppPagesnNamespace.CheckAppPagesn();
        int pagesn_check_result = thisCheck.check_pagesn(username,phone_sn,page_sn);
        #endregion

        // Any result other than 1 is a failed check and gets "check_error".
        if(pagesn_check_result==1)
        {
            get_user_info(username);

            //把文件流保存为文件
            HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;
            for(int filecount = 0;filecount<files.Count;filecount++)
            {
                //1.文件类型校验
                string thisExt = System.IO.Path.GetExtension(mp3_name).ToLower();
                CheckFileExtnamespace.CheckFileExt thisCheckFile = new CheckFileExtnamespace.CheckFileExt();
                string wrongExtList = thisCheckFile.CheckErrorFileExt(thisExt);
                // A non-empty list means the extension is refused; the loop goes on, so each
                // refused pass writes another "check_error".
                if(wrongExtList!="")
                {
                    Response.Write("check_error");
                    continue;
                }
                //2.文件存储到upload\\video目录下
                string roo_path = Server.MapPath("~")+"Files\\upload\\video\\"+mp3_name+".mp3";
                files[0].SaveAs(roo_path);
            }//end for
        }//end if
        else//对接口调用校验失败
        {
            Response.Write("check_error");
        }//end else

    }//end Page_Load

    /// <summary>
    /// 根据用户名获取用户信息
    /// </summary>
    /// <param name="username"></param>
    private void get_user_info(string username)
    {
        // Single quotes are doubled so the name stays inside the SQL literal, for example O'Neil
        // becomes O''Neil; null is searched as "".
        string strsql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='"+(username ?? "").Replace("'", "''")+"'";
        DbConn myconn3 = new DbConn();
        DataSet userds = myconn3.GetDataSet(strsql,"menuTable");
        DataTable userdt = userds.Tables["menuTable"];
        // With no matching row, the fields keep their defaults.
        if (userdt != null && userdt.Rows.Count>0)
        {
            user_name = userdt.Rows[0]["name"].ToString();
            user_dept = userdt.Rows[0]["userdept"].ToString();
            user_position_all_code = userdt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = userdt.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist code falls back to the same default the field starts with.
            if((user_assist_position_all_code+"CS")=="CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }//get_user_info

    //从左取指定长度字符串
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // length must not exceed param.Length, or Substring throws; an empty param returns "".
            result = param.Substring(0, length);
        }
        return result;
    }
    //从右边取指定长度字符串
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // The last length characters are taken: "abcdef" with 2 gives "ef"; length above
            // param.Length throws.
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
