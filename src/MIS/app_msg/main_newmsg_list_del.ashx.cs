/*
 * Answers an app request that records a "deleted" message module for a user in their T100302
 * personal value. The request must carry a username and page_sn, pass a page_sn check against the
 * database, and get a zero or negative GetCell result for cell "100177". The user's app online
 * times are then refreshed before the record is rewritten. Every reply is plain text: a failed
 * check writes a message and ends the response, and success writes "save_ok".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

public class main_newmsg_list_del : System.Web.IHttpHandler
{
    protected System.Web.HttpContext hc;
    /// <summary>
    /// Set to 1 on each rejection path before the response is ended.
    /// </summary>
    protected int passFlag = 0;
    public void ProcessRequest(System.Web.HttpContext context)
    {
        hc = context;
        username = Common.FilterWord(hc.Request["username"]);
        string page_sn = Common.FilterWord(hc.Request["page_sn"]);
        // Appending "" turns a null into an empty string, so a missing parameter and an empty one
        // are both rejected.
        if (username +"" == "" || page_sn +"" == "" )
        {
            hc.Response.Write("参数错误");
            passFlag = 1;
            hc.Response.End();
            return;
        }
        DbConnNameSpace.DbConn conn_obj = new DbConnNameSpace.DbConn();
        CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn_Obj = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_pagesn = 1;
        check_pagesn = CheckAppPagesn_Obj.check_pagesn_db(username, page_sn);
        // Only a return value of exactly 1 lets the request continue.
        if (check_pagesn != 1)
        {
            hc.Response.Write("验证未通过，请重新登录后再试。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            passFlag = 1;
            hc.Response.End();
            return;
        }

        AppCellPopedomNamespace.AppCellPopedom AppCellPopedomObj = new AppCellPopedomNamespace.AppCellPopedom();
        int authority_people = 0;
        authority_people = AppCellPopedomObj.GetCell("100177", username);
        // Any positive count stops the request; zero or a negative value continues.
        if (authority_people > 0) {
            hc.Response.Write("注册码过期或者超出人数");
            passFlag = 1;
            hc.Response.End();
            return;
        }
        //续期
        online_time(username);
        // The online-time refresh runs before the save, even if the save later fails.
        newmsg_del_person();
    }
    public bool IsReusable
    {
        get { return false; }
    }
    protected string user_id = "";
    protected string user_username = "";
    protected string user_name = "";
    protected string username = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_post_name = "";
    protected string all_popedom = "";
    protected string send_content = "";
    protected string user_menber_id = "";
    protected string park_url = "";
    /// <summary>
    /// Doubles single quotes so the value can sit inside a SQL string literal; null becomes an
    /// empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
    private void newmsg_del_person()
    {
        string del_module_name = hc.Request.Form["del_module_name"];
        string del_module_time = hc.Request.Form["del_module_time"];
        // For a posted name "msg" and time "t1", the new entry is "msg$t1".
        string insert_value = del_module_name + "$" + del_module_time;
        DbConnNameSpace.DbConn conn_obj = new DbConnNameSpace.DbConn();

        string sql = "select id,T_value from all_personal_value where info_code='T100302' and username='"+ SqlText(username) +"'";
        DataTable dt = conn_obj.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0) {
            string id = dt.Rows[0]["id"] + "";
            string status_value = dt.Rows[0]["T_value"] + "";
            // T_value holds comma-separated name$time entries, for example "a$1,msg$2,b$3".
            string[] status_array = status_value.Split(',');
            List<string> status_list = status_array.ToList<string>();
            for(int i=0;i< status_list.Count;i++) {
                string item = status_list[i];
                string[] item_array = item.Split('$');
                string param_type = item_array[0];
                // Wrapping both sides in "CS" still compares for exact equality of the name part.
                if ("CS" + param_type + "CS" == "CS" + del_module_name + "CS"){
                    // Only the first matching entry is removed, so "a$1,msg$2,b$3" becomes
                    // "a$1,b$3", and any later duplicates stay.
                    status_list.RemoveAt(i);
                    break;
                }
            }
            if (status_list.Count > 0)
            {
                status_value = String.Join(",", status_list);
            }
            else
            {
                status_value = "";
            }
           
            // The new entry is always appended at the end, giving "a$1,b$3,msg$t1"; an empty list
            // yields just "msg$t1", with no leading comma.
            string new_value = status_value == "" ? insert_value : status_value + "," + insert_value;
            sql = "update all_personal_value set T_value='" + SqlText(new_value) + "' where id=" + id;
            conn_obj.ExecSQL(sql);
        }
        else { 
            // With no existing row for the user, a new row is created holding only the new entry.
            sql = "insert into all_personal_value(info_code,username,T_value)values('T100302','" + SqlText(username) + "','" + SqlText(insert_value) + "')";
            conn_obj.ExecSQL(sql);
        }
        hc.Response.Write("save_ok");
        return;

    }
    private void online_time(string username) {
        DbConnNameSpace.DbConn conn_obj = new DbConnNameSpace.DbConn();
        // Two statements in one batch stamp the current time on both the userinf and userinf_app
        // rows for the user.
        string sql = "update userinf set app_online_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + SqlText(username) + "';update userinf_app set app_apply_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + SqlText(username) + "';";
        conn_obj.ExecSQL(sql);
    }
}
