/*
 * Serves a group chat's message history as a JSON array for AJAX requests. Page_Load first
 * validates the login through checkCookie, which also fills username. It then looks up the
 * meeting's row in multi_meeting, marks pending messages as read with update_readflag, and writes
 * the objects built by get_history inside square brackets. get_history reads its own paging and
 * polling parameters from the request and returns comma-joined objects, oldest first. SQL text is
 * built by concatenation, with string values passed through SqlSafe.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

public partial class MIS_weixin_oa_chat_group_history : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState 
{
    #region 变量定义
    /// <summary>
    /// Login name taken from the oabusyusername cookie by checkCookie; every query on this page
    /// filters or writes by it, so checkCookie must run first.
    /// </summary>
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
	/// <summary>
	/// Fallback value; get_user_info puts it back whenever the looked-up assist code comes back
	/// empty.
	/// </summary>
	protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";
    protected string user_position = "";  
	
	protected string chat_user_name = "";
	protected string chat_user_dept = "";
    protected string chat_user_position = "";  
	protected string user_menber_id = "";
	#endregion
    protected void Page_Load(object sender, EventArgs e)
    {
		 checkCookie();
        // meeting_id defaults to an empty string when the parameter is absent.
        string meeting_id = Common.FilterWord(Request["meeting_id"] == null ? "" : Request["meeting_id"]);
        //获取用户权限身份
        UserPopedomNameSpace.UserPopedom user_popedom_ns = new UserPopedomNameSpace.UserPopedom();
        // A positive result switches the meeting lookup below from the caller's own row to any row
        // of the meeting with user_flag=0.
        int i_limit = user_popedom_ns.AppGet_userpopedom(username, "00.100185");

        string sqlstr = "";
        sqlstr = "SELECT enter_flag,brower_time_flag FROM multi_meeting where meeting_id='" + SqlSafe(meeting_id) + "' and username='" + SqlSafe(username) + "'";
        if (i_limit > 0)
        {
            sqlstr = "SELECT enter_flag,brower_time_flag FROM multi_meeting where meeting_id='" + SqlSafe(meeting_id) + "' and user_flag=0";
        }
        DbConnNameSpace.DbConn dn = new DbConnNameSpace.DbConn();
        DataSet ds = dn.GetDataSet(sqlstr, "meetingTable");
        DataTable dt = ds.Tables["meetingTable"];
        // With no matching multi_meeting row the response stays empty: nothing is marked read and
        // no brackets are written.
        if (dt != null && dt.Rows.Count > 0)
        {
            string enter_flag = dt.Rows[0]["enter_flag"].ToString();
            string brower_time_flag = dt.Rows[0]["brower_time_flag"].ToString();  
            // Read flags are updated before the history is built, in the same request.
            update_readflag(meeting_id);
            string list = get_history(meeting_id, enter_flag, brower_time_flag);
            Response.Write("[" + list + "]");
        }
       
    }
    #region 登录和获取用户信息
    /// <summary>
    /// A nonzero result from wx_GetUserEfficacy sends a script that alerts and redirects to the
    /// re-login page, then ends the response. Response.End aborts the rest of the request, so
    /// Page_Load does not go on to query.
    /// </summary>
    private int checkCookie()
    {
        int ret=1;
        UserEfficacyNameSpace.UserEfficacy user_efficacy = new UserEfficacyNameSpace.UserEfficacy();
        int err = user_efficacy.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
		DDCommon DDCommon_ns=new DDCommon();
		string reLoginIndex=DDCommon_ns.getReLoginIndex();
		
        if (err != 0)
        {
            ret = 0;
                Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='"+reLoginIndex+"'</script>");
            
            try
            {
                Response.End();
            }
            catch (Exception ex){}  
        }
        return ret;
    }
    #endregion
 

    #region 获取聊天记录
    /// <summary>
    /// Builds one JSON object per message from a 20-row page of the newest-first query. Each object
    /// is prepended to the result, so the returned text lists messages in ascending id order.
    /// </summary>
    private string get_history(string meeting_id,string enter_flag, string brower_time_flag)
    {
        string list = "";
        DbConnNameSpace.DbConn dn = new DbConnNameSpace.DbConn();
        string sqlstr = "";
        string last_msgid = Common.FilterWord(Request["last_msgid"] == null ? "" : Request["last_msgid"]);
        string lunxun = Request["lunxun"] == null ? "" : Request["lunxun"];
        string ajaxpage = Request["ajaxpage"] == null ? "" : Request["ajaxpage"];
        // Appending "CS" is this file's empty-string test: the condition holds only when ajaxpage
        // is empty, which then means page 1.
        if (ajaxpage + "CS" == "CS"){ajaxpage = "1";}
        int startindex = 0;
        int pagenum = int.Parse(ajaxpage);
        // Page 3, for example, gives startindex (3-1)*20 = 40, so rows 41 to 60 of the
        // newest-first ordering are read.
        startindex = (pagenum - 1) * 20;

        sqlstr = "SELECT msg.Send,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,userinf.name,userinf.inner_id FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where msg.meeting_id='" + SqlSafe(meeting_id) + "' and msg.Sender_Flag=0";
        // enter_flag "1", or enter_flag "0" with brower_time_flag "1", limits the history to the
        // 10 newest messages whose receive list contains "@username@". Any other flag combination
        // keeps the whole meeting history.
        if (enter_flag + "CS" == "1CS") { sqlstr = "SELECT top 10 msg.Send,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,userinf.name,userinf.inner_id FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where msg.meeting_id='" + SqlSafe(meeting_id) + "' and (msg.receive like '%@" + SqlSafe(username) + "@%') and msg.Sender_Flag=0"; }
        if (enter_flag + "CS" == "0CS" && brower_time_flag+"CS"=="1CS") { sqlstr = "SELECT top 10 msg.Send,msg.Id,msg.Content,msg.DateAndTime,msg.ReadFlag,userinf.name,userinf.inner_id FROM msg INNER JOIN userinf ON (msg.Send = userinf.username) where msg.meeting_id='" + SqlSafe(meeting_id) + "' and (msg.receive like '%@" + SqlSafe(username) + "@%') and msg.Sender_Flag=0"; }
        long last_msgid_num;
        // Polling mode (lunxun "1" with a numeric last_msgid) fetches only newer messages, leaving
        // out the caller's own.
        if (last_msgid+"CS"!="CS" && lunxun+"CS"=="1CS" && long.TryParse(last_msgid, out last_msgid_num))
        {
            sqlstr = sqlstr + " and msg.id > " + last_msgid_num + " and msg.send<>'" + SqlSafe(username) + "'";
        }
        sqlstr = sqlstr + " ORDER BY msg.id desc";


        string list2 = "";
        DataTable dt1;
        dt1 = dn.GetDataSetPage(sqlstr, startindex, 20, "menuTable").Tables["menuTable"];
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            for (int j = 0; j < dt1.Rows.Count; j++)
            {
                string id = dt1.Rows[j]["id"].ToString();
                string send = dt1.Rows[j]["send"].ToString();
                string send_name = dt1.Rows[j]["name"].ToString();
                string inner_id = dt1.Rows[j]["inner_id"].ToString();
                string content = dt1.Rows[j]["content"].ToString();
                string dateandtime = dt1.Rows[j]["dateandtime"].ToString();
                string readflag = dt1.Rows[j]["ReadFlag"].ToString();
                string showtimetag = "0";
                DateTime dt;
                DateTime mydt;
                dt = Convert.ToDateTime(dateandtime);
                mydt = DateTime.Now;
                //如果不是最后一行则获取下行数据
                if (j + 1 <= dt1.Rows.Count - 1) { mydt = Convert.ToDateTime(dt1.Rows[j + 1]["dateandtime"].ToString()); }
                mydt = mydt.AddMinutes(10);
                // A message gets a time tag when it is more than 10 minutes after the previous
                // one. For example, 10:25 against 10:12 gives 10:25 > 10:22, so the tag is "1".
                if (DateTime.Compare(dt, mydt) > 0) { dt = Convert.ToDateTime(dateandtime); showtimetag = "1"; }
                // Outside polling, the oldest message in the page always shows its time.
                if (j == dt1.Rows.Count - 1 && lunxun + "CS" == "CS")
                {
                    showtimetag = "1";
                }
                
                content=Common.TextToHtml(content);
                Regex r = new Regex("style=\".*?\"");  //定义正则表达式对象  
                content = r.Replace(content, "");
                Regex rWidth = new Regex("width=\".*?\"");  //定义正则表达式对象  
                content = rWidth.Replace(content, "");
                Regex rNowrap = new Regex("nowrap");  //定义正则表达式对象  
                content = rNowrap.Replace(content, "");
                // Media messages are stored as "picname$name" or "mp3name$name". The part after
                // the first '$' is the file name, without extension, under /Files/upload.
                string[] split = content.Split('$');
                string mycontent = "";
                if (split.Length > 1 && (split[0] == "picname" || split[0] == "mp3name"))
                {
                    content = split[1];
                }

                if (split[0] == "picname")
                {
                    string path = "/Files/upload/image/" + split[1] + ".jpg";
                    mycontent = "<img border=\"0\" src=\"" + path + "\" style=\"max-width:80%;border-radius:0.2em;\" onclick=\"window.open(this.src)\" />";
                }
                else if (split[0] == "mp3name")
                {
                    string path = "/Files/upload/video/" + split[1] + ".mp3";
                    content = "<audio src=\"" + path + "\"></audio>";
                    Regex rAudio = new Regex("<audio.*?/audio>");
                    // The mp3 becomes a clickable icon that plays the file; its audio element is
                    // not kept.
                    mycontent = rAudio.Replace(content, "<div style=\"width: 7em;text-align:right; \" onclick=\"new Audio('" + path + "').play()\" ><img src=\"images/audio64.png\" style=\"width:1.2em;height:1.2em;margin:0.2em auto\"></div>");
                }
                else if (content != "")
                {
                    mycontent = content;
					// Both letter cases of the img tag are rewritten to fit the width and open the
					// image on click.
					mycontent=mycontent.Replace("<img","<img style=\"max-width:100%;\" onclick=\"window.open(this.src)\"");
					mycontent=mycontent.Replace("<IMG","<img style=\"max-width:100%;\" onclick=\"window.open(this.src)\"");
					
                    Regex rAudio = new Regex("<audio.*?/audio>");
                    // Audio in the caller's own messages gets the mirrored, right-aligned icon,
                    // and audio in others' messages the left-aligned one. Neither icon plays
                    // anything on click.
                    if (send + "CS" == username + "CS")
                    {
                        mycontent = rAudio.Replace(mycontent, "<div style=\"width: 7em;text-align:right; \" onclick=\"\" ><img src=\"images/audio_mirror64.png\" style=\"width:1.2em;height:1.2em;margin:0.2em auto\"></div>");
                    }
                    else {
                        mycontent = rAudio.Replace(mycontent, "<div style=\"width: 7em;text-align:left; \" onclick=\"\" ><img src=\"images/audio64.png\" style=\"width:1.2em;height:1.2em;margin:0.2em auto\"></div>"); 
                    }
                }
                else
                {
                    mycontent = "&nbsp;";
                }
                DateTime dt1_1 = Convert.ToDateTime(dateandtime);
                if (dt1_1.Date == DateTime.Now.Date)
                { //今天
                    dateandtime = "今天 " + dt1_1.ToShortTimeString();
                }
                else
                {
                    dateandtime = dt1_1.Year + "年" + dt1_1.Month + "月" + dt1_1.Day + "日 " + dt1_1.ToShortTimeString();
                }
                // Date, content and sender name are URL-encoded with spaces written as %20, and
                // content and name are also HTML-encoded first, so the client must decode them.
                // The id, send, inner_id and readflag values go out as they stand.
                dateandtime = HttpUtility.UrlEncode(dateandtime).Replace("+", "%20");
                mycontent = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(mycontent)).Replace("+", "%20");
                send_name = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(send_name)).Replace("+", "%20");
                string list3 = "";
                list3 = list3 + "{\"id\":\"" + id + "\",";
                list3 = list3 + "\"send\":\"" + send + "\",";
                list3 = list3 + "\"inner_id\":\"" + inner_id + "\",";
                list3 = list3 + "\"sender_name\":\"" + send_name + "\",";
                list3 = list3 + "\"content\":\"" + mycontent + "\",";
                list3 = list3 + "\"dateandtime\":\"" + dateandtime + "\",";
                list3 = list3 + "\"showtimetag\":\"" + showtimetag + "\",";
                list3 = list3 + "\"readflag\":\"" + readflag + "\"},";
                // Each object ends with a comma. Prepending leaves one comma between objects and
                // one trailing comma, which is trimmed below.
                list2 = list3 + list2;
            }

        }
        if (list2 + "CS" != "CS")
        {
            if (Left(list2, 1) == ",") { list2 = Right(list2, list2.Length - 1); }
            if (Right(list2, 1) == ",") { list2 = Left(list2, list2.Length - 1); }
        }
        if (list2 + "CS" != "CS") { list = list2; }
        return list;
    }

	
	#endregion
    #region 截取字符串左边字符
    /// <summary>
    /// Returns the first length characters, or "" for an empty param. length must not exceed the
    /// string's length, or Substring throws.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0) { result = param.Substring(0, length); }
        return (result);
    }
    #endregion

    #region 截取字符串右边字符
    /// <summary>
    /// Returns the last length characters, or "" for an empty param. length must not exceed
    /// param.Length, or Substring throws.
    /// </summary>
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return (result);
    }
    #endregion

    #region SQL字符串转义
    private string SqlSafe(string value)
    {
        // Doubles single quotes so a value can sit inside a quoted SQL literal; null becomes "".
        return value == null ? "" : value.Replace("'", "''");
    }
    #endregion

    #region update_readflag
    private void update_readflag(string meeting_id)
    {
        DbConnNameSpace.DbConn dn = new DbConnNameSpace.DbConn();
        string update_sql = "update userinf set online_time=getdate() where username='" + SqlSafe(username) + "';";
        int first_id = 0;
        int last_id = 0;
        // Up to 100 of the oldest messages in the meeting that the app reader list does not yet
        // hold for this user.
        string sqlstr = "SELECT top 100 id FROM msg WHERE meeting_APP_reader not like '%," + SqlSafe(username) + ",%' AND meeting_id = '" + SqlSafe(meeting_id) + "' and APPReadFlag=0 order by Id";
        DataSet ds;
        ds = dn.GetDataSet(sqlstr, "user_readTable");
        DataTable dt;
        dt = ds.Tables["user_readTable"];
        int i_temp = dt.Rows.Count;
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (i == 0)
                {
                    first_id =Convert.ToInt32(dt.Rows[i]["id"]);
                }
                // Because rows come in id order, first_id ends up as the smallest id and last_id
                // as the largest. With no rows both stay 0.
                last_id = Convert.ToInt32(dt.Rows[i]["id"]);
            }
        }
        update_sql = update_sql + "update multi_meeting set read_flag=1,APPReadFlag=1,last_read_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + SqlSafe(username) + "' and meeting_id='" + SqlSafe(meeting_id) + "';";
        // The user is appended, with a trailing comma, to the WEB, PC and APP reader lists of
        // every message in the meeting with an id between first_id and last_id. The online-time,
        // meeting and message updates go to the database in one batch.
        update_sql = update_sql + "update msg set meeting_WEB_reader=meeting_WEB_reader+'" + SqlSafe(username) + ",',meeting_PC_reader=meeting_PC_reader+'" + SqlSafe(username) + ",',meeting_APP_reader=meeting_APP_reader+'" + SqlSafe(username) + ",' where meeting_id = '" + SqlSafe(meeting_id) + "' and (id <= " + last_id + ") and (id >= " + first_id + ");";
        dn.ExecSQL(update_sql);
    }
    #endregion

    #region 获取用户相关信息
    /// <summary>
    /// Fills the user_ fields from userinf_view for the given login. When no row matches, the
    /// fields keep their current values.
    /// </summary>
    private void get_user_info(string username)
    {
        string sqlstr = "select ID,name,userdept,position_all_code,assist_position_all_code,menber_id from userinf_view where username='" + SqlSafe(username) + "'";
        DbConnNameSpace.DbConn dn=new DbConnNameSpace.DbConn();
        DataSet ds = dn.GetDataSet(sqlstr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
			user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
			if(user_assist_position_all_code+"CS"=="CS"){user_assist_position_all_code="jalnevik2015";}
            user_menber_id = dt.Rows[0]["menber_id"].ToString();
        }
    }
    #endregion
    
    #region 获取发送者的inner_id
    /// <summary>
    /// Returns the inner_id of the given login from userinf, or "" when there is no such user.
    /// </summary>
    private string get_send_inner_id(string username)
    {
        string myid = "";
        string sqlstr = "select inner_id from userinf where username='" + SqlSafe(username) + "'";
        DbConnNameSpace.DbConn dn = new DbConnNameSpace.DbConn();
        DataSet ds = dn.GetDataSet(sqlstr, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            myid = dt.Rows[0]["inner_id"].ToString();           
        }
        return myid;
    }
    #endregion

}
