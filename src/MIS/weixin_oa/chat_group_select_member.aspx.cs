/*
 * Manages who belongs to a multi-person meeting, identified by the meeting_id request value.
 * Page_Load stops at once without a meeting_id, then validates the login with checkCookie, loads
 * the caller's profile with get_user_info, and reads a member cap from all_personal_value,
 * creating that row with 100 when it is missing. A request with saveme=yes adds or removes the
 * members listed in mtjoiner in multi_meeting, posts a notice to Msg and answers with plain text.
 * Any other request renders either the current member checkboxes (sub=yes) or the department
 * dropdown. Request values are passed through SqlText before being spliced into SQL.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public partial class MIS_weixin_oa_chat_group_select_member : System.Web.UI.Page
{
    
    protected string meeting_id = "";
    /// <summary>
    /// Holds "yes" when the request is for removing members instead of adding them.
    /// </summary>
    protected string sub = "";
    /// <summary>
    /// HTML built by getCurrentMeetingMember, with one checkbox row per current member; it is
    /// protected so the page markup can output it.
    /// </summary>
    protected string meeting_member = "";
    protected string view_target = "";
    protected string allinfo_target = "";
    protected string name_target = "";
    protected string username_target = "";
    protected string dept_target = "";
    protected string emailaddr_target = "";
    protected string multi = "";

    /// <summary>
    /// Filled by get_user_info from the caller's userinf_view row; these stay empty when no row
    /// matches.
    /// </summary>
    protected string user_id = "";
    protected string username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string time_stamp = "";

    protected string id = "";
    protected string work_liaison_id = "";
    protected string sendnumber_no = ""; 

    protected void Page_Load(object sender, EventArgs e)
    {

        meeting_id = Request["meeting_id"] ?? "";
        if (meeting_id == "")
        {
            // Response.End ends the request here, so nothing below runs without a meeting id.
            Response.End();
        }
        sub = Request["sub"] ?? "";
        // checkCookie sets username from the login cookie, so it must run before
        // get_user_info(username).
        checkCookie();
        get_user_info(username);
        int qz_count_personal = 0;
        DbConnNameSpace.DbConn odc = new DbConnNameSpace.DbConn();
        string qzcount = "select * from all_personal_value where info_code='N100291'";
        DataTable dt2 = odc.GetDataSet(qzcount, "dt2").Tables["dt2"];
        // Only the first matching row supplies the cap; int.Parse throws if N_value is not an
        // integer.
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            qz_count_personal = int.Parse(dt2.Rows[0]["N_value"].ToString());
        }
        else
        {
            // Creates the missing cap row with a value of 100, so later loads find it and this
            // insert does not repeat.
            string sql_ok = "insert into all_personal_value(info_code,username,N_value)values('N100291','jalnevik',100)";
            odc.ExecSQL(sql_ok);
            qz_count_personal = 100;
        }
        
        // Appending "CS" to both sides lets a null value compare without an exception; only an
        // exact "yes" matches.
        if (Request["saveme"] + "CS" == "yesCS")
        {
            // The caller needs their own row in this meeting with user_flag=0; members inserted
            // below get user_flag 1, so they fail this check.
            DataTable dt_org = odc.GetDataSet("select id from multi_meeting where meeting_id=@meeting_id and username=@username and user_flag=0", "dt_org", new string[,] { { "meeting_id", meeting_id }, { "username", username } }).Tables["dt_org"];
            if (dt_org == null || dt_org.Rows.Count == 0)
            {
                Response.Write("无权操作此会议");
                return;
            }
            // The member list arrives URL-encoded and may also contain HTML entities, so both are
            // decoded.
            string mtjoiner = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Request["mtjoiner"] ?? ""));
            string brower_time_flag = Request["brower_time_flag"] ?? "";
            string TIMESTAMP = "", cmdText = "";
            // An empty flag defaults to the SQL literal '1'; otherwise quotes are stripped and the
            // value is wrapped as a quoted literal for the insert below.
            if (brower_time_flag + "CS" == "CS")
            {
                brower_time_flag = "'1'";
            }
            else
            {
                brower_time_flag = "'" + brower_time_flag.Replace("'", "") + "'";
            }
            if (mtjoiner + "CS" != "CS")
            {
                mtjoiner = mtjoiner.Replace(" ", "");
            }
            if (mtjoiner + "CS" != "CS")
            {
                int joiner_count = 0;               
                // Counts every row of the meeting, whatever its enter_flag, as the current size.
                string cmdText1 = "SELECT count(id) as joiner_count FROM multi_meeting where meeting_id='" + SqlText(meeting_id) + "'";
                DataTable dt = odc.GetDataSet(cmdText1, "dt").Tables["dt"];
                if (dt != null && dt.Rows.Count > 0)
                {
                    joiner_count = int.Parse(dt.Rows[0]["joiner_count"].ToString());
                }
                string[] split_member = mtjoiner.Split(',');
                // The cap applies only to additions. Example: 95 existing rows plus mtjoiner
                // "d1:n1:u1,d2:n2:u2" gives 97 ≤ 100, so it passes. A trailing comma adds an empty
                // entry that counts here but is skipped in the loop.
                if (joiner_count + split_member.Length <= qz_count_personal||sub+"CS"=="yesCS")
                {
                    for (int i = 0; i < split_member.Length; i++)
                    {
                        if (split_member[i] != "")
                        {
                            // Each entry is dept:name:username, so index 2 is the username, 1 the
                            // name and 0 the department; an entry with fewer than three parts
                            // throws.
                            string[] cut_mem = split_member[i].Split(':');
                            if (sub + "CS" == "yesCS")
                            {
                                // Removal deletes the member's row outright rather than flagging
                                // it.
                                cmdText = "delete from multi_meeting where username='" + SqlText(cut_mem[2]) + "' and meeting_id='" + SqlText(meeting_id) + "'";
                                odc.ExecSQL(cmdText);
                            }
                            else
                            {
                                cmdText = "SELECT * FROM multi_meeting where meeting_id='" + SqlText(meeting_id) + "' and username='" + SqlText(cut_mem[2]) + "'";
                                DataTable dt1 = odc.GetDataSet(cmdText, "dt1").Tables["dt1"];
                                // An existing row is reactivated: enter_flag goes back to 0 and
                                // start_time restarts, and the member keeps their earlier
                                // brower_time_flag.
                                if (dt1 != null && dt1.Rows.Count > 0)
                                {
                                    string brower_time_flag_1 = dt1.Rows[0]["brower_time_flag"].ToString();
                                    // The caller's own row is left untouched when they include
                                    // themselves.
                                    if (cut_mem[2] != username)
                                    {
                                        cmdText = "update multi_meeting set enter_flag=0,brower_time_flag='" + SqlText(brower_time_flag_1) + "',start_time=getdate() where username='" + SqlText(cut_mem[2]) + "' and meeting_id='" + SqlText(meeting_id) + "'";
                                        odc.ExecSQL(cmdText);
                                    }
                                }
                                else
                                {
                                    // A new member gets user_flag 1 and the flag taken from the
                                    // request.
                                    cmdText = "Insert Into multi_meeting (meeting_id,username,name,userdept,brower_time_flag,user_flag) Values( ";
                                    cmdText = cmdText + "'" + SqlText(meeting_id) + "', ";
                                    cmdText = cmdText + "'" + SqlText(cut_mem[2]) + "', ";
                                    cmdText = cmdText + "'" + SqlText(cut_mem[1]) + "', ";
                                    cmdText = cmdText + "'" + SqlText(cut_mem[0]) + "', ";
                                    cmdText = cmdText + brower_time_flag + ", ";
                                    cmdText += "1)";
                                    odc.ExecSQL(cmdText);
                                }
                            }
                            // Collects encoded names, each prefixed with "、", e.g. "、A、B"; the
                            // notices below pass Length - 1 to Right to drop the leading
                            // separator.
                            TIMESTAMP = TIMESTAMP + "、" + HttpUtility.HtmlEncode(cut_mem[1]) + "";                           
                        }
                    }
                    
                    if (sub + "CS" != "yesCS")
                    {
                        // Posts an addition notice into the meeting's message stream; the host
                        // name is HTML-encoded and then quote-escaped.
                        cmdText = "insert into Msg (Send,Receive,meeting_id,Content) values('" + SqlText(username) + "','organizer_username','" + SqlText(meeting_id) + "','<b><font color=blue>与会人员更新通知：</font></b>主持人" + SqlText(HttpUtility.HtmlEncode(user_name)) + "已将“<font color=red>" + SqlText(Common.Right(TIMESTAMP, TIMESTAMP.Length - 1)) + "</font>”加入到本次多人会议中！')";
                        odc.ExecSQL(cmdText);

                        // Clears add_user_flag and read_flag on every active member's row so each
                        // one sees the change.
                        cmdText = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + SqlText(meeting_id) + "'";
                        odc.ExecSQL(cmdText);
                    }
                    else
                    {
                        // Same notice shape as the addition branch, but saying the members were
                        // removed from the meeting.
                        string cmdText2 = "insert into Msg (Send,Receive,meeting_id,Content) values('" + SqlText(username) + "','organizer_username','" + SqlText(meeting_id) + "','<b><font color=blue>与会人员更新通知：</font></b>主持人" + SqlText(HttpUtility.HtmlEncode(user_name)) + "已将“<font color=red>" + SqlText(Common.Right(TIMESTAMP, TIMESTAMP.Length - 1)) + "</font>”彻底移出本次多人会议！')";
                        odc.ExecSQL(cmdText2);

                        cmdText = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + SqlText(meeting_id) + "'";
                        odc.ExecSQL(cmdText);
                    }
                    // Plain-text success marker; the response ends here without rendering the
                    // page.
                    Response.Write("save_ok");

                    return;
                }
                else
                {
                    // Reports the cap, e.g. 100, when the addition would exceed it.
                    Response.Write("操作失败！群会议人数上限为" + qz_count_personal + "，请调整。");
                    return;
                }
            }            
        }
        else
        {
            // Without saveme, the page renders instead: the member list for removal, or the
            // department dropdown for adding.
            if (sub + "CS" == "yesCS")
            {
                getCurrentMeetingMember();               
            }
            else
            {
                get_slcuser(); //部门下拉选项    
            }
        }
    }

    /// <summary>
    /// Makes a value usable inside a single-quoted SQL literal: null becomes "" and each quote is
    /// doubled, so O'Neil becomes O''Neil.
    /// </summary>
    private static string SqlText(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Escapes for a JavaScript string first and then for an HTML attribute, because the value sits
    /// in a quoted JS argument inside an onclick attribute.
    /// </summary>
    private static string JsAttr(string value)
    {
        return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(value ?? ""));
    }

    /// <summary>
    /// Any nonzero result from wx_GetUserEfficacy counts as an expired login. The caller gets an
    /// alert script that redirects to the re-login page, and the response ends. Returns 1 when
    /// valid and 0 when expired.
    /// </summary>
    private int checkCookie()
    {
        int iRet = 1;
        int checkVal = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        string language_login = new DDCommon().getReLoginIndex();
        if (checkVal != 0)
        {
            iRet = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + language_login + "'</script>");
            // Response.End raises an exception to stop the request; it is caught so the method can
            // still return.
            try
            {
                Response.End();
            }
            catch (Exception)
            {
            }

        }
        return iRet;
    }

    /// <summary>
    /// Fills the department dropdown with departments whose label is below 6, in dept_all_code
    /// order; each item's value is dept_all_code.
    /// </summary>
    private void get_slcuser()
    {
        string cmdText = "SELECT dept as userdept,dept_all_code,dept_level,dept_short_name FROM dept where dept.label<6 ORDER BY dept_all_code ASC";
        DbConnNameSpace.DbConn odc = new DbConnNameSpace.DbConn();
        DataSet ds1 = odc.GetDataSet(cmdText, "datatb");
        DataTable dvs1 = ds1.Tables["datatb"];
        if (dvs1 != null && dvs1.Rows.Count > 0)
        {
            for (int i = 0; i < dvs1.Rows.Count; i++)
            {
                string tmp_syb = "";
                // Indents by three spaces per level above 1, so level 3 gets six spaces and level
                // 1 none; a non-numeric dept_level throws.
                for (int j = 1; j < Convert.ToInt16(dvs1.Rows[i]["dept_level"].ToString()); j++)
                {
                    tmp_syb = tmp_syb + "   ";
                }

                ListItem li = new ListItem();
                li.Value = dvs1.Rows[i]["dept_all_code"].ToString();
                li.Text = tmp_syb + dvs1.Rows[i]["dept_short_name"].ToString();

                // Preselects the caller's department by comparing department names; the "CS"
                // suffix keeps the comparison null-tolerant.
                if (user_dept + "CS" == dvs1.Rows[i]["userdept"].ToString() + "CS")
                {
                    li.Selected = true;
                }
                select_list_user_slcdept.Items.Add(li);
            }
        }
    }

    private void getCurrentMeetingMember()
    {
        // The right outer join keeps meeting rows that have no userinf match, leaving id, userdept
        // and post_name empty. Only members with enter_flag=0 are listed.
        string cmdText = "SELECT userinf.id,userinf.userdept,userinf.post_name,multi_meeting.username,multi_meeting.name,meeting_subject,description,menber_id,userinf.inner_id FROM userinf RIGHT OUTER JOIN multi_meeting ON userinf.username = multi_meeting.username where meeting_id='" + SqlText(meeting_id) + "' and enter_flag=0";
        DbConnNameSpace.DbConn odc = new DbConnNameSpace.DbConn();
        DataSet ds1 = odc.GetDataSet(cmdText, "menuTable");
        DataTable dvs1 = ds1.Tables["menuTable"];
        if (dvs1 != null && dvs1.Rows.Count > 0)
        {
            for (int i = 0; i < dvs1.Rows.Count; i++)
            {
                // This local shadows the user_id field, which stays the caller's id.
                string user_id = dvs1.Rows[i]["id"].ToString();
                string username_str = dvs1.Rows[i]["username"].ToString();
                string name_str = dvs1.Rows[i]["name"].ToString();
                string post_name_str = dvs1.Rows[i]["post_name"].ToString();
                string userdept_str = dvs1.Rows[i]["userdept"].ToString();

                // The checkbox id joins "select_list_user" with the userinf id; rows with no
                // userinf match end up sharing the bare prefix.
                meeting_member = meeting_member + "<label class=\"weui-cell weui-check__label\" for=\"select_list_user" + HttpUtility.HtmlAttributeEncode(user_id) + "\">";
                meeting_member += "    <div class=\"weui-cell__bd\">";
                meeting_member += "        <p>" + HttpUtility.HtmlEncode(name_str) + " &nbsp; " + HttpUtility.HtmlEncode(post_name_str) + "</p>";
                meeting_member += "    </div>";
                meeting_member += "    <div class=\"weui-cell__hd\">";
                // A click passes the name, username and department to a client-side handler, all
                // escaped with JsAttr.
                meeting_member += "        <input type=\"checkbox\" class=\"weui-check\" name=\"select_list_user\" id=\"select_list_user" + HttpUtility.HtmlAttributeEncode(user_id) + "\" cbxval_username=\"" + HttpUtility.HtmlAttributeEncode(username_str) + "\" onclick=\"select_list_user_checkval('" + JsAttr(name_str) + "','" + JsAttr(username_str) + "','" + JsAttr(userdept_str) + "',this,'')\">";
                meeting_member += "        <i class=\"weui-icon-checked\"></i>";
                meeting_member += "    </div>";
                meeting_member += "</label>";

            }
        }

    }
    /// <summary>
    /// Reads the first userinf_view row for the username into the profile fields; if there is no
    /// match, the fields keep their previous values.
    /// </summary>
    private void get_user_info(string str1)
    {

        string cmdText = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + SqlText(str1) + "'";
        DbConnNameSpace.DbConn odc = new DbConnNameSpace.DbConn();
        DataSet ds1 = odc.GetDataSet(cmdText, "menuTable");
        DataTable dvs1 = ds1.Tables["menuTable"];
        if (dvs1 != null && dvs1.Rows.Count > 0)
        {
            user_id = dvs1.Rows[0]["ID"].ToString();
            user_name = dvs1.Rows[0]["name"].ToString();
            user_dept = dvs1.Rows[0]["userdept"].ToString();
            user_position_all_code = dvs1.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dvs1.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                // An empty assist position code is replaced with a fixed value, so the field is
                // never empty after a match.
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dvs1.Rows[0]["userlevel"].ToString();
        }
    }
}
