using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class MIS_weixin_oa_chat_send_msg : System.Web.UI.Page
{
    public MIS_weixin_oa_chat_send_msg()
    {
    }
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";
    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    protected string send_msg_content = "";
    protected string meeting_joiner = "";
    protected string company_sn = "";
    protected string openid_pushlist = "";
    protected string meeting_id = "";//********20150806********
    protected string user_menber_id = "";
    protected string chat_user_menber_id = "";//********20150825********

    protected void Page_Load(object sender, EventArgs e)
    {
        checkCookie();//检测COOKIE
        checkCompanySn();//读取公司编号
        chat_username = Request["chat_username"] ?? "";
        //----------------------------------------------
        get_user_info(username);//获取登录用户的一些相关信息
        get_chat_user_info(chat_username);//获取聊天用户的一些相关信息
        send_msg_content = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Request["send_msg_content"] ?? ""));
        string save_flag = save_msg();
        Response.Write(save_flag);
    }
    //检测COOKIE
    private int checkCookie()
    {
        int cookieCorrect = 1;
        int timeinf = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        string loginpage = new DDCommon().getReLoginIndex();
        if (timeinf != 0)
        {
            cookieCorrect = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='"+loginpage+"'</script>");
            try
            {
                Response.End();
            }
            catch (System.Exception)
            {

            }
        }
        return cookieCorrect;
    }
    //转义SQL字符串中的单引号
    private static string SqlStr(string value)
    {
        return (value + "").Replace("'", "''");
    }
    /*保存信息*/
    private string save_msg()
    {
        string save_flag = "";
        int result = 0;
        string opr_flag = "save_error";
        if ((send_msg_content + "") == "")
        {
            opr_flag = "save_error";
        }
        if ((send_msg_content + "") != "")
        {
            result = 1;
        }
        if ((result + "") != "0")
        {
            send_msg_content = Common.HtmlToText(send_msg_content);//转换
            DbConnNameSpace.DbConn DB_Link = new DbConnNameSpace.DbConn();
            //---------------------
            int push_flag = 0;//0无推送 1有推送
            push_flag = get_send_getui_stat();
        //---------------------
            //sendFlag 只针对自己和自己的聊天
            int sendflag = 0;
            if ((username + "") == (chat_username + ""))
            {
                sendflag = 1;
            }
            //---------------------
            string receive = chat_username;
            string sql = "insert into msg (Send,Receive,content,ReadFlag) values (@send,@receive,@content,@readflag);delete from app_personal_value where info_code='news_msg_del' and username=@send and T_value=@receive and N_value='4';SELECT @@Identity";
            string sql_2 = "update userinf set new_msg=1,pc_new_msg=1,app_new_msg=1 where username=@receive;";
            //**************20150806 群聊处理*************
            meeting_id = Request["meeting_id"] ?? "";
            if ((meeting_id + "") != "")
            {
                get_chat_meeting_joiner(meeting_id);//读取此群的所有成员
                if (!(meeting_joiner + "").Contains("@" + username + "@"))
                {
                    return "save_error";
                }
                receive = meeting_joiner;
                sql = "insert into msg (Send,Receive,meeting_id,content) values (@send,@receive,@meeting_id,@content);delete from app_personal_value where info_code='news_msg_meeting_del' and username=@send and T_value=@meeting_id and N_value='4';SELECT @@Identity";
                sql_2 = "update multi_meeting set read_flag=0,PCReadFlag=0,APPReadFlag=0 where enter_flag=0 and meeting_id=@meeting_id and username<>@send;update multi_meeting set apply_flag=1 where enter_flag=0 and meeting_id=@meeting_id;";
            }
            //*******************************************
            try
            {
                SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["connString"]);
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@send", username + "");
                cmd.Parameters.AddWithValue("@receive", receive + "");
                cmd.Parameters.AddWithValue("@content", send_msg_content + "");
                cmd.Parameters.AddWithValue("@readflag", sendflag + "");
                cmd.Parameters.AddWithValue("@meeting_id", meeting_id + "");
                int sqlresult = Convert.ToInt32(cmd.ExecuteScalar());
                //更新接受方是未阅读
                SqlCommand cmd_2 = new SqlCommand(sql_2, conn);
                cmd_2.Parameters.AddWithValue("@send", username + "");
                cmd_2.Parameters.AddWithValue("@receive", receive + "");
                cmd_2.Parameters.AddWithValue("@meeting_id", meeting_id + "");
                cmd_2.ExecuteScalar();
                //----------------
                conn.Close();
                opr_flag = "save_success$" + sqlresult;
                if ((sqlresult + "") != "")
                {
                    if ((meeting_id + "") != "")
                    {
                        chat_username = get_audit_username(meeting_id);//2015-12-09 群聊及时推送的用户
                        //---------------------
                        push_flag = 1;
                        //---------------------
                    }
                }
            }
            catch (Exception ex) { Response.Write(ex); opr_flag = "save_error"; }
            //-----------------
            if ((chat_username + "") != "" && push_flag == 1)
            {
                string send_user_name = "";
                if (send_msg_content.Length < 30)
                {
                    if (result == 2)
                    {
                        send_user_name = user_name + "：发了一张新的图片";
                    }
                    else if (result == 3)
                    {
                        send_user_name = user_name + "：发了一段新的语音";
                    }
                    else
                    {
                        send_user_name = user_name + "：" + send_msg_content;
                    }
                }
                else
                {
                    if (result == 2)
                    {
                        send_user_name = user_name + "：发了一张新的图片";
                    }
                    else if (result == 3)
                    {
                        send_user_name = user_name + "：发了一段新的语音";
                    }
                    else
                    {
                        send_user_name = user_name + "：发了一条新的消息";
                    }
                }
                //---------------------
                try
                {
                    AppJPushnamespace.AppJPush jpush = new AppJPushnamespace.AppJPush();
                    jpush.SendMessageToList(chat_username, send_user_name);
                    //-------------2015-11-27 保存微信推送
                    new send_wx_sms_Namespace.send_wx_sms().saveToPushlist("newmsg$@$" + user_name + "发了新的消息", chat_username);
                }
                catch (Exception) { }
            }
        }
        if ((opr_flag + "") != "")
        {
            save_flag = opr_flag;
        }
        return save_flag;
    }
    //---------------增加通知个推的标识
    private int get_send_getui_stat()
    {
        int push_flag = 0;
        DbConnNameSpace.DbConn DB_Link = new DbConnNameSpace.DbConn();
        string menu_sql = "select id from userinf_app where username='" + SqlStr(chat_username) + "' and getui_all_alert_flag=1;";
        DataSet ds = DB_Link.GetDataSet(menu_sql, "setupTable");
        DataTable menu_dt = ds.Tables["setupTable"];
        if (menu_dt != null && menu_dt.Rows.Count > 0)
        {
            push_flag = 1;
        }
        if (push_flag == 0)//20150106:特殊判断：如果过去了30秒聊天才推送消息
        {
            string check_sql = "select top 1 DateAndTime from msg where ((send='" + SqlStr(username) + "' and receive='" + SqlStr(chat_username) + "' and Sender_Flag=0 and meeting_id='both') or (send='" + SqlStr(chat_username) + "' and receive='" + SqlStr(username) + "' and Receiver_Flag=0 and meeting_id='both')) and ReadFlag=1 order by DateAndTime desc";
            DataSet check_ds = DB_Link.GetDataSet(check_sql, "menuTable");
            DataTable check_dt = check_ds.Tables["menuTable"];
            if (check_dt != null && check_dt.Rows.Count > 0)
            {
                string DateAndTime = check_dt.Rows[0]["DateAndTime"].ToString();
                if ((DateAndTime + "") == "")
                {
                    DateAndTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                DateTime my_DateTime = Convert.ToDateTime(DateAndTime);
                double time_space = (DateTime.Now - my_DateTime).TotalSeconds;
                if (time_space > 30)
                {
                    push_flag = 1;
                }
            }
            else
            {
                push_flag = 1;
            }
        }
        return push_flag;
    }
    //读取公司编号
    private void checkCompanySn()
    {
        DbConnNameSpace.DbConn DB_Link = new DbConnNameSpace.DbConn();
        string sql = "select info_content_1 from all_around_information where interid=100024";
        DataTable dt = DB_Link.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            company_sn = dt.Rows[0]["info_content_1"].ToString();
        }
    }
    private string Left(string param, int length)
    {
        string result;
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        else
        {
            result = "";
        }
        return result;
    }
    private string Right(string param, int length)
    {
        string result;

        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        else
        {
            result = "";
        }
        return result;
    }
    //群聊会话需要推送的用户
    private string get_audit_username(string meeting_id)
    {
        string jpush_user = "";
        //---------------
        DateTime now_time = DateTime.Now;//当前时间
        DateTime last_time = now_time.AddSeconds(-30);//30秒前开始数
        string last_time_str = last_time.ToString("yyyy-MM-dd HH:mm:ss");
        //---------------
        string menu_sql = "SELECT multi_meeting.username,userinf_weixin.openid FROM multi_meeting LEFT OUTER JOIN userinf_app ON multi_meeting.username = userinf_app.username LEFT OUTER JOIN userinf_weixin ON multi_meeting.username = userinf_weixin.username where multi_meeting.meeting_id='" + SqlStr(meeting_id) + "' and (multi_meeting.last_read_time < '" + last_time_str + "' or userinf_app.getui_all_alert_flag=1) and userinf_app.username<>'" + SqlStr(username) + "'";
        DbConnNameSpace.DbConn DB_Link = new DbConnNameSpace.DbConn();
        DataSet ds = DB_Link.GetDataSet(menu_sql, "menuTable");
        DataTable menu_dt = ds.Tables["menuTable"];
        if (menu_dt != null && menu_dt.Rows.Count > 0)
        {
            for (int i = 0; i < menu_dt.Rows.Count; i++)
            {
                jpush_user = jpush_user + "," + menu_dt.Rows[i]["username"].ToString();
                if ((menu_dt.Rows[i]["openid"].ToString() + "") != "")
                {
                    openid_pushlist = openid_pushlist + "," + menu_dt.Rows[i]["openid"].ToString();
                }
            }
        }
        if ((jpush_user + "") != "" && Left(jpush_user, 1) == ",")
        {
            jpush_user = Right(jpush_user, jpush_user.Length - 1);
        }
        if ((jpush_user + "") != "" && Right(jpush_user, 1) == ",")
        {
            jpush_user = Left(jpush_user, jpush_user.Length - 1);
        }
        return jpush_user;
    }
    //保存推送表
    private void saveToPushlist()
    {
        DbConnNameSpace.DbConn DB_Link = new DbConnNameSpace.DbConn();
        string[] temp = openid_pushlist.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);//创建数组
        string sql = "";
        string DateAndTime_PushList = System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day + " " + System.DateTime.Now.Hour + ":" + System.DateTime.Now.Minute + ":" + System.DateTime.Now.Second;
        //------
        string send_type = "chat_person$@$";
        if ((meeting_id + "") != "")
        {
            send_type = "chat_group$@$";
        }
        //------
        for (int i = 0; i < temp.Length; i++)
        {
            sql = sql + "insert into weixin_sms_push_list (company_sn,push_openid,push_content,input_time) values ('" + company_sn + "','" + temp[i] + "','" + send_type + "','" + DateAndTime_PushList + "');";
        }
        DB_Link.ExecSQL(sql);
    }
    //获取聊天的所有人
    private void get_chat_meeting_joiner(string meeting_id)
    {
        string menu_sql = "SELECT username FROM multi_meeting where meeting_id='" + SqlStr(meeting_id) + "' and enter_flag=0;";
        DbConnNameSpace.DbConn DB_Link = new DbConnNameSpace.DbConn();
        DataSet ds = DB_Link.GetDataSet(menu_sql, "menuTable");
        DataTable menu_dt = ds.Tables["menuTable"];
        if (menu_dt != null && menu_dt.Rows.Count > 0)
        {
            for (int i = 0; i < menu_dt.Rows.Count; i++)
            {
                meeting_joiner = meeting_joiner + "@" + menu_dt.Rows[i]["username"].ToString() + "@";
            }
            meeting_joiner = meeting_joiner.Replace("@@", "@");
        }
    }
    //---------------------获取登录用户的一些相关信息
    private void get_user_info(string username)
    {
        string menu_sql = "select name,userdept,position_all_code,assist_position_all_code,menber_id from userinf_view where username='" + SqlStr(username) + "'";
        DbConnNameSpace.DbConn DB_Link = new DbConnNameSpace.DbConn();
        DataSet ds = DB_Link.GetDataSet(menu_sql, "menuTable");
        DataTable menu_dt = ds.Tables["menuTable"];
        if (menu_dt != null && menu_dt.Rows.Count > 0)
        {
            user_name = menu_dt.Rows[0]["name"].ToString();
            user_dept = menu_dt.Rows[0]["userdept"].ToString();
            user_position_all_code = menu_dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = menu_dt.Rows[0]["assist_position_all_code"].ToString();
            if ((user_assist_position_all_code + "") == "")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_menber_id= menu_dt.Rows[0]["menber_id"].ToString();
        }
    }
    //---------------------获取聊天用户的一些相关信息
    private void get_chat_user_info(string chat_username)
    {
        string menu_sql = "select name,userdept,position_all_code,assist_position_all_code,post_name,menber_id from userinf_view where username='" + SqlStr(chat_username) + "'";
        DbConnNameSpace.DbConn DB_Link = new DbConnNameSpace.DbConn();
        DataSet ds = DB_Link.GetDataSet(menu_sql, "menuTable");
        DataTable menu_dt = ds.Tables["menuTable"];
        if (menu_dt != null && menu_dt.Rows.Count > 0)
        {
            chat_user_name = menu_dt.Rows[0]["name"].ToString();
            chat_user_dept = menu_dt.Rows[0]["userdept"].ToString();
            chat_user_position = menu_dt.Rows[0]["post_name"].ToString();
            chat_user_menber_id = menu_dt.Rows[0]["menber_id"].ToString();
        }
        //-----------------------2015-02-02：获取openid
        string openid_sql = "select openid from userinf_weixin where username='" + SqlStr(chat_username) + "'";
        DataTable openid_dt = DB_Link.GetDataSet(openid_sql, "dt").Tables["dt"];
        if (openid_dt != null && openid_dt.Rows.Count > 0)
        {
            openid_pushlist = openid_dt.Rows[0]["openid"].ToString();
        }
    }
}
