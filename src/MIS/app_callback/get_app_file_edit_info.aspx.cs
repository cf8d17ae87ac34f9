/*
 * Answers an app request that reports notice files a user has viewed or downloaded. Page_Load
 * requires four non-empty parameters and a passing phone and page serial check. Then get_edit_info
 * splits file_info into items, logs download actions through save_notice_file_edit, and marks each
 * notice's feedback row as read through update_feedback_state. Logged downloads come back as a
 * JSON array of objects, and failures return plain text markers instead.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class MIS_app_callback_get_app_file_edit_info : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        String username = Request["username"];
        String phone_sn = Request["phone_sn"];
        String page_sn = Request["page_sn"];
        String file_info = Request["file_info"];

        // Appending "CS" makes a null and an empty string both compare equal to "CS", so this
        // rejects any missing or blank parameter.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || file_info + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        //检查用户phone_sn page_sn
        CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn_Object = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_pagesn = CheckAppPagesn_Object.check_pagesn(username, phone_sn, page_sn);

        // Only a check result of 1 proceeds; any other value yields check_error.
        if (check_pagesn == 1)
        {
            String back_info = get_edit_info(username, file_info);
            // The brackets wrap the comma-joined objects into a JSON array, giving "[]" when
            // nothing was logged.
            Response.Write("["+back_info+"]");
        }
        else
        {
            Response.Write("check_error");
        }
    }

    private String get_edit_info(String nowusername, String file_info)
    {
        String back_info = "";
        String all_info = "";
        // Each comma-separated item has the form notice_info/notice_list/id/type. For example,
        // "notice_info/notice_list/12/2,notice_info/notice_list/15/1" logs a download for 12 and
        // returns one object, while 15 adds nothing to the output but is still marked as read.
        String[] sArray = file_info.Split(',');
        foreach (string file_item in sArray)
        { 
            String[] file_item_s = file_item.Split('/');
            //notice_info/notice_list/id/type
            if (file_item_s[0] + "CS" == "notice_infoCS" && file_item_s[1] + "CS" == "notice_listCS")
            {
                String save_flag = save_notice_file_edit(file_item_s[2], file_item_s[3], nowusername);

                if (save_flag == "notice_ok")
                {
                    all_info += "{\"file_sort\":\"notice_info\",";
                    all_info += "\"file_sub_sort\":\"notice_list\",";
                    all_info += "\"file_id\":\"" + file_item_s[2] + "\",";
                    all_info += "\"username\":\"" + nowusername + "\"},";
                }

                // Runs for every notice item, whatever its action type and whether or not the log
                // insert succeeded.
                update_feedback_state(file_item_s[2], nowusername);
            }
        }
        
        if (all_info + "CS" != "CS" && Left(all_info, 1) == ",")
        {
            all_info = Right(all_info, all_info.Length - 1);
        }
        // Every object is appended with a trailing comma, so this strips the last one before the
        // list is returned.
        if (all_info + "CS" != "CS" && Right(all_info, 1) == ",")
        {
            all_info = Left(all_info, all_info.Length - 1);
        }
        if (all_info + "CS" != "CS")
        {
            back_info = all_info;
        }

        return back_info;
    }

    private String save_notice_file_edit(String file_id, String action_type, String username)
    {
        String save_flag = "";
        
        //1浏览 2 in点击下载
        if (action_type + "CS" == "2CS")
        {
            DbConnNameSpace.DbConn DbConn_Object = new DbConnNameSpace.DbConn();

            
            string sql = "select userdept,userlevel,name from userinf where username='" + SqlQuote(username) + "'";
            DataSet dataSet = DbConn_Object.GetDataSet(sql, "userinfTable");
            DataTable newTable = dataSet.Tables["userinfTable"];

            if (newTable != null && newTable.Rows.Count > 0)
            {
                string ip;
                // A forwarded address is used only when both proxy headers are present; otherwise
                // the direct connection address is logged.
                if (Request.ServerVariables["HTTP_VIA"] != null && Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
                {
                    ip = Common.GetIP();
                }
                else
                {
                    ip = Request.ServerVariables["REMOTE_ADDR"].ToString();
                }

                string user_name = newTable.Rows[0]["name"].ToString();
                string userdept = newTable.Rows[0]["userdept"].ToString();
                string userlevel = newTable.Rows[0]["userlevel"].ToString();
                
                
                // The insert is skipped when the same user already has a log row for this notice
                // within the last ten minutes, so repeated taps inside that window record one
                // entry. The second statement prunes rows whose year difference from now exceeds
                // one.
                string mysql = @"if not exists (SELECT id FROM file_brower_log where username='" + SqlQuote(username) + @"' and datediff(minute,input_time,getdate())<10 and file_sort='notice' and file_id='" + SqlQuote(file_id) + @"') INSERT INTO file_brower_log (file_sort,file_id,userdept,username,user_name,user_postion_name,user_IP) values ('notice','" + SqlQuote(file_id) + "','" + SqlQuote(userdept) + "','" + SqlQuote(username) + "','" + SqlQuote(user_name) + "','" + SqlQuote(userlevel) + "','" + SqlQuote(ip) + "');";
                mysql += "delete from file_brower_log where datediff(year,input_time,getdate())>1;";

                int retInt = DbConn_Object.ExecSQL(mysql);
                // Only an ExecSQL return of 0 counts as success here; anything else leaves the
                // flag empty.
                if (retInt == 0)
                {
                    save_flag = "notice_ok";
                }
            }
        }

        return save_flag;
    }
    
    private void update_feedback_state(String file_id, String username)
    {
        DateTime localTime = DateTime.Now;
        // Uses the server's local clock, formatted as a literal date-time string inside the SQL.
        String currentday = localTime.ToString("yyyy-MM-dd HH:mm:ss");
        // Only rows matching this notice id and user are changed; if none match, nothing is
        // updated.
        String sql = "update inf_feedback set browsed='已签收', now_status='已理解！', remark='APP浏览', feedback_time='" + currentday + "' where sort='notice' and sort_id='" + SqlQuote(file_id) + "' and feedback_user='" + SqlQuote(username) + "';";
        DbConnNameSpace.DbConn DbConn_Object = new DbConnNameSpace.DbConn();
        DbConn_Object.ExecSQL(sql);
    }

    private static string SqlQuote(string value)
    {
        // Null passes through unchanged; otherwise each single quote is doubled, so it's becomes
        // it''s inside a quoted literal.
        if (value == null)
        {
            return null;
        }
        return value.Replace("'", "''");
    }

    private string Right(string param, int length)
    {
        // Takes the last length characters, and length must not exceed the string's length; for
        // example, Right("ab,", 1) gives ",".
        return param.Substring(param.Length - length, length);
    }

    private string Left(string param, int length)
    {
        return param.Substring(0, length);
    }
}
