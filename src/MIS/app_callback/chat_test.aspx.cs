/*
 * Takes a chat message posted by the mobile app and answers with a small JSON flag. Page_Load
 * rejects requests that lack a parameter or fail the page-serial check, then loads the sender and
 * receiver profiles. save_msg turns the text into stored HTML, writes it to msg, and marks the
 * receiver as having new mail. It asks get_send_getui_stat whether a push notice is due before
 * sending one. Every query builds its literals through sql_escape.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class MIS_app_callback_chat_test : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    /// <summary>
    /// Holds the message as received, then URL-decoded in Page_Load, then rewritten by save_msg
    /// into the HTML that is stored and used for the push title.
    /// </summary>
    protected string send_msg_content = "";


    protected void Page_Load(object sender, EventArgs e)
    {
        //判断从app上面接受的参数
        string app_username = Request["username"];
        user_username = app_username;

        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        chat_username = Request["chat_username"];
        send_msg_content = Request["send_msg_content"];

        // Appending "CS" and comparing with "CS" is true only when the value is null or empty,
        // because concatenating null yields an empty string; the same idiom is used throughout.
        if (send_msg_content + "CS" != "CS")
        {
            //对字符串进行url解码
            send_msg_content = send_msg_content.Replace("_||_", "%");
            send_msg_content = HttpUtility.UrlDecode(send_msg_content, UTF8Encoding.UTF8);
        }

        int error_flag = 0;
        // All five parameters are required; a missing one ends the response with "info_error"
        // before any database work.
        if (app_username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || chat_username + "CS" == "CS" || send_msg_content+"CS"== "CS")
        {
            Response.Write("info_error");
            // error_flag also guards the later blocks, so no further step runs once an error has
            // been written.
            error_flag = 1;
            Response.End();
        }

        //判断当前用户账号和安全证书是否合法
        if (error_flag==0)
        {
            CheckAppPagesnNamespace.CheckAppPagesn check_app_pagesn_class = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a result of exactly 1 passes; any other value ends the request with
            // "check_error".
            int pagesn_check_flag= check_app_pagesn_class.check_pagesn(app_username, phone_sn, page_sn);

            if (pagesn_check_flag != 1)
            {
                Response.Write("check_error");
                error_flag = 1;
                Response.End();
            }
        }

       

        if (error_flag == 0)
        {
            // Both lookups must come before save_msg, which reads user_name for the push title.
            get_user_info(user_username);
            get_chat_user_info(chat_username);

            string get_msg_string= save_msg();
            Response.Write(get_msg_string);
        }

    }
    //保存消息
    //生成保存语句
    private string save_msg()
    {
        //实例化一个Html解码对象
        HtmlToNtextNameSpace.HtmlToNtext html_to_text_class = new HtmlToNtextNameSpace.HtmlToNtext();
        string return_string = "";
        int content_flag = 0;
        string pic_json_string = "{\"send_sucess\":\"1\"}";

        if (send_msg_content + "CS" == "CS")
        {
            pic_json_string = "{\"send_sucess\":\"1\"}";
        }

        if (send_msg_content + "CS" != "CS")
        {
            // A marker and a file name are split on '$': "picname$abc" gives the image src
            // /Files/upload/image/abc.jpg, and "mp3name$abc" gives /Files/upload/video/abc.mp3.
            string[] fill_arr = send_msg_content.Split('$');
            if (fill_arr[0] + "CS" == "picnameCS")
            {
                content_flag = 2;
                send_msg_content = "<div><img align=\"absmiddle\" border=\"0\" src=\"/Files/upload/image/" + HttpUtility.HtmlAttributeEncode(fill_arr[1]) + ".jpg\"></div>";
            }
            else if (fill_arr[0] + "CS" == "mp3nameCS")
            {
                content_flag = 3;
                send_msg_content = "<div><audio src=\"/Files/upload/video/" + HttpUtility.HtmlAttributeEncode(fill_arr[1]) + ".mp3\" controls=\"controls\" >不支持播放</audio></div>";
            }
            else
            {
                //处理表情符
                ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace replace_app_to_web_face_class = new ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace();
                send_msg_content = replace_app_to_web_face_class.GetReplaceAppToWebFace(send_msg_content);

                // content_flag records the message kind: 0 nothing, 1 text, 2 picture, 3 audio; it
                // later picks the push title.
                content_flag = 1;
            }
        }

        //保存消息
        if ("" + content_flag + "CS" != "0CS")
        {
            DbConnNameSpace.DbConn db_conn_class = new DbConnNameSpace.DbConn();
            int getui_alert_flag = 0;
            
            // Runs before the insert, so the timing check sees only earlier messages and not the
            // one being saved.
            getui_alert_flag = get_send_getui_stat();

            //判断是否是自己和自己发信息
            int self_chat = 0;
            if (user_username + "CS" == chat_username + "CS")
            {
                // A message to oneself is stored with ReadFlag 1, so it is already read; others
                // start at 0.
                self_chat = 1;
            }

            string insert_msg_sql = "insert into msg (Send,Receive,content,ReadFlag) values ('" + sql_escape(user_username) + "','" + sql_escape(chat_username) + "','" + sql_escape(send_msg_content) + "','" +self_chat+ "');";
            string update_msg_sql = "update userinf set new_msg=1,pc_new_msg=1,app_new_msg=1 where username='" + sql_escape(chat_username) + "';";
            // Both statements go in one call; the reply below depends only on whether the combined
            // affected-row count is non-zero.
            int affected_rows = db_conn_class.ExecSQL(insert_msg_sql + update_msg_sql);
            if (affected_rows != 0)
            {
                // A value of "0" is the reply for a successful save, and "1" is the reply for no
                // rows.
                pic_json_string = "{\"send_sucess\":\"0\"}";
            }
            else
            {
                pic_json_string = "{\"send_sucess\":\"1\"}";
            }

            //需要提醒时发送个推通知
            if (chat_username + "CS" != "CS" && getui_alert_flag==1)
            {
                Send_getuiNamespace.Send_getui send_getui_class = new Send_getuiNamespace.Send_getui();
                string title = "";
                //如果消息比较短
                if (send_msg_content.Length < 30)
                {
                    if (content_flag == 2)
                    {
                        title = user_name + "：发了一张新的图片";
                    }
                    else if (content_flag == 3)
                    {
                        title = user_name + "：发了一段新的语音";
                    }
                    else
                    {
                        title = user_name + "：" + send_msg_content;
                    }
                }
                else
                {
                    if (content_flag == 2)
                    {
                        title = user_name + "：发了一张新的图片";
                    }
                    else if (content_flag == 3)
                    {
                        title = user_name + "：发了一段新的语音";
                    }
                    else
                    {
                        title = user_name + "：发了一条新的消息";
                    }
                }

                // Exceptions from the push call are discarded, so a failed notice does not change
                // the JSON reply after the save.
                try
                {
                    send_getui_class.send_notice(chat_username, title);
                }
                catch (Exception)
                {

                }   
            }
        }
        
        
        if (pic_json_string + "CS" != "CS")
        {
            return_string = pic_json_string;
        }

        return return_string;
    }

    //获取是否发送个推信息的状态
    private int get_send_getui_stat()
    {
        // Returns 1 when a push should be sent. That is the case when the receiver has the
        // app-wide alert flag set, or when the latest read message between the two users is more
        // than a minute old.
        int getui_alert_flag = 0;

        DbConnNameSpace.DbConn db_conn_class = new DbConnNameSpace.DbConn();
        string getui_alert_sql = "select id from userinf_app where username='" + sql_escape(chat_username) + "' and getui_all_alert_flag=1;";
        DataSet getui_alert_dataset = db_conn_class.GetDataSet(getui_alert_sql, "setupTable");
        DataTable getui_alert_datatable = getui_alert_dataset.Tables["setupTable"];
        if (getui_alert_datatable != null && getui_alert_datatable.Rows.Count > 0)
        {
            getui_alert_flag = 1;
        }

        //如果用户没有登录app
        if (getui_alert_flag == 0)
        {
            // Looks in both directions of the conversation, matches the per-side flag and
            // meeting_id 'both', and takes only read messages, newest first.
            string get_last_msg_time_sql = "select top 1 DateAndTime from msg where ((send='" + sql_escape(user_username) + "' and receive='" + sql_escape(chat_username) + "' and Sender_Flag=0 and meeting_id='both') or (send='" + sql_escape(chat_username) + "' and receive='" + sql_escape(user_username) + "' and Receiver_Flag=0 and meeting_id='both')) and ReadFlag=1 order by DateAndTime desc";
            DataSet menu_dataset = db_conn_class.GetDataSet(get_last_msg_time_sql, "menuTable");
            DataTable menu_datable = menu_dataset.Tables["menuTable"];

            if (menu_datable != null && menu_datable.Rows.Count > 0)
            {
                string DateAndTime = menu_datable.Rows[0]["DateAndTime"].ToString();

                if (DateAndTime + "CS" == "CS")
                {

                    // An empty timestamp is treated as now, so the gap is about zero and no push
                    // follows.
                    DateAndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }

                DateTime msg_time = Convert.ToDateTime(DateAndTime);
                TimeSpan diffResult = DateTime.Now - msg_time;
                double totalSecond = diffResult.TotalSeconds;
                //如果上次信息间隔大于1分钟则发个推消息
                if (totalSecond > 60 * 1)
                {
                    getui_alert_flag = 1;
                }
            }

        }

        return getui_alert_flag;
    }

    static private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    // 取右边字符串
    static private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // start: 起始位置
            int start = param.Length - length;
            result = param.Substring(start, length);
        }

        return result;
    }

    //转义SQL字符串中的单引号
    static private string sql_escape(string value)
    {
        if (value == null)
        {
            return value;
        }
        // Doubles single quotes so the value can sit inside a quoted SQL literal: O'Neil becomes
        // O''Neil. Null is returned unchanged and concatenates as an empty string.
        return value.Replace("'", "''");
    }

    //获取用户信息
    private void get_user_info(string username)
    {
        // Fills the sender fields from the first matching row. With no row they keep their initial
        // values, so user_name stays empty in push titles.
        string get_user_info_sql = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + sql_escape(username) + "'";
        DbConnNameSpace.DbConn db_conn_class = new DbConnNameSpace.DbConn();
        DataSet get_user_info_dataset = db_conn_class.GetDataSet(get_user_info_sql, "menuTable");
        DataTable get_user_info_datatable = get_user_info_dataset.Tables["menuTable"];
        if (get_user_info_datatable != null && get_user_info_datatable.Rows.Count > 0)
        {
            user_name = get_user_info_datatable.Rows[0]["name"].ToString();
            user_dept = get_user_info_datatable.Rows[0]["userdept"].ToString();
            user_position_all_code = get_user_info_datatable.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = get_user_info_datatable.Rows[0]["assist_position_all_code"].ToString();

            if (user_assist_position_all_code + "CS" == "CS")
            {
                // An empty assist code falls back to the same value the field is initialised with.
                user_assist_position_all_code = "jalnevik2015";
            }


        }
    }

    //获取聊天对方用户信息
    private void get_chat_user_info(string chat_username)
    {
        // The parameter shadows the field of the same name; the value passed in is the field
        // itself, so both are equal here.
        string get_user_info_sql = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + sql_escape(chat_username) + "'";
        DbConnNameSpace.DbConn db_conn_class = new DbConnNameSpace.DbConn();
        DataSet get_user_info_dataset = db_conn_class.GetDataSet(get_user_info_sql, "menuTable");
        DataTable get_user_info_datatable = get_user_info_dataset.Tables["menuTable"];
        if (get_user_info_datatable != null && get_user_info_datatable.Rows.Count > 0)
        {
            chat_user_name = get_user_info_datatable.Rows[0]["name"].ToString();
            chat_user_dept = get_user_info_datatable.Rows[0]["userdept"].ToString();
            chat_user_position = get_user_info_datatable.Rows[0]["post_name"].ToString();
        }
    }
}
