/*
 * Serves a mobile client a page of chat history between the requesting user and one other user as
 * a JSON-style array. The page load checks that all five request parameters are present, verifies
 * the phone and page serial through the page-serial checker, loads the other user's profile, and
 * then builds the history. History paging works backwards by message id: the client sends the
 * smallest id it already holds and gets up to ten older messages, newest first. Each message body
 * is cleaned, has its image paths made absolute, and is URL-encoded before being placed in the
 * output, so the client must decode it.
 */
using System;
using System.Data;
using System.Net.NetworkInformation;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using CheckAppPagesnNamespace;
using DbConnNameSpace;
using AllAroundinfoNameSpace;
using ClearHtmlNamespace;
using HtmlToNtextNameSpace;
using ReplaceAppToWebFaceNamespace;

public partial class MIS_app_callback_chat_history_message : System.Web.UI.Page
{
    #region PropertyDefinition
    /// <summary>
    /// Login name of the requesting user, copied from the request in Page_Load; get_history uses it
    /// as one side of the conversation.
    /// </summary>
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    //java系统登录后，设置访问权限码。主要给我们的jsp页面使用，资源系统的aspx页面，无须使用。与username,password,realname无验证权限，只是在程序中赋值
    protected string user_assist_position_all_code = "ACCESS_CODE_PLACEHOLDER";
    protected string user_position_all_code = "";
    protected string user_position = "";
    /// <summary>
    /// Filled by get_chat_user_info from the first matching profile row; these three fields stay
    /// empty when no row is found.
    /// </summary>
    protected string chat_user_name = "";
    protected string chat_user_dept = "";
    protected string chat_user_position = "";
    /// <summary>
    /// Paging cursor taken from the request; only messages with a smaller id are returned.
    /// </summary>
    protected string min_id = "";    
    #endregion    
    #region RegisterEvents
    /// <summary>
    /// Writes exactly one response: "info_error" for a missing parameter, "check_error" for a
    /// failed serial check, otherwise a bracketed list that is "[]" when nothing matches.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //安卓,客户端代码
        string username = Request["username"];
        user_username = username;
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string chat_username = Request["chat_username"];
        min_id = Request["min_id"];

        int error_flag = 0;
        //验证参数
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || chat_username + "CS" == "CS" || min_id + "CS" == "CS")
        {
            Response.Write("info_error");
            // error_flag guards the later blocks as well, so they are skipped even if execution
            // continues after Response.End.
            error_flag = 1;
            Response.End();
        }

        if (error_flag == 0) {
            CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return value of exactly 1 counts as a pass; any other value is rejected.
            int is_right = CheckAppPagesn.check_pagesn(username, phone_sn, page_sn);
            if (is_right != 1)
            {
                Response.Write("check_error");
                error_flag = 1;
                Response.End();
            }            
        }
        if (error_flag == 0)
        {
            //对方信息
            get_chat_user_info(chat_username);          
            //返回消息
            string ret_send_message = get_history(chat_username);

            // With no rows the result is "", so the client receives "[]".
            Response.Write("[" + ret_send_message + "]");
        }
    }
    //返回聊天记录
    private string get_history(string chat_username) {
        string ret_send_message = "";
        if (min_id + "CS" == "CS")
        {
            string back_user_callback = "";//返回数据

            if (back_user_callback + "CS" != "CS") {
                ret_send_message = back_user_callback;
            }
        }

        if (min_id + "CS" != "CS")
        {
            long min_id_value;
            // A cursor that is not a whole number returns an empty result rather than an error,
            // which Page_Load sends as "[]".
            if (!long.TryParse(min_id, out min_id_value))
            {
                return ret_send_message;
            }
            //获取消息记录
            DbConnNameSpace.DbConn DbConn = new DbConnNameSpace.DbConn();
            // Selects messages in either direction between the two users where meeting_id is
            // 'both'. Messages the user sent need Sender_Flag=0, and messages the user received
            // need Receiver_Flag=0. With min_id=105 and contiguous ids this returns 104 down to
            // 95. The client passes the last id in the page as the next min_id.
            string get_user_tb = "SELECT top 10 msg.id, msg.send, userinf.name as sender_name, msg.content, msg.dateandtime, userinf1.name as receiver_name, msg.receive, msg.ReadFlag FROM userinf INNER JOIN msg ON (userinf.username = msg.send) INNER JOIN userinf userinf1 ON (msg.receive = userinf1.username) where ((msg.send='" + SqlEscape(user_username) + "' and msg.receive='" + SqlEscape(chat_username) + "' and msg.Sender_Flag=0 and msg.meeting_id='both') or (msg.send='" + SqlEscape(chat_username) + "' and msg.receive='" + SqlEscape(user_username) + "' and Receiver_Flag=0 and msg.meeting_id='both')) and msg.id<" + min_id_value + " ORDER BY msg.id desc";
            string send_user_callback = "";
            //去掉html代码
            ClearHtmlNamespace.ClearHtml chtmlf = new ClearHtmlNamespace.ClearHtml(); 
            HtmlToNtextNameSpace.HtmlToNtext HtmlToNtextf = new HtmlToNtextNameSpace.HtmlToNtext();
            //获取所有路径
            AllAroundinfoNameSpace.AllAroundinfo AllAroundinfo = new AllAroundinfoNameSpace.AllAroundinfo();
            // The returned value is used below as the host part of absolute image and audio URLs.
            string allaroundinfo = AllAroundinfo.Get_allaroundinfo(100204, 0);
            //替换系统表情
            ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace replaceAppToWebFace = new ReplaceAppToWebFaceNamespace.ReplaceAppToWebFace();

            DataSet ds = DbConn.GetDataSet(get_user_tb, "menuTable");
            DataTable dt = ds.Tables["menuTable"];

            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    
                    string id = dt.Rows[i]["id"].ToString();
                    string send = dt.Rows[i]["send"].ToString();
                    string sender_name = dt.Rows[i]["sender_name"].ToString();
                    string content = dt.Rows[i]["content"].ToString();
                    string dateandtime = dt.Rows[i]["dateandtime"].ToString();
                    string receive = dt.Rows[i]["receive"].ToString();
                    string receiver_name = dt.Rows[i]["receiver_name"].ToString();
                    string ReadFlag = dt.Rows[i]["ReadFlag"].ToString();

                    //去掉html代码
                    content = HtmlToNtextf.GetHtml(content);//去掉html代码
                    // Face images are replaced only in content that mentions "_editor", compared
                    // case-insensitively.
                    if (content.ToLower().IndexOf("_editor") > -1)
                    {
                        //替换系统表情
                        content = replaceAppToWebFace.GetReplaceWebToAppFace(content);
                    }
                    //补全链接的地址
                    content = content.Replace("src=\"", "src=\"http://" + allaroundinfo + "/");
                    // Plain-text messages, meaning those with no <img or <audio tag, have slashes
                    // and quotes swapped for full-width forms before tag stripping; media messages
                    // keep their markup.
                    if (content.ToLower().IndexOf("<img") <= -1 && content.ToLower().IndexOf("<audio") <= -1)
                    {
                        //针对介绍的解码,最顶上的介绍解码后，会影响到h5页面
                        content = content.Replace("/", "／");
                        content = content.Replace("'", "’");
                        content = content.Replace("\"", "＂");                       
                        content = chtmlf.GetClearHtml(content);//去掉html代码
                    }
                    // Literal percent signs reach the client as the full-width sign, not as an
                    // encoded "%25".
                    content = content.Replace("%", "％");
                    //转一次码
                    content = HttpUtility.UrlEncode(content);
                    //替换+号成%20
                    content = content.Replace("+", "%20");


                    // Only content and the two names are URL-encoded; id, send, receive,
                    // dateandtime and readflag are inserted as stored. Every object is followed by
                    // a comma.
                    send_user_callback += "{\"id\":\"" + id + "\",";
                    send_user_callback += "\"send\":\"" + send + "\",";
                    send_user_callback += "\"sender_name\":\"" + HttpUtility.UrlEncode(sender_name) + "\",";
                    send_user_callback += "\"content\":\"" + content + "\",";
                    send_user_callback += "\"dateandtime\":\"" + dateandtime + "\",";
                    send_user_callback += "\"receive\":\"" + receive + "\",";
                    send_user_callback += "\"receiver_name\":\"" + HttpUtility.UrlEncode(receiver_name) + "\",";
                    send_user_callback += "\"readflag\":\"" + ReadFlag + "\"},";
                }
            }

            //处理特殊数据
            if (send_user_callback + "CS" != "CS" && Left(send_user_callback, 1) == ",")
            {
                send_user_callback = Right(send_user_callback, send_user_callback.Length - 1);
            }
            // Removes the comma after the last object, so "{...},{...}," becomes "{...},{...}".
            if (send_user_callback + "CS" != "CS" && Right(send_user_callback, 1) == ",")
            {
                send_user_callback = Left(send_user_callback, send_user_callback.Length - 1);
            }

            if (send_user_callback + "CS" != "CS")
            {
                ret_send_message = send_user_callback;
            }
        }
        return ret_send_message;
    }
    /********************************函数*********************************/
    //转义SQL字符串中的单引号
    private string SqlEscape(string value)
    {
        if (value == null)
        {
            return "";
        }
        // Doubling single quotes lets the value sit inside a quoted SQL literal: O'Brien becomes
        // O''Brien.
        return value.Replace("'", "''");
    }
    //以指定长度，截取字符串
    private string Left(string param, int length)
    {
        // 左截取
        string result = "";
        // An empty string returns ""; otherwise length must not exceed param.Length or Substring
        // throws.
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    //以指定长度，截取字符串
    private string Right(string param, int length)
    {
        // 右截取
        string result = "";
        if (param.Length > 0)
        {
            // Takes the last length characters, so Right("abc,", 1) gives ",".
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
    //获取图片名称
    /// <summary>
    ///获取字符串中的图片名称
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private string getImgName(string str)
    {
        string ret = "";
        if (str.Length > 0)
        {
            // Matches from "src" up to a jpg, bmp or gif ending followed by a quote, ignoring
            // case; only the first match is used.
            Regex reg = new Regex(@"src[^>]*[^/].(?:jpg|bmp|gif)(?:\""|\')", RegexOptions.IgnoreCase);
            Match mc = reg.Match(str);
            if (mc.Success)
            {

                string imgstr = mc.Groups[0].Value;

                int indexNumber;
                indexNumber = int.Parse(imgstr.LastIndexOf("/").ToString());//获取指定字符/出现的位置
                if (indexNumber > -1)
                {
                    // For src="pic/face12.gif" the text after the last "/" is face12.gif", and
                    // cutting at the last "." leaves face12.
                    imgstr = imgstr.Substring(indexNumber + 1).ToString();//截取字符深'/'后面的所有字符串
                    indexNumber = int.Parse(imgstr.LastIndexOf(".").ToString());//获取指定字符'.'出现的位置
                    imgstr = imgstr.Substring(0, indexNumber).ToString();//截取字符传'.'前面所有的字符串
                    ret = imgstr;
                }
            }
        }
        
        return ret;
    }
    //获取接收用户的信息
    private void get_chat_user_info(string chat_username)
    { 
        //获取接收人的姓名、部门部息
        string get_user_tb1 = "select name,userdept,position_all_code,assist_position_all_code,post_name from userinf_view where username='" + SqlEscape(chat_username) + "'";
        DbConnNameSpace.DbConn DbConn1 = new DbConnNameSpace.DbConn();
        DataSet ds1 = DbConn1.GetDataSet(get_user_tb1, "menuTable");
        DataTable dt1 = ds1.Tables["menuTable"];

        // If no profile row exists, the chat_user fields keep their empty defaults; only the first
        // row is read.
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            chat_user_name = dt1.Rows[0]["name"].ToString();
            chat_user_dept = dt1.Rows[0]["userdept"].ToString();
            chat_user_position = dt1.Rows[0]["post_name"].ToString();
        }
    }
    #endregion
}
