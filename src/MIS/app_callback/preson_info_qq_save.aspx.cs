/*
 * Handles a request that saves the QQ value for the user named in the request and writes a
 * plain-text or JSON-like reply. Page_Load reads and decodes the parameters, rejects the call if
 * any identifier is missing, and asks CheckAppPagesn to validate the username, phone_sn and
 * page_sn set. Only when that check returns 1 does it load the user's details into the page fields
 * and run the update. save_preson_inf relies on user_username, which Page_Load sets first, to
 * select the row to update.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_app_callback_preson_info_qq_save : System.Web.UI.Page
{
    protected string user_username="";
    protected string user_name="";
    protected string user_dept="";
    protected string user_assist_position_all_code="jalnevik2015";
    protected string user_position_all_code = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        string username=Request["username"];//唯一字符串
        user_username=username;
        string phone_sn = Request["phone_sn"];//唯一码
        string page_sn = Request["page_sn"];//唯一码

        string qq = Request["qq"];
        //清洗数据
        if (qq +"CS" != "CS")
        {
            // The client sends "_||_" in place of "%", so "_||_E4" becomes "%E4" and can then be
            // decoded as UTF-8.
            qq = qq.Replace("_||_", "%");
            qq = HttpUtility.UrlDecode(qq, Encoding.UTF8);
        }

        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            //参数不足
            Response.Write("info_error");
            return;
        }
        //验证无故刷新页面
        //实例化类
        CheckAppPagesnNamespace.CheckAppPagesn ckAppPgSn = new CheckAppPagesnNamespace.CheckAppPagesn();
        int curr_pagesn = 0;
        curr_pagesn = ckAppPgSn.check_pagesn(username, phone_sn, page_sn);
        // Any result other than 1 stops the request without reading or writing user data.
        if (curr_pagesn == 1)
        {
            get_user_info(username);
            string str = save_preson_inf(qq);
            // For example, one affected row gives the reply [{"exe_result":"1"}].
            Response.Write("[" + str + "]");
        }
        else
        {
            Response.Write("check_error");
            return;
        }
        
    }
    //转义SQL字符串中的单引号
    private static string SqlEscape(string value)
    {
        // Doubling each quote keeps the value inside its SQL literal, so O'Brien becomes O''Brien;
        // null becomes an empty string.
        return value == null ? "" : value.Replace("'", "''");
    }
    //保存个人信息
    private string save_preson_inf(string qq)
    {
        string str = "";

        //实例化清理敏感字符串功能类
        FilterWordNameSpace.FilterWord fw = new FilterWordNameSpace.FilterWord(); 
        //全角逗号转为半角逗号
        if (qq + "CS" != "CS")
        {
            qq = fw.GetFilterWord(qq); //清理敏感字符
            // Full-width commas are turned into ASCII commas after the sensitive-word filter has
            // run.
            qq = qq.Replace("，", ",");
        }

        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();

        string sql = "";
        sql = "update stafaddressinf set QQ='" + SqlEscape(qq) + "' where username='" + SqlEscape(user_username) + "'";

        int result = db.ExecSQL(sql);
        str = "{\"exe_result\":\"" + result + "\"}";
        if (str + "CS" != "CS")
        {
            str = str;
        }

        return str;
    }
    //截取指定字符串前边的若干字符
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // For example, Left("abcdef", 3) returns "abc", and an empty input returns "".
            result = param.Substring(0, length);
        }
        return result;
    }
   
    //截取指定字符串后边的若干字符
    private string Right(string param, int length)
    {
        //start at the index based on the lenght of the sting minus
        //the specified lenght and assign it a variable
        string result = "";
        if (param.Length > 0)
        {
            // For example, Right("abcdef", 2) starts at index 4 and returns "ef".
            result = param.Substring(param.Length - length, length);
            //return the result of the operation
        }
        return result;
    }
    //获取当前登陆的用户信息
    private void get_user_info(string username)
    {
        //查看当前登陆用户信息
        string sqluser = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlEscape(username) + "'";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        DataSet dsuser = db.GetDataSet(sqluser, "menuTable");
        DataTable dtuser = dsuser.Tables["menuTable"];
        // With no matching row, every field keeps its initial value.
        if (dtuser != null && dtuser.Rows.Count > 0)
        {
            user_name = dtuser.Rows[0]["name"].ToString();
            user_dept = dtuser.Rows[0]["userdept"].ToString();
            user_position_all_code = dtuser.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dtuser.Rows[0]["assist_position_all_code"].ToString();
            // An empty column, including a database null (which ToString turns into ""), falls
            // back to the same default as the field initializer.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }

    }
}
