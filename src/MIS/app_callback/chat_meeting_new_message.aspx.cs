/*
 * Answers an app's poll for new chat messages in a meeting. It reads username, phone_sn, page_sn,
 * meeting_id and max_id from the request and replies with a plain-text code when any is missing,
 * when CheckAppPagesn does not return 1, or when no visible meeting row is found. Otherwise
 * update_readflag marks the caller's meeting row, and get_history returns the messages with Id
 * above max_id as comma-joined JSON objects, which Page_Load wraps in brackets. user_username and
 * max_id are fields because Page_Load sets them and the helper methods read them afterwards.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using UserPopedomNameSpace;
using DbConnNameSpace;
using CheckAppPagesnNamespace;
using AllAroundinfoNameSpace;
using ReplaceAppToWebFaceNamespace;
using ClearHtmlNamespace;
using HtmlToNtextNameSpace;


public partial class MIS_app_callback_chat_meeting_new_message : System.Web.UI.Page
{
    /// <summary>
    /// Set from the request in Page_Load and used as the caller filter in every helper query, so it
    /// must be set before those helpers run.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";

    /// <summary>
    /// These three are filled only by get_chat_user_info.
    /// </summary>
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    /// <summary>
    /// Raw request text; get_history parses it to a number before putting it into SQL.
    /// </summary>
    protected string max_id = "";


    protected void Page_Load(object sender, EventArgs e)
    {
        String username = Request["username"];
        user_username = username;

        String phone_sn = Request["phone_sn"];
        String page_sn = Request["page_sn"];

        String meeting_id = Request["meeting_id"];//当前会议ID
        max_id = Request["max_id"];//当前要提取的消息最大号

        int grant = 0;

        // Appending "CS" catches null and empty alike, because null + "CS" is also "CS"; a missing
        // meeting_id therefore gives "CS" == "CS".
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || meeting_id + "CS" == "CS" || max_id + "CS" == "CS")
        {
            Response.Write("info_error");
            // grant = 1 keeps the later guarded blocks from running.
            grant = 1;
            Response.End();
        }


        /**************检测页面真实性和合法性Start**************/
        if (grant == 0)
        {
            CheckAppPagesn cas = new CheckAppPagesn();
            // Only a result of exactly 1 lets the request go on.
            int info_flag = cas.check_pagesn(username, phone_sn, page_sn);
            if (info_flag != 1)
            {
                Response.Write("check_error");
                grant = 1;
                Response.End();
            }

        }
        /**************检测页面真实性和合法性End**************/

        /**************过程调用Start**************/

        if (grant == 0)
        {

            UserPopedom UserPopedomApp = new UserPopedom();

            // A positive result switches to the wider meeting query below.
            int AdminPopedown = UserPopedomApp.AppGet_userpopedom(user_username, "00.100185");

            String sSql = "";
            // By default only the caller's own row for this meeting qualifies.
            sSql = "SELECT * FROM multi_meeting where meeting_id='" + SqlText(meeting_id) + "' and username='" + SqlText(user_username) + "'";

            if (AdminPopedown > 0)
            {

                // With a positive permission, any row of the meeting with user_flag=0 qualifies,
                // whoever owns it.
                sSql = "SELECT * FROM multi_meeting where meeting_id='" + SqlText(meeting_id) + "' and user_flag=0";

            }



            DbConn MyConn = new DbConn();

            DataSet myset;

            myset = MyConn.GetDataSet(sSql, "meetingTable");

            DataTable dtable;

            dtable = myset.Tables["meetingTable"];

            // A missing table or zero rows both lead to the no_meeting_popedom reply.
            if (dtable != null && dtable.Rows.Count > 0)
            {

                String meeting_name = dtable.Rows[0]["name"].ToString();

                String create_username = dtable.Rows[0]["username"].ToString();

                String create_user_dept = dtable.Rows[0]["userdept"].ToString();

                String enter_flag = dtable.Rows[0]["enter_flag"].ToString();//是否允许进入

                String subject_flag = dtable.Rows[0]["subject_flag"].ToString();//是否允许代表大会发言

                String read_flag = dtable.Rows[0]["read_flag"].ToString();//会议是否已读

                String add_user_flag = dtable.Rows[0]["add_user_flag"].ToString();//是否已添加过会议人员信息

                String over_flag = dtable.Rows[0]["over_flag"].ToString();//主持人是否已结束会议

                String brower_time_flag = dtable.Rows[0]["brower_time_flag"].ToString();

                String start_time = dtable.Rows[0]["start_time"].ToString();

                String online_time = dtable.Rows[0]["online_time"].ToString();


                /**********检查消息数据库是否有新消息Start**********/

                //检查是否有新消息,并更新会议表状态

                update_readflag(meeting_id);

                /**********检查消息数据库是否有新消息End**********/

                String sHistory = "";
                sHistory = get_history(meeting_id, enter_flag, brower_time_flag);

                // With no new messages sHistory is empty, so the reply is "[]".
                Response.Write("[" + sHistory + "]");


            }
            else
            {
                Response.Write("no_meeting_popedom");
                grant = 1;
                Response.End();
            }




        }


        /**************过程调用End**************/







    }




    /// <summary>
    /// Builds the JSON text for messages newer than max_id, then stamps the caller's meeting row
    /// with the time of the last message returned.
    /// </summary>
    private String get_history(String meeting_id, String enter_flag, String brower_time_flag)
    {
        String returnvalue = "";



        DbConn MyConn = new DbConn();

        long max_id_value;
        // If parsing fails, max_id_value stays 0, so every message with Id above 0 is fetched.
        long.TryParse(max_id, out max_id_value);

        String sSql = "";
        // The RIGHT OUTER JOIN keeps messages whose sender has no userinf row, and their name
        // comes back empty. The caller's own messages are left out unless their content matches
        // the LIKE text. Rows come in ascending time order.
        sSql = "SELECT msg.Send,msg.meeting_id,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,msg.Sender_Flag,userinf.username,userinf.userdept,userinf.name FROM userinf RIGHT OUTER JOIN msg ON userinf.username = msg.Send where (msg.Send<>'" + SqlText(user_username) + "' or msg.Content like '%主持人%') and msg.meeting_id='" + SqlText(meeting_id) + "' and msg.Id>" + max_id_value + " order by msg.DateAndTime asc";

        String jSql = "";


        ClearHtml ch = new ClearHtml();
        ReplaceAppToWebFace rawf = new ReplaceAppToWebFace();
        HtmlToNtext htn = new HtmlToNtext();
        AllAroundinfo aa = new AllAroundinfo();
        String attach_server_ip = aa.Get_allaroundinfo(100204, 0);


        DataSet myset;

        myset = MyConn.GetDataSet(sSql, "menuTable");

        DataTable dtable;

        dtable = myset.Tables["menuTable"];

        DateTime nowt = DateTime.Now;
        // This is the default used when no rows come back; each row overwrites it.
        string now = nowt.ToString("yyyy-MM-dd HH:mm:ss");


        if (dtable != null && dtable.Rows.Count > 0)
        {
            for (int i = 0; i < dtable.Rows.Count; i++)
            {

                String Id = dtable.Rows[i]["id"].ToString();
                String Send = dtable.Rows[i]["send"].ToString();
                String Send_name = dtable.Rows[i]["name"].ToString();
                String Content = dtable.Rows[i]["content"].ToString();
                String DateAndTime = dtable.Rows[i]["dateandtime"].ToString();
                // Because rows are in ascending time order, this ends as the time of the last
                // message returned.
                now = DateAndTime;
                String ReadFlag = dtable.Rows[i]["ReadFlag"].ToString();

                Content = htn.GetHtml(Content);

                // The face replacement runs only for content whose lowercase form contains
                // "_editor".
                if (Content.ToLower().IndexOf("_editor") > -1)
                {
                    Content = rawf.GetReplaceWebToAppFace(Content);
                }

                Content = Content.Replace("src=\"", "src=\"http://" + attach_server_ip + "/");


                // Content that has no img or audio tag gets its slashes and quotes swapped for
                // full-width forms and is then run through ClearHtml. Content with media tags
                // keeps its markup.
                if (Content.ToLower().IndexOf("<img") <= -1 && Content.ToLower().IndexOf("<audio") <= -1)
                {
                    Content = Content.Replace("/", "／");
                    Content = Content.Replace("'", "’");
                    Content = Content.Replace("\"", "＂");
                    Content = ch.GetClearHtml(Content);
                }


                // Percent signs become the full-width form before encoding, so only the encoder's
                // own escapes contain "%".
                Content = Content.Replace("%", "％");

                // UrlEncode turns a space into "+" and a literal plus into "%2B", so "a b" becomes
                // "a+b" and then "a%20b" without touching real plus signs.
                Content = HttpUtility.UrlEncode(Content);
                // Replace space '+'s with '%20':
                Content = Content.Replace("+", "%20");



                // Every object ends with a comma; the trailing one is removed after the loop.
                jSql = jSql + "{\"id\":\"" + Id + "\",";

                jSql = jSql + "\"send\":\"" + Send + "\",";
                jSql = jSql + "\"sender_name\":\"" + HttpUtility.UrlEncode(Send_name) + "\",";
                jSql = jSql + "\"content\":\"" + Content + "\",";
                jSql = jSql + "\"dateandtime\":\"" + DateAndTime + "\",";
                jSql = jSql + "\"readflag\":\"" + ReadFlag + "\"},";


            }



        }


        String usql = "";
        // When there are no rows, last_read_time becomes the current server time.
        usql = "update multi_meeting set last_read_time='" + SqlText(now) + "',read_flag=1,subject_flag=1,add_user_flag=1 where meeting_id='" + SqlText(meeting_id) + "' and username='" + SqlText(user_username) + "';";

        MyConn.ExecSQL(usql);


        /*************去除jSql左右逗号Start*************/


        if (jSql + "CS" != "CS" && Left(jSql, 1) == ",")
        {
            jSql = Right(jSql, jSql.Length - 1);

        }

        if (jSql + "CS" != "CS" && Right(jSql, 1) == ",")
        {
            jSql = Left(jSql, jSql.Length - 1);

        }
        /*************去除jSql左右逗号End*************/

        if (jSql + "CS" != "CS")
        {

            returnvalue = jSql;

        }





        return returnvalue;

    }


    /// <summary>
    /// Returns the first length characters. Empty input returns "", and length must not exceed
    /// param.Length or Substring throws.
    /// </summary>
    private string Left(string param, int length)
    {
        //we start at 0 since we want to get the characters starting from the
        //left and with the specified lenght and assign it to a variable
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        //return the result of the operation
        return result;

    }

    /// <summary>
    /// Returns the last length characters, under the same rules as Left.
    /// </summary>
    private string Right(string param, int length)
    {
        //start at the index based on the lenght of the sting minus
        //the specified lenght and assign it a variable
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        //return the result of the operation
        return result;
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside a quoted SQL literal; null becomes "".
    /// </summary>
    private string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Updates only the caller's own row, so when the meeting was found through the wider
    /// permission query it may change no rows.
    /// </summary>
    private void update_readflag(String meeting_id)
    {

        String sSql = "";
        sSql = "update multi_meeting set read_flag=1 where username='" + SqlText(user_username) + "' and meeting_id='" + SqlText(meeting_id) + "'";

        DbConn MyConn = new DbConn();

        MyConn.ExecSQL(sSql);



    }


    /// <summary>
    /// Looks up name, department and post for one user; if no row is found, the chat_user fields
    /// keep their earlier values.
    /// </summary>
    private void get_chat_user_info(String chat_username)
    {
        String sSql = "";
        sSql = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlText(chat_username) + "'";

        DbConn MyConn = new DbConn();

        DataSet myset;

        myset = MyConn.GetDataSet(sSql, "menuTable");

        DataTable dtable;

        dtable = myset.Tables["menuTable"];

        if (dtable != null && dtable.Rows.Count > 0)
        {

            chat_user_name= dtable.Rows[0]["name"].ToString();
            chat_user_dept = dtable.Rows[0]["userdept"].ToString();
            chat_user_position = dtable.Rows[0]["post_name"].ToString();





        }
    }

}
