/*
 * Handles an app callback that adds a comma-separated list of users to a meeting and writes a JSON
 * result. Page_Load copies the request values into fields. If any value is missing it writes
 * "info_error"; if the page serial check fails it writes "check_error"; otherwise it calls
 * save_joiner_add. save_joiner_add first requires the caller to have a user_flag=0 row in
 * multi_meeting for this meeting. It then runs get_execute_stat once per listed user and reports
 * "1" only if every status is 0. get_execute_stat updates an existing multi_meeting row, or
 * inserts one using the name and department from userinf.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CheckAppPagesnNamespace;
using DbConnNameSpace;

public class MIS_app_callback_chat_meeting_joiner_add : System.Web.UI.Page
{
    /// <summary>
    /// 参数
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";

    /// <summary>
    /// Page_Load assigns these fields, and save_joiner_add and get_execute_stat read them, so the
    /// helpers only work after Page_Load has run.
    /// </summary>
    protected string meeting_id = "";
    protected string checked_username_list = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];  //用户名
        user_username = username;

        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        meeting_id = Request["meeting_id"];
        checked_username_list = Request["checked_username_list"];

        //是否存在为空
        int exist_empty = 0;

        // Appending "CS" and comparing with "CS" is true only for null or empty strings; for
        // example, null + "CS" gives "CS". A value of " " passes.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS"
            || meeting_id + "CS" == "CS" || checked_username_list + "CS" == "CS")
        {
            Response.Write("info_error");
            exist_empty = 1;

            // Response.End stops the request here, and exist_empty also blocks the later steps.
            Response.End();
        }

        //验证页面序列号
        if (exist_empty == 0)
        {
            //验证页面序列号
            CheckAppPagesn pcheck_global = new CheckAppPagesn();

            //进行身份验证
            int is_check_right_global = pcheck_global.check_pagesn(username, phone_sn, page_sn);

            // Only a return value of exactly 1 counts as a passed check.
            if (is_check_right_global != 1)
            {
                Response.Write("check_error");
                exist_empty = 1;

                Response.End();
            }
        }

        if (exist_empty == 0)
        {
            //保存参会人员
            string joiner_response = save_joiner_add();

            Response.Write(joiner_response);
        }
    }

    /// <summary>
    /// 保存参会人员
    /// </summary>
    private string save_joiner_add()
    {
        string str = "";

        //成功失败
        string send_sucess_str = "{\"send_sucess\":\"1\"}";

        // Both empty checks keep the default "1"; Page_Load has already rejected empty values
        // before this point.
        if(meeting_id + "CS" == "CS")
        {
            send_sucess_str = "{\"send_sucess\":\"1\"}";
        }

        if(checked_username_list + "CS" == "CS")
        {
            send_sucess_str = "{\"send_sucess\":\"1\"}";
        }

        if (checked_username_list + "CS" != "CS" && meeting_id + "CS" != "CS")
        {
            // The caller must already be in this meeting with user_flag=0; otherwise "0" is
            // returned and no joiner is written.
            DataTable dt_org = new DbConn().GetDataSet("select id from multi_meeting where meeting_id=@meeting_id and username=@username and user_flag=0", "dt_org", new string[,] { { "meeting_id", meeting_id }, { "username", user_username } }).Tables["dt_org"];
            if (dt_org == null || dt_org.Rows.Count == 0)
            {
                return "{\"send_sucess\":\"0\"}";
            }

            // Split keeps empty entries; for example, "a,,b" gives three names, and the middle one
            // is "".
            string[] checked_username_list_arr = checked_username_list.Split(',');

            int sum_exec_stat = 0;
            for (int i = 0; i < checked_username_list_arr.Length; i++)
            {
                int exec_stat_tmp = get_execute_stat(checked_username_list_arr[i]);

                // Subtracting the negation adds the status, so statuses 0, 1, 0 sum to 1 and the
                // reply becomes "0".
                sum_exec_stat = sum_exec_stat - (-exec_stat_tmp);
            }

            if (sum_exec_stat != 0)
            {
                send_sucess_str = "{\"send_sucess\":\"0\"}";
            }
            else
            {
                send_sucess_str = "{\"send_sucess\":\"1\"}";
            }
        }

        // Every path above assigns a non-empty string, so str ends up equal to send_sucess_str.
        if (send_sucess_str + "CS" != "CS")
        {
            str = send_sucess_str;
        }

        return str;
    }

    /// <summary>
    /// Starts at 1, so a username with no userinf row writes nothing and counts as a failure for
    /// the whole list.
    /// </summary>
    private int get_execute_stat(string joiner_username)
    {
        //0:成功；1:失败
        int execute_stat = 1;

        //检测已经存在，不存在则添加，存在则修改
        string selet_str = "SELECT id FROM multi_meeting where meeting_id='" + SqlSafe(meeting_id) + "' and username='" + SqlSafe(joiner_username) + "';";

        //查询已经存在
        DbConn Conn = new DbConn();

        DataSet ds_selet = Conn.GetDataSet(selet_str, "menuTable");
        DataTable dt_selet = ds_selet.Tables["menuTable"];
        // For an existing row, enter_flag and brower_time_flag are reset to 0 and start_time is
        // set to the server's local time; user_flag is left unchanged.
        if (dt_selet != null && dt_selet.Rows.Count > 0)
        {
            //找到则更新
            string update_str = "update multi_meeting set enter_flag=0,brower_time_flag=0,start_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where meeting_id='" + SqlSafe(meeting_id) + "' and username='" + SqlSafe(joiner_username) + "';";

            execute_stat = Conn.ExecSQL(update_str);
        }
        else
        {
            //没有找到则插入
            //获取用户姓名，部门
            string selet_str_2 = "select name,userdept from userinf where username='" + SqlSafe(joiner_username) + "'";

            DataSet ds_selet_2 = Conn.GetDataSet(selet_str_2, "selectTable");
            DataTable dt_selet_2 = ds_selet_2.Tables["selectTable"];
            if (dt_selet_2 != null && dt_selet_2.Rows.Count > 0)
            {
                string name_tmp = dt_selet_2.Rows[0]["name"].ToString();
                string userdept_tmp = dt_selet_2.Rows[0]["userdept"].ToString();

                //不在会议中则插入
                string strInsrt = "Insert Into multi_meeting (meeting_id,username,name,userdept,brower_time_flag,user_flag) Values ('" + SqlSafe(meeting_id) + "','" + SqlSafe(joiner_username) + "','" + SqlSafe(name_tmp) + "','" + SqlSafe(userdept_tmp) + "','0','1');";

                // New joiners get user_flag 1, which differs from the user_flag 0 that the caller
                // check requires.
                execute_stat = Conn.ExecSQL(strInsrt);
            }
        }

        return execute_stat;
    }

    //SQL字符串转义
    private static string SqlSafe(string value)
    {
        // Null becomes "", so the query compares against an empty literal.
        if (value == null)
        {
            return "";
        }

        // Doubles single quotes, so a value like O'Neil becomes O''Neil inside the quoted literal.
        return value.Replace("'", "''");
    }
}
