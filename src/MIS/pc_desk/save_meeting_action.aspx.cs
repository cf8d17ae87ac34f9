/*
 * Handles one meeting action per request and writes a short text reply. Five request values are
 * read and passed through FilterWord. The caller is verified from the user name and hardware pair,
 * and act_username must match the token user. act_flag then picks one of four branches: remove a
 * member, stop, re-enable or dismiss a meeting. Each branch builds SQL by string concatenation,
 * with values quoted by SqlText, and runs it through DbConn. The reply is "save_error" unless the
 * branch's main ExecSQL call returns 0.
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
using System.Data.SqlClient;
using System.Security;


using VerifyUserHardwareNamespace;
using DbConnNameSpace;
using FilterWordNameSpace;

public partial class MIS_pc_desk_save_meeting_action : System.Web.UI.Page
{
    /// <summary>
    /// Doubles every single quote so the value can sit inside a quoted SQL literal, and turns null
    /// into an empty string; for example O'Neil becomes O''Neil.
    /// </summary>
    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        // Default reply. It stays in place for failed verification, an unknown act_flag, a missing
        // organizer row, or a nonzero ExecSQL result.
        string str_ReturnStr = "save_error";
        //////////////////过滤危险字符begin////////////////////////////////// 
        FilterWord FilterWordObj = new FilterWord();
        // The ?? "" gives GetFilterWord an empty string instead of null when a parameter is
        // absent.
        string username = FilterWordObj.GetFilterWord(Request["tokenusername"] ?? "");
        string hardware = FilterWordObj.GetFilterWord(Request["hardware"] ?? "");
        string act_flag = FilterWordObj.GetFilterWord(Request["act_flag"] ?? "");
        string act_username = FilterWordObj.GetFilterWord(Request["act_username"] ?? "");
        string meeting_id = FilterWordObj.GetFilterWord(Request["meeting_id"] ?? "");
        //////////////////过滤危险字符end////////////////////////////////// 

        int IsVerify = 0;
        // Appending "CS" and comparing with "CS" is true only for non-empty strings: "" + "CS"
        // equals "CS", so an empty username or hardware skips verification. User names longer than
        // 25 characters are also refused.
        if (username + "CS" != "CS" && hardware + "CS" != "CS" && username.Length <= 25)
        {
            VerifyUserHardware VerifyUserHardwareObj = new VerifyUserHardware();
            int IsLegal = VerifyUserHardwareObj.GetVerifyUserHardware(username, hardware);
            // The case-insensitive match between act_username and the token user means a caller
            // can only act as themselves.
            if (IsLegal == 1 && string.Equals(act_username, username, StringComparison.OrdinalIgnoreCase))
            {
                IsVerify = 1;
            }
        }

        // Member removal looks up the member's display name in userinf for the notice, deletes
        // their multi_meeting row and posts a notice to the literal receiver 'organizer_username'.
        if (IsVerify == 1 && act_flag == "del_user")//删除一位用户
        {
            string name = "";
            DbConn DbConnObj = new DbConn();
            string sql_user = @"select name from userinf where username='" + SqlText(act_username) + "'";
            DataSet DataSetObj = DbConnObj.GetDataSet(sql_user, "user_infTable");
            DataTable dat = DataSetObj.Tables["user_infTable"];
            // Takes the first matching row; its name is embedded in the notice text.
            name = dat.Rows[0]["name"].ToString();

            string sql_del_user = @"delete from multi_meeting where username='" + SqlText(act_username) + "' and meeting_id='" + SqlText(meeting_id) + "'";
            //////////发送消息信息begin////////////////
            string sql_send_msg = @"insert into Msg (Send,Receive,meeting_id,Content) " +
                "values('" + SqlText(username) + @"','organizer_username','" + SqlText(meeting_id) + @"','<b><font color=blue>群会议更新通知：</font></b>群会议成员<b><font color=green>" + SqlText(name) + @"</font></b>已主动退出本群会议！')";
            //////////发送消息信息end////////////////
            string sql_update_meeting = @"update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + SqlText(meeting_id) + "'";
            // Delete and insert are joined into one batch run by a single ExecSQL call. Only this
            // call's return value sets the reply.
            int Success_Flag = DbConnObj.ExecSQL(sql_del_user + sql_send_msg);
            // Resets add_user_flag and read_flag on rows of this meeting with enter_flag=0; its
            // result is not checked.
            int success_flag2 = DbConnObj.ExecSQL(sql_update_meeting);
            if (Success_Flag == 0)
            {
                str_ReturnStr = "send_sucess";
            }
        }

        // Stopping needs the actor to own a row with user_flag=0 in this meeting. Then over_flag
        // is set to 4 on every row of the meeting.
        if (IsVerify == 1 && act_flag == "stop_meeting")//停用会议
        {
            string org_name = "";
            DbConn DbConnObj = new DbConn();
            string sql_org_user = @"select name from multi_meeting where username='" + SqlText(act_username) + "' and meeting_id='" + SqlText(meeting_id) + "' and user_flag=0";
            DataSet DataSetObj = DbConnObj.GetDataSet(sql_org_user, "user_infTable");
            DataTable dat = DataSetObj.Tables["user_infTable"];
            int iRows = dat.Rows.Count;
            // With zero rows the branch writes nothing, so the reply stays save_error.
            if (iRows > 0)
            {
                org_name = dat.Rows[0]["name"].ToString();
                string sql_stop_meeting = @"update multi_meeting set over_flag=4 where meeting_id='" + SqlText(meeting_id) + "'";
                //////////发送消息信息begin////////////////
                string sql_send_msg = @"insert into Msg (Send,Receive,meeting_id,Content) " +
                    "values('" + SqlText(username) + @"','organizer_username','" + SqlText(meeting_id) + @"','<b><font color=blue>群会议更新通知：</font></b>群会议管理员<b><font color=green>" + SqlText(org_name) + @"</font></b>已将本群会议设置为停止使用！')";
                //////////发送消息信息end////////////////
                string sql_update_meeting = @"update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + SqlText(meeting_id) + "'";
                int Success_Flag = DbConnObj.ExecSQL(sql_stop_meeting + sql_send_msg);
                int success_flag2 = DbConnObj.ExecSQL(sql_update_meeting);
                if (Success_Flag == 0)
                {
                    str_ReturnStr = "send_sucess";
                }
            }
        }

        // Re-enabling follows the same user_flag=0 check and steps as stopping, but sets over_flag
        // back to 0.
        if (IsVerify == 1 && act_flag == "enable_meeting")//恢复运营会议
        {
            string org_name = "";
            DbConn DbConnObj = new DbConn();
            string sql_org_user = @"select name from multi_meeting where username='" + SqlText(act_username) + "' and meeting_id='" + SqlText(meeting_id) + "' and user_flag=0";
            DataSet DataSetObj = DbConnObj.GetDataSet(sql_org_user, "user_infTable");
            DataTable dat = DataSetObj.Tables["user_infTable"];
            int iRows = dat.Rows.Count;
            if (iRows > 0)
            {
                org_name = dat.Rows[0]["name"].ToString();
                string sql_enable_meeting = @"update multi_meeting set over_flag=0 where meeting_id='" + SqlText(meeting_id) + "'";
                //////////发送消息信息begin////////////////
                string sql_send_msg = @"insert into Msg (Send,Receive,meeting_id,Content) " +
                    "values('" + SqlText(username) + @"','organizer_username','" + SqlText(meeting_id) + @"','<b><font color=blue>群会议更新通知：</font></b>群会议管理员<b><font color=green>" + SqlText(org_name) + @"</font></b>已将本群会议设置为恢复使用！')";
                //////////发送消息信息end////////////////
                string sql_update_meeting = @"update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + SqlText(meeting_id) + "'";
                int Success_Flag = DbConnObj.ExecSQL(sql_enable_meeting + sql_send_msg);
                int success_flag2 = DbConnObj.ExecSQL(sql_update_meeting);
                if (Success_Flag == 0)
                {
                    str_ReturnStr = "send_sucess";
                }
            }
        }

        // Dismissal uses the same user_flag=0 check and also reads meeting_subject for the notice
        // text.
        if (IsVerify == 1 && act_flag == "dismiss_meeting")//解散会议
        {
            string org_name = "";
            string subject = "";
            DbConn DbConnObj = new DbConn();
            string sql_org_user = @"select name,meeting_subject from multi_meeting where username='" + SqlText(act_username) + "' and meeting_id='" + SqlText(meeting_id) + "' and user_flag=0";
            DataSet DataSetObj = DbConnObj.GetDataSet(sql_org_user, "user_infTable");
            DataTable dat = DataSetObj.Tables["user_infTable"];
            int iRows = dat.Rows.Count;
            if (iRows > 0)
            {
                org_name = dat.Rows[0]["name"].ToString();
                subject = dat.Rows[0]["meeting_subject"].ToString();
                // Members are read before anything is deleted, because the delete in the batch
                // removes these rows.
                string sql_select_user = @"select name,username from multi_meeting where meeting_id='" + SqlText(meeting_id) + "' and enter_flag=0";
                string sql_old_user = "";
                DataSet dt_oldSetObj = DbConnObj.GetDataSet(sql_select_user, "user_infTable");
                DataTable dt_oldLog = dt_oldSetObj.Tables["user_infTable"];
                // Builds one insert per member with enter_flag=0, sent from 'admin'. Three members
                // give three joined inserts; none gives an empty string, so only the deletes run.
                for (int i = 0; i < dt_oldLog.Rows.Count; i++)
                {
                    //////////发送消息信息begin////////////////
                    sql_old_user = sql_old_user + "insert into Msg (Send,Receive,meeting_id,Content) " +
                    "values('admin','" + SqlText(dt_oldLog.Rows[i]["username"].ToString()) + @"','both','<b><font color=blue>群会议更新通知：</font></b>群会议：" + SqlText(subject) + @"的管理员<b><font color=green>" + SqlText(org_name) + @"</font></b>已将该群解散！')";
                    //////////发送消息信息end////////////////
                }
                string sql_dismiss_meeting = @"delete from multi_meeting where meeting_id='" + SqlText(meeting_id) + "'";
                string sql_dismiss_meeting2 = @"delete from msg where meeting_id='" + SqlText(meeting_id) + "'";
                // In the batch, the meeting's rows and its Msg rows are deleted before the new
                // notices are inserted. The notices carry meeting_id 'both', so this meeting's msg
                // delete does not match them.
                int Success_Flag = DbConnObj.ExecSQL(sql_dismiss_meeting + sql_dismiss_meeting2 + sql_old_user);
                if (Success_Flag == 0)
                {
                    str_ReturnStr = "send_sucess";
                }
            }
        }
        // Writes the reply as the plain response body.
        Response.Write(str_ReturnStr);
    }
}
