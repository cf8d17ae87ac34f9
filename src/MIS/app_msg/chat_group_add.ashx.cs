/*
 * Handles the multi-person chat meeting requests. Each request must carry a non-empty username and
 * page_sn, and the page_sn is checked through CheckAppPagesn before any meeting data is touched.
 * The caller's name and department are then loaded into fields, and the "save" parameter picks one
 * action: create a meeting, add members, list active members as HTML, or remove members. Adding
 * and removing require the caller to own the meeting's organizer row (user_flag=0). Member lists
 * arrive in "mtjoiner" as comma-separated "dept:name:username" entries, and each membership change
 * writes a notice row to Msg and resets add_user_flag and read_flag on the meeting's active rows.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DbConnNameSpace;
using CheckAppPagesnNamespace;
using System.Linq;
using System.Net.Mail;

/// <summary>
/// Holds per-request state in fields set during ProcessRequest; IsReusable returns false, so
/// ASP.NET does not share an instance between requests.
/// </summary>
public class chat_group_add : System.Web.IHttpHandler
{
    protected HttpContext hc;
    /// <summary>
    /// Set by each action before IsMeetingOrganizer reads it, because that query binds this field
    /// rather than a parameter.
    /// </summary>
    protected string meeting_id = "";
    protected string username = "";
    /// <summary>
    /// Filled by get_user_info and embedded in the notice text and the organizer row; stays "" when
    /// the user has no userinf_view row.
    /// </summary>
    protected string user_name = "";
    protected string user_dept = "";
    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        hc = context;
        username = Common.FilterWord(hc.Request["username"]);
        string page_sn = Common.FilterWord(hc.Request["page_sn"]);
        // Appending "CS" makes null and "" compare alike: both null + "CS" and "" + "CS" give
        // "CS", so either missing parameter is rejected.
        if (username + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            hc.Response.Write("参数错误");
            return;
        }
        DbConnNameSpace.DbConn dbconn_oa = new DbConnNameSpace.DbConn();
        int page_sn_ok = 1;
        /*判断客户端上送的页面sn是否与服务端生成的页面sn值一致，防止客户端伪造请求*/
        CheckAppPagesnNamespace.CheckAppPagesn checkAppPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
        // Only a return value of 1 counts as a match; any other value stops the request.
        page_sn_ok = checkAppPagesn.check_pagesn_db(username, page_sn);
        if (page_sn_ok != 1)//校验码不一致或参数外壳被改变（用于防止用户身份被仿冒）
        {
            hc.Response.Write("验证未通过，请重新登录后再试。" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return;
        }
        // Must run before the actions, since they read user_name and user_dept.
        get_user_info(username);
        // A missing or unrecognised "save" value matches no branch, and the response body stays
        // empty.
        if (hc.Request["save"] + "CS" == "yesCS")//创建群会议
        {
            create_chat_group();
        }
        else if (hc.Request["save"] + "CS" == "addmemberCS")//群会议添加人员
        {
            add_group_member();
        }
        else if (hc.Request["save"] + "CS" == "getexistmemberCS")//获取群会议中当前的人员
        {
            getCurrentMeetingMember();
        }
        else if (hc.Request["save"] + "CS" == "removememberCS")//群会议移除人员
        {
            remove_group_member();
        }
    }

    //SQL文本转义
    private static string SqlText(string value)
    {
        // Doubles single quotes so the value can sit inside a '...' SQL literal, e.g. O'Neil
        // becomes O''Neil; null is returned as null.
        return value == null ? null : value.Replace("'", "''");
    }

    //SQL字符串常量（已带引号的值取其内容）
    private static string SqlLiteral(string value)
    {
        // Accepts the value either bare or already wrapped in quotes and always yields exactly one
        // quoted literal: abc gives 'abc', '1' gives '1', and 'a''b' is unwrapped to a'b and
        // re-escaped to 'a''b'. A null value becomes ''.
        value = value ?? "";
        if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
        {
            value = value.Substring(1, value.Length - 2).Replace("''", "'");
        }
        return "'" + SqlText(value) + "'";
    }

    //判断当前用户是否为会议主持人
    private bool IsMeetingOrganizer()
    {
        // Parameterized lookup of the organizer row; create_chat_group writes the organizer with
        // user_flag 0 and members with user_flag 1.
        string sql = "select id from multi_meeting where meeting_id=@meeting_id and username=@username and user_flag=0";
        DbConnNameSpace.DbConn dbconn_oa = new DbConnNameSpace.DbConn();
        DataTable dt = dbconn_oa.GetDataSet(sql, "dt_org", new string[,] { { "meeting_id", meeting_id }, { "username", username } }).Tables["dt_org"];
        // A null table or zero rows both mean the caller is not the organizer.
        return dt != null && dt.Rows.Count > 0;
    }

    //获取群会议中当前的人员
    private void getCurrentMeetingMember()
    {
        meeting_id = hc.Request["meeting_id"];
        meeting_id = Common.getCheckValue("meeting_id", meeting_id, "text", 255, 0);
        // An empty result from the check stops the request with an error message.
        if (meeting_id == "")
        {
            hc.Response.Write("参数遗失，禁止访问");
            return;
        }
        // The RIGHT OUTER JOIN keeps every multi_meeting row even without a matching userinf row;
        // id, post_name and userdept then come back as DBNull, which ToString turns into "". Only
        // rows with enter_flag=0 are listed.
        string sql = "SELECT userinf.id,userinf.userdept,userinf.post_name,multi_meeting.username,multi_meeting.name,meeting_subject,description,menber_id,userinf.inner_id FROM userinf RIGHT OUTER JOIN multi_meeting ON userinf.username = multi_meeting.username where meeting_id='" + meeting_id + "' and enter_flag=0";
        DbConn dbconn = new DbConn();
        DataSet ds = dbconn.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        string ret = "";
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // userinf.id is used only to pair each label with its checkbox through the element
                // id.
                string id = dt.Rows[i]["id"].ToString();
                string username = dt.Rows[i]["username"].ToString();
                string name = dt.Rows[i]["name"].ToString();
                string post_name = dt.Rows[i]["post_name"].ToString();
                string userdept = dt.Rows[i]["userdept"].ToString();
                ret = ret + "<label class=\"weui-cell weui-check__label\" for=\"select_list_user" + HttpUtility.HtmlAttributeEncode(id) + "\">";
                ret = ret + "    <div class=\"weui-cell__bd\">";
                ret = ret + "        <p>" + HttpUtility.HtmlEncode(name) + " &nbsp; " + HttpUtility.HtmlEncode(post_name) + "</p>";
                ret = ret + "    </div>";
                ret = ret + "    <div class=\"weui-cell__hd\">";
                // name, username and userdept are JavaScript-string encoded and then
                // HTML-attribute encoded, because they sit inside quoted script arguments inside
                // an onclick attribute.
                ret = ret + "        <input type=\"checkbox\" class=\"weui-check\" name=\"select_list_user\" id=\"select_list_user" + HttpUtility.HtmlAttributeEncode(id) + "\" cbxval_username=\"" + HttpUtility.HtmlAttributeEncode(username) + "\" onclick=\"select_list_user_checkval('" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(name)) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(username)) + "','" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(userdept)) + "',this,'')\">";
                ret = ret + "        <i class=\"weui-icon-checked\"></i>";
                ret = ret + "    </div>";
                ret = ret + "</label>";
            }
        }
        // Writes an empty body when the meeting has no active rows.
        hc.Response.Write(ret);
    }

    //群会议移除人员
    private void remove_group_member()
    {
        // Quotes are doubled because meeting_id is later concatenated into SQL literals.
        meeting_id = SqlText(hc.Request["meeting_id"]);
        if (meeting_id == "")
        {
            hc.Response.Write("参数遗失，禁止访问");
            return;
        }
        if (!IsMeetingOrganizer())
        {
            hc.Response.Write("无权操作此会议");
            return;
        }
        // The list is URL-decoded, then HTML-decoded, then quote-escaped before it is split.
        string mtjoiner = SqlText(System.Web.HttpUtility.HtmlDecode(System.Web.HttpUtility.UrlDecode(hc.Request["mtjoiner"])));
        string str = "";
        string sql2 = "";
        DbConnNameSpace.DbConn dbconn_oa = new DbConnNameSpace.DbConn();
        if (mtjoiner + "CS" != "CS")
        {
            // Spaces are stripped from the whole list, so "dept: name :user" becomes
            // "dept:name:user".
            mtjoiner = mtjoiner.Replace(" ", "");
        }
        // An empty list writes nothing and leaves the response body empty.
        if (mtjoiner + "CS" != "CS")
        {
            string[] sArray = mtjoiner.Split(',');
            for (int i = 0; i < sArray.Length; i++)
            {
                if (sArray[i] != "")
                {
                    // Index 2 is the username used in the delete and index 1 is the display name
                    // used in the notice; an entry with fewer than three parts throws
                    // IndexOutOfRangeException.
                    string[] sArray1 = sArray[i].Split(':');
                    sql2 = "delete from multi_meeting where username='" + sArray1[2] + "' and meeting_id='" + meeting_id + "'";

                    dbconn_oa.ExecSQL(sql2);
                    str = str + "、" + sArray1[1];
                }
            }
            // str is built as "、a、b"; the trim drops the leading separator, giving "a、b".
            str = str.Trim('、');
            string sql1 = "insert into Msg (Send,Receive,meeting_id,Content) values('" + username + "','organizer_username','" + meeting_id + "','<b><font color=blue>与会人员更新通知：</font></b>主持人" + SqlText(user_name) + "已将“<font color=red>" + str + "</font>”彻底移出本次多人会议！')";
            dbconn_oa.ExecSQL(sql1);
            // Resets add_user_flag and read_flag to 0 on every row of the meeting that still has
            // enter_flag=0.
            sql2 = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + meeting_id + "'";
            dbconn_oa.ExecSQL(sql2);
            hc.Response.Write("save_ok");
        }
    }

    private void add_group_member()//群会议添加人员
    {
        DbConnNameSpace.DbConn dbconn_oa = new DbConnNameSpace.DbConn();
        int GroupMaxNumberValue = 0;
        /*获取会议室人数限制额度*/
        meeting_id = SqlText(hc.Request["meeting_id"]);
        if (meeting_id == "")
        {
            hc.Response.Write("参数遗失，禁止访问");
            return;
        }
        if (!IsMeetingOrganizer())
        {
            hc.Response.Write("无权操作此会议");
            return;
        }
        string sql_dc1 = "select * from all_personal_value where info_code='N100291'";
        DataTable dt2 = dbconn_oa.GetDataSet(sql_dc1, "dt2").Tables["dt2"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            // int.Parse throws when the stored N_value is not an integer.
            GroupMaxNumberValue = int.Parse(dt2.Rows[0]["N_value"].ToString());
        }
        else
        {
            // When no limit row exists, one is inserted with 100, and 100 is used for this
            // request.
            sql_dc1 = "insert into all_personal_value(info_code,username,N_value)values('N100291','jalnevik',100)";
            dbconn_oa.ExecSQL(sql_dc1);
            GroupMaxNumberValue = 100;
        }

        string mtjoiner = SqlText(System.Web.HttpUtility.HtmlDecode(System.Web.HttpUtility.UrlDecode(hc.Request["mtjoiner"])));
        string brower_time_flag = hc.Request["brower_time_flag"] ?? "";
        string str = "";
        string sql = "";
        string sub = hc.Request["sub"] ?? "";
        // A missing flag defaults to '1'; SqlLiteral keeps it as '1', and a plain value such as 2
        // becomes '2'.
        if (brower_time_flag + "CS" == "CS")
        {
            brower_time_flag = "'1'";
        }
        brower_time_flag = SqlLiteral(brower_time_flag);
        if (mtjoiner + "CS" != "CS")
        {
            mtjoiner = mtjoiner.Replace(" ", "");
        }
        if (mtjoiner + "CS" != "CS")
        {
            int joiner_count = 0;
            /*计算当前参加会议的人员数量*/
            string sql1 = "SELECT count(id) as joiner_count FROM multi_meeting where meeting_id='" + meeting_id + "'";
            DataTable dt = dbconn_oa.GetDataSet(sql1, "dt").Tables["dt"];
            if (dt != null && dt.Rows.Count > 0)
            {
                joiner_count = int.Parse(dt.Rows[0]["joiner_count"].ToString());
            }
            string[] sArray = mtjoiner.Split(',');
            // sArray.Length also counts empty entries, so "a:b:c," counts as 2. With 98 rows,
            // adding 3 gives 101 > 100 and is rejected, unless sub is "yes", which skips the limit
            // and deletes the listed users instead.
            if ((joiner_count + sArray.Length) <= GroupMaxNumberValue || sub + "CS" == "yesCS")
            {
                for (int i = 0; i < sArray.Length; i++)
                {
                    if (sArray[i] != "")
                    {
                        string[] sArray1 = sArray[i].Split(':');
                        if (sub + "CS" == "yesCS")
                        {
                            sql = "delete from multi_meeting where username='" + sArray1[2] + "' and meeting_id='" + meeting_id + "'";
                            dbconn_oa.ExecSQL(sql);
                        }
                        else
                        {
                            sql = "SELECT * FROM multi_meeting where meeting_id='" + meeting_id + "' and username='" + sArray1[2] + "'";
                            DataTable dt1 = dbconn_oa.GetDataSet(sql, "dt1").Tables["dt1"];
                            // An existing row is reactivated instead of duplicated: enter_flag
                            // goes back to 0 and start_time is reset, keeping that row's own
                            // stored brower_time_flag.
                            if (dt1 != null && dt1.Rows.Count > 0)//如果已存在则退出旧会议状态，回归新会议
                            {
                                string brower_time_flag1 = dt1.Rows[0]["brower_time_flag"].ToString();
                                // The organizer's own row is left unchanged even when the
                                // organizer is listed.
                                if (sArray1[2] != username)//非群主本人则更新起始时间
                                {
                                    sql = "update multi_meeting set enter_flag=0,brower_time_flag='" + SqlText(brower_time_flag1) + "',start_time=getdate() where username='" + sArray1[2] + "' and meeting_id='" + meeting_id + "'";
                                    dbconn_oa.ExecSQL(sql);
                                }
                            }
                            else
                            {
                                // New members get user_flag 1, with department from index 0 and
                                // name from index 1.
                                sql = "Insert Into multi_meeting (meeting_id,username,name,userdept,brower_time_flag,user_flag) Values( ";
                                sql = sql + "'" + meeting_id + "', ";
                                sql = sql + "'" + sArray1[2] + "', ";
                                sql = sql + "'" + sArray1[1] + "', ";
                                sql = sql + "'" + sArray1[0] + "', ";
                                sql = sql + brower_time_flag + ", ";
                                sql = sql + "1)";
                                dbconn_oa.ExecSQL(sql);
                            }
                        }
                        str = str + "、" + sArray1[1];
                    }
                }
                // The notice says the users were added unless sub is "yes", in which case it says
                // they were removed.
                if (sub + "CS" != "yesCS")
                {
                    // str begins with "、" here, and str.Length - 1 is the number of characters
                    // after it.
                    sql1 = "insert into Msg (Send,Receive,meeting_id,Content) values('" + username + "','organizer_username','" + meeting_id + "','<b><font color=blue>与会人员更新通知：</font></b>主持人" + SqlText(user_name) + "已将“<font color=red>" + Common.Right(str, str.Length - 1) + "</font>”加入到本次多人会议中！')";
                    dbconn_oa.ExecSQL(sql1);
                    sql = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + meeting_id + "'";
                    dbconn_oa.ExecSQL(sql);
                }
                else
                {
                    sql1 = "insert into Msg (Send,Receive,meeting_id,Content) values('" + username + "','organizer_username','" + meeting_id + "','<b><font color=blue>与会人员更新通知：</font></b>主持人" + SqlText(user_name) + "已将“<font color=red>" + Common.Right(str, str.Length - 1) + "</font>”彻底移出本次多人会议！')";
                    dbconn_oa.ExecSQL(sql1);
                    sql = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + meeting_id + "'";
                    dbconn_oa.ExecSQL(sql);
                }
                // "save_ok" is written only after all statements have run; the over-limit branch
                // writes the limit instead.
                hc.Response.Write("save_ok");
            }
            else
            {
                hc.Response.Write("操作失败！群会议人数上限为" + GroupMaxNumberValue + "，请调整。");
            }
        }
    }

    private void create_chat_group()//创建群会议
    {
        // sub may be null; null + "CS" is not "yesCS", so a missing value takes the adding path.
        string sub = hc.Request["sub"];
        int GroupMaxNumberValue = 0;
        /*获取会议室人数限制额度*/
        DbConnNameSpace.DbConn dbconn_oa = new DbConnNameSpace.DbConn();
        string sql_dc1 = "select * from all_personal_value where info_code='N100291'";
        DataTable dt2 = dbconn_oa.GetDataSet(sql_dc1, "dt2").Tables["dt2"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            GroupMaxNumberValue = int.Parse(dt2.Rows[0]["N_value"].ToString());
        }
        else
        {
            sql_dc1 = "insert into all_personal_value(info_code,username,N_value)values('N100291','jalnevik',100)";
            dbconn_oa.ExecSQL(sql_dc1);
            GroupMaxNumberValue = 100;
        }
        // Unlike add and remove, this list is only URL-decoded, not HTML-decoded, before quotes
        // are doubled.
        string mtjoiner = (System.Web.HttpUtility.UrlDecode(hc.Request["mtjoiner"] ?? "")).Replace("'", "''");
        string mtname = (System.Web.HttpUtility.UrlDecode(hc.Request["mtname"] ?? "")).Replace("'", "''");
        // The id is the username followed by the current time to the second (yyyy-MM-dd-HH-mm-ss),
        // so two creations by the same user within one second produce the same id.
        string meeting_id = username + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
        string brower_time_flag = hc.Request["brower_time_flag"];
        string str = "";
        string sql = "";
        // A missing flag becomes the empty literal '' after SqlLiteral.
        if (brower_time_flag + "CS" == "CS")
        {
            brower_time_flag = "''";
        }
        brower_time_flag = SqlLiteral(brower_time_flag);

        if (mtjoiner + "CS" != "CS")
        {
            mtjoiner = mtjoiner.Replace(" ", "");
        }
        if (mtjoiner + "CS" != "CS")
        {
            // The meeting is new, so the count stays 0 and the limit applies to the number of
            // entries alone.
            int joiner_count = 0;
            string[] sArray = mtjoiner.Split(',');
            if ((joiner_count + sArray.Length) <= GroupMaxNumberValue || sub + "CS" == "yesCS")
            {
                // The organizer row is written first with user_flag 0; it is the row
                // IsMeetingOrganizer later requires for add and remove.
                sql = "Insert Into multi_meeting (meeting_id,meeting_subject,username,name,userdept,brower_time_flag,user_flag) Values( ";
                sql = sql + "'" + meeting_id + "', ";
                sql = sql + "'" + mtname + "', ";
                sql = sql + "'" + username + "', ";
                sql = sql + "'" + SqlText(user_name) + "', ";
                sql = sql + "'" + SqlText(user_dept) + "', ";
                sql = sql + brower_time_flag + ", ";
                sql = sql + "0)";
                dbconn_oa.ExecSQL(sql);
                // The local meeting_id hides the field, so it is copied into the field for
                // anything that reads the field.
                this.meeting_id = meeting_id;
                for (int i = 0; i < sArray.Length; i++)
                {
                    if (sArray[i] != "")
                    {
                        string[] sArray1 = sArray[i].Split(':');
                        if (sub + "CS" == "yesCS")
                        {
                            sql = "delete from multi_meeting where username='" + sArray1[2] + "' and meeting_id='" + meeting_id + "'";
                            dbconn_oa.ExecSQL(sql);
                        }
                        else
                        {
                            sql = "SELECT * FROM multi_meeting where meeting_id='" + meeting_id + "' and username='" + sArray1[2] + "'";
                            DataTable dt1 = dbconn_oa.GetDataSet(sql, "dt1").Tables["dt1"];
                            // A listed user may already have a row here, such as the organizer
                            // whose row was just inserted; the organizer's row is skipped below.
                            if (dt1 != null && dt1.Rows.Count > 0)//如果已存在则退出旧会议状态，回归新会议
                            {
                                if (sArray1[2] != username)//非群主本人则更新起始时间
                                {
                                    // Unlike add_group_member, the reactivated row takes this
                                    // request's brower_time_flag instead of its stored value.
                                    sql = "update multi_meeting set enter_flag=0,brower_time_flag=" + brower_time_flag + ",start_time=getdate() where username='" + sArray1[2] + "' and meeting_id='" + meeting_id + "'";
                                    dbconn_oa.ExecSQL(sql);
                                }
                            }
                            else
                            {
                                sql = "Insert Into multi_meeting (meeting_id,username,name,userdept,brower_time_flag,user_flag) Values( ";
                                sql = sql + "'" + meeting_id + "', ";
                                sql = sql + "'" + sArray1[2] + "', ";
                                sql = sql + "'" + sArray1[1] + "', ";
                                sql = sql + "'" + sArray1[0] + "', ";
                                sql = sql + brower_time_flag + ", ";
                                sql = sql + "1)";
                                dbconn_oa.ExecSQL(sql);
                            }
                        }
                        str = str + "、" + sArray1[1];
                    }
                }
                if (sub + "CS" != "yesCS")
                {
                    string sql1 = "insert into Msg (Send,Receive,meeting_id,Content) values('" + username + "','organizer_username','" + meeting_id + "','<b><font color=blue>与会人员更新通知：</font></b>主持人" + SqlText(user_name) + "已将“<font color=red>" + Common.Right(str, str.Length - 1) + "</font>”加入到本次多人会议中！')";
                    dbconn_oa.ExecSQL(sql1);
                    sql = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + meeting_id + "'";
                    dbconn_oa.ExecSQL(sql);
                }
                else
                {
                    string sql1 = "insert into Msg (Send,Receive,meeting_id,Content) values('" + username + "','organizer_username','" + meeting_id + "','<b><font color=blue>与会人员更新通知：</font></b>主持人" + SqlText(user_name) + "已将“<font color=red>" + Common.Right(str, str.Length - 1) + "</font>”彻底移出本次多人会议！')";
                    dbconn_oa.ExecSQL(sql1);
                    sql = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + meeting_id + "'";
                    dbconn_oa.ExecSQL(sql);
                }
                hc.Response.Write("save_ok");
            }
            else
            {
                hc.Response.Write("操作失败！群会议人数上限为" + GroupMaxNumberValue + "，请调整。");
            }
        }
    }
    //获取登录人姓名、所属部门
    void get_user_info(string str1)
    {
        // When no row matches, user_name and user_dept keep their previous values, which start as
        // "".
        string sql = "select name,userdept from userinf_view where username='" + str1 + "'";
        DbConnNameSpace.DbConn dbconn_oa = new DbConnNameSpace.DbConn();
        DataSet ds = dbconn_oa.GetDataSet(sql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
        }
    }
    /// <summary>
    /// Returning false tells ASP.NET not to reuse this instance, whose fields hold one request's
    /// state.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
