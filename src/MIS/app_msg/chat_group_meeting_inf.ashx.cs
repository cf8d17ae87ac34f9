/*
 * Serves, as plain text, an HTML fragment for one group chat meeting: a grid of member avatars and
 * names, followed by the group's name and description. ProcessRequest rejects the request, with a
 * message or an empty response, if the username or page serial is blank, the page serial check
 * fails, or the cell check reports a positive count. It then loads the requesting user, fills the
 * parallel participant lists from the meeting rows, and stops silently unless the requester is
 * among them. After that it sets the presenter flag that controls the add and remove buttons, and
 * writes the markup.
 */
using System;
using System.Web;
using System.Data.OleDb;
using System.Data;
using System.Security.Cryptography;
using System.Linq;
using System.Collections.Generic;
using System.Net.Mail;
/// <summary>
/// chat_group_meeting_inf 的摘要说明
/// </summary>
public class chat_group_meeting_inf : IHttpHandler {
    protected string username = ""; // 注册用户名
    protected string all_popedom = ""; // 所有访问权限
    protected string page_content = ""; // 页面主要内容
    protected string page_ttl = "";  // 页面主标题
    protected string user_id = "";
    protected string user_name = "";  // 人员姓名
    protected string user_dept = ""; //用户单位
    protected string user_position_all_code = "";   //用户职务
    protected string user_assist_position_all_code = "";  //用户辅助职务
    protected string user_level = "";  // 用户级别
    protected string jsonstr = "";
    protected string select_typename = "";
    protected string img_collection = "";
    protected string search_date = "";
    protected string park_url = "";
    protected string user_menber_id = "";
    protected string meeting_joiner = "";
    protected string mt_jname = "";
    protected string mt_jmenber_id = "";
    protected string meeting_id = "";
    protected string meeting_name = "";
    protected string meeting_description = "";
    protected string ispresenter = "";
    /// <summary>
    /// Parallel lists indexed alike: login names, display names and avatar ids; the login list also
    /// ends with two button sentinel entries.
    /// </summary>
    protected List<string> meeting_participant = new List<string>();
    protected List<string> meeting_participant_name = new List<string>();
    protected List<string> mp_menber_id = new List<string>(); //个人ID
    /// <summary>
    /// Current request context, kept so the private helpers can write to the response.
    /// </summary>
    protected HttpContext hc;
    public void ProcessRequest (HttpContext context) {
        hc = context;
        hc.Response.ContentType = "text/plain";
        username = Common.FilterWord(hc.Request["username"]);    // 用户编号
        string ys_pagesn = Common.FilterWord(hc.Request["page_sn"]);
        // Appending "CS" makes a null and an empty value both compare equal to "CS", so either one
        // counts as missing.
        if (username + "CS" == "CS" || ys_pagesn + "CS" == "CS")
        {
            hc.Response.Write("参数错误"); return;
        }
        
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        
        int ys_check = 1;
        // Any result other than 1 means the page serial no longer matches this user, and the
        // handler stops here.
        ys_check = new CheckAppPagesnNamespace.CheckAppPagesn().check_pagesn_db(username, ys_pagesn);
        if (ys_check != 1)
        {
            hc.Response.Write("连接已断开，请尝试重新打开本界面，或重新登录。" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")); return;
        }

        
        AppCellPopedomNamespace.AppCellPopedom my = new AppCellPopedomNamespace.AppCellPopedom();
        // A positive value from the cell check for this module means the licence has expired or
        // the user limit is exceeded.
        int tmp_cell = my.GetCell("100177", username);
        if (tmp_cell > 0)
        {
            hc.Response.Write("注册码过期或者超出人数"); return;
        }

        // The request host becomes the base of every avatar URL built later.
        park_url = System.Web.HttpContext.Current.Request.ServerVariables["http_host"];
        meeting_id = Common.getCheckValue("meeting_id", hc.Request["meeting_id"], "text", 255, 0);
        // A blank meeting id ends the request with an empty response.
        if (meeting_id + "CS" == "CS") { return; }

        get_user_info(username);
        get_chat_meeting_joiner(meeting_id);
        // Only members of the meeting may see it; for anyone else the response stays empty. An
        // unknown meeting leaves the list empty, so it ends the same way.
        if (!meeting_participant.Contains(username)) { return; }
        // Must run before showHtmlContent, which reads ispresenter to decide whether to show the
        // add and remove buttons.
        isPresenter(meeting_id);
        showHtmlContent();
    }
    private void showHtmlContent()
    {
        string html_str = "";
        if (meeting_participant.Count > 0) {
            // 组合加人
            string[] participant_name_arr = meeting_participant.ToArray();
            string[] participant_namecn_arr = meeting_participant_name.ToArray();
            string[] participant_menber_id_arr = mp_menber_id.ToArray();

            html_str += "<div style=\"background-color:#fff;padding:0.6em;padding-bottom:0em;\" class=\"bottom_border\">";
            html_str += "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"table-layout:fixed;\">";
            // Counts the cells emitted so far; a new table row starts every fifth cell. For
            // example, 7 members plus 2 buttons give 9 cells: a row of 5, then a row of 4.
            int tmk3 = 0;
            for (int ii = 0; ii < participant_name_arr.Length; ii++)
            {
                string tmpadd_html = "";
                if (participant_name_arr[ii] == "{cs}add{cs}")
                {
                    tmpadd_html = "<div class=\"chat_person_msg\" style=\"width:3.1em;height:3.1em;border-radius:0.2em;\" onclick=\"add_mtjoiner();\"><img src=\"images/add_32.png\" style=\"width:1.2em;height:1.2em;margin-top:1em;\" ></div><div style=\"font-size:0.8em;color:#666666;margin-top:0.6em;\">&nbsp;</div>";
                }
                if (participant_name_arr[ii] == "{cs}sub{cs}")
                {
                    tmpadd_html = "<div class=\"chat_person_msg\" style=\"width:3.1em;height:3.1em;border-radius:0.2em;\"  onclick=\"add_mtjoiner('sub');\"><img src=\"images/add_f_32.png\" style=\"width:1.2em;height:1.2em;margin-top:1em;\"></div><div style=\"font-size:0.8em;color:#666666;margin-top:0.6em;\">&nbsp;</div>";
                }

                if (tmk3 % 5 == 0 && tmk3 == 0)
                {
                    html_str += "<tr>";
                }
                else if (tmk3 % 5 == 0)
                {
                    html_str += "</tr><tr>";
                }
                html_str += "<td width=\"20%\" align=\"center\" style=\"padding:0.6em;vertical-align:top;\">";
                // Only real members have an entry in both the name and the id lists. The sentinel
                // entries sit past the end of those lists and fall through to the else branch.
                if (ii < participant_namecn_arr.Length && ii < participant_menber_id_arr.Length)
                {

                    // The login name is JavaScript-escaped for the string literal, then
                    // HTML-escaped because it sits inside an onclick attribute.
                    html_str += "<div onclick=\"chat_person_info('" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(participant_name_arr[ii])) + "')\">";
                    // The timestamp query string makes the browser fetch the picture again each
                    // time. The onerror handler switches to a default face when no picture exists.
                    html_str += "<img src=\"http://" + HttpUtility.HtmlEncode(park_url) + "/files/user_pic/" + HttpUtility.HtmlEncode(participant_menber_id_arr[ii])
                               + "_nEO_img.jpg?id=" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "\" onerror=\"this.src='images/userface3.png'\" style=\"width:3.1em;height:3.1em;border-radius:0.2em;\"/>";
                    html_str += "</div>";
                    html_str += "<div class=\"etc\" style=\"font-size:0.8em;color:#666666;margin-top:0.6em;\">" + HttpUtility.HtmlEncode(participant_namecn_arr[ii]) + "</div>";
                }
                else
                {
                    if ((participant_name_arr[ii] == "{cs}add{cs}" || participant_name_arr[ii] == "{cs}sub{cs}"))
                    {
                        // The add and remove cells are output only for a presenter. For anyone
                        // else the sentinel cells stay empty.
                        if (ispresenter + "CS" == "1CS")
                        {
                            html_str += tmpadd_html;
                        }
                    }
                }
                tmk3 = tmk3 + 1;
                html_str += "</td>";
            }
            html_str += "</tr></table>";
  
            // 聊天信息
            html_str += "<div class=\"weui-cells\">";
            html_str += "<a class=\"weui-cell weui-cell_access\" href=\"javascript:void(0);\">";
            html_str += "    <div class=\"weui-cell__bd\">";
            html_str += "        <p>群名称</p>";
            html_str += "   </div>";
            html_str += "    <div class=\"weui-cell__ft etc\" style=\"width:70%;padding-right:1.2em;font-size:0.9em;color:#888888\">" + HttpUtility.HtmlEncode(meeting_name) + "</div>";
            html_str += "</a>";
            html_str += "<a class=\"weui-cell weui-cell_access\" href=\"javascript:void(0);\">";
            html_str += "    <div class=\"weui-cell__bd\">";
            html_str += "        <p>群描述</p>";
            html_str += "    </div>";
            html_str += "    <div class=\"weui-cell__ft etc\" style=\"width:70%;padding-right:1.2em;font-size:0.9em;color:#888888\">" + HttpUtility.HtmlEncode(meeting_description) + "</div>";
            html_str += "</a>";
            html_str += "</div><div style=\"display:none;\"><input type=\"text\" name=\"chat_group_joiner\" id=\"chat_group_joiner\" value=\"\"><input type=\"text\" name=\"chat_group_joiner_cn\" id=\"chat_group_joiner_cn\" value=\"\"><input type=\"text\" name=\"chat_group_joiner_username\" id=\"chat_group_joiner_username\" value=\"\"></div>";
        }
        hc.Response.Write(html_str);
    }
    /// <summary>
    /// Reads the stored site address from the record with interid 100204 and overwrites park_url
    /// with it. If no row comes back, park_url keeps the request host.
    /// </summary>
    private void get100204()
    {
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();

        // 获取站点访问域名
        string strQuery = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100204'";
        DataSet myset = myconn.GetDataSet(strQuery, "urlTable");
        DataTable mytb = myset.Tables["urlTable"];
        if (mytb != null && mytb.Rows.Count > 0)
        {
            park_url = mytb.Rows[0]["info_content_0"].ToString();
        }
    }
    private void get_user_info(string username)
    {

        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();

        // Single quotes are doubled so the username stays inside the SQL string literal.
        String strQuery2 = "select ID,name,userdept,position_all_code,assist_position_all_code,menber_id from userinf_view where username='" + username.Replace("'", "''") + "'";
        DataSet myset2 = myconn.GetDataSet(strQuery2, "menuTable");
        DataTable mytb2 = myset2.Tables["menuTable"];
        if (mytb2 != null && mytb2.Rows.Count > 0)
        {
            user_name = mytb2.Rows[0]["name"].ToString();
            user_dept = mytb2.Rows[0]["userdept"].ToString();
            user_position_all_code = mytb2.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = mytb2.Rows[0]["assist_position_all_code"].ToString();
            // A blank assistant position code is replaced by a fixed string, so the field is never
            // empty.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
            user_menber_id = mytb2.Rows[0]["menber_id"].ToString();

        }
    }
    /// <summary>
    /// Sets ispresenter to "1" if the current user has a meeting row with user_flag 0. Otherwise
    /// ispresenter keeps its empty value.
    /// </summary>
    private void isPresenter(string mtid)
    {

        string strQuery2 = "SELECT username,over_flag FROM multi_meeting where meeting_id='" + mtid.Replace("'", "''") + "' and user_flag=0 and username='" + username.Replace("'", "''") + "'";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();

        DataSet myset2 = myconn.GetDataSet(strQuery2, "menuTable");
        DataTable mytb2 = myset2.Tables["menuTable"];
        if (mytb2 != null && mytb2.Rows.Count > 0)
        {
            ispresenter = "1";
        }
    }
    /// <summary>
    /// Loads every row of the meeting with enter_flag 0. It builds the three parallel participant
    /// lists and picks the group name and description from those rows.
    /// </summary>
    private void get_chat_meeting_joiner(string mtid)
    {
        if (mtid == "") { return; }
        // The right outer join keeps meeting rows that have no matching user record; for such rows
        // inner_id comes back empty.
        string strQuery2 = "SELECT multi_meeting.username,multi_meeting.name,meeting_subject,description,menber_id,userinf.inner_id FROM userinf RIGHT OUTER JOIN multi_meeting ON userinf.username = multi_meeting.username where meeting_id='" + mtid.Replace("'", "''") + "' and enter_flag=0";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();

        DataSet myset2 = myconn.GetDataSet(strQuery2, "menuTable");
        DataTable mytb2 = myset2.Tables["menuTable"];
        if (mytb2 != null && mytb2.Rows.Count > 0)
        {
            for (int kk = 0; kk < mytb2.Rows.Count; kk++)
            {
                // Each value is wrapped in its delimiter on both sides, so neighbours meet as a
                // doubled delimiter. For example, rows a and b build "@a@@b@".
                meeting_joiner = meeting_joiner + "@" + mytb2.Rows[kk]["username"].ToString() + "@";
                mt_jname = mt_jname + "@" + mytb2.Rows[kk]["name"].ToString() + "@";
                // The avatar id list is built from inner_id, using commas as the delimiter.
                mt_jmenber_id = mt_jmenber_id + "," + mytb2.Rows[kk]["inner_id"].ToString() + ",";
                // Each non-empty subject overwrites the previous one, so the last non-empty
                // subject in row order becomes the group name; the description is handled the same
                // way.
                if(mytb2.Rows[kk]["meeting_subject"].ToString()!="")
                {
                  //多用户会议主，此标题可能有变化在后面
                  meeting_name = mytb2.Rows[kk]["meeting_subject"].ToString();
                  meeting_name = Common.FilterWord(meeting_name);
                }
                if(mytb2.Rows[kk]["description"].ToString()!="")
                {
                  meeting_description = mytb2.Rows[kk]["description"].ToString();
                  meeting_description = Common.FilterWord(meeting_description);
                }
            }
            // Continuing the example, "@a@@b@" becomes "@a@b@", then trimming gives "a@b", which
            // splits into ["a","b"].
            meeting_joiner = meeting_joiner.Replace("@@", "@");
            mt_jname = mt_jname.Replace("@@", "@");
            mt_jmenber_id = mt_jmenber_id.Replace(",,", ",");
            meeting_joiner = meeting_joiner.Trim('@');
            mt_jname = mt_jname.Trim('@');
            // The id string uses commas, so trimming '@' leaves it unchanged; the comma trim that
            // follows strips its ends.
            mt_jmenber_id = mt_jmenber_id.Trim('@');
            mt_jmenber_id = mt_jmenber_id.Trim(',');
            meeting_participant = meeting_joiner.Split('@').ToList<string>();
            meeting_participant_name = mt_jname.Split('@').ToList<string>();
            mp_menber_id = mt_jmenber_id.Split(',').ToList<string>();
            // Sentinel entries that showHtmlContent turns into the add and remove buttons. They
            // are added only when the meeting has rows.
            meeting_participant.Add("{cs}add{cs}");
            meeting_participant.Add("{cs}sub{cs}");
        }
    }
    /// <summary>
    /// Returning false stops ASP.NET from reusing a handler instance, because its fields hold state
    /// from a single request.
    /// </summary>
    public bool IsReusable {
        get {
            return false;
        }
    }


}
