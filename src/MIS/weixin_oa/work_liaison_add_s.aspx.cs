/*
 * Handles a posted request that creates a work liaison form. It checks the caller's login cookies,
 * loads the sender's profile and the mail domain, then saves the form with its reader rows and
 * auditor rows, and notifies recipients by mail and through the push list. Page_Load fixes the
 * order: the cookie check sets username, get_user_info fills user_name and user_dept from it,
 * get_company_domain fills company_domain, and only then get_notice_list reads the request and
 * writes to the database. The response body is the plain text "save_ok" or "check_error".
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;
using DbConnNameSpace;
using Send_in_mailNamespace;
using System.Web.Script.Serialization;
using UserEfficacyNameSpace;
using send_wx_sms_Namespace;

public partial class MIS_weixin_oa_work_liaison_add_s : System.Web.UI.Page
{
    protected string title = "", page_sn = "", username = "", all_popedom = "", time_stamp = "", type_name = "", remark = "", audit_state = "", sender_name = "", title_i = "";
    protected string user_id = "", user_name = "", user_dept = "", user_position_all_code = "", user_assist_position_all_code = "", user_level = "";
	protected string jsonstr = "", company_domain = "";
    /// <summary>
    /// work_liaison_id is set by get_max_workliaison_id as a side effect. send_id is the row id
    /// read back after the main insert; it stays empty if that read finds nothing.
    /// </summary>
    protected string work_liaison_id = "", send_id = "";
    /// <summary>
    /// Collects auditor mail addresses across the audit loop, each new address prepended and
    /// followed by a comma.
    /// </summary>
    protected string email_adr = "";

    /// <summary>
    /// Set to 0 when the new row can't be read back, and later overwritten by the return value of
    /// Send_mail; Page_Load never reads it.
    /// </summary>
    protected int save_success;

    /// <summary>
    /// A non-empty oabusyappverifycode cookie selects checkXxtCookie, otherwise checkCookie runs.
    /// Either one sets username from the oabusyusername cookie.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        int li_result = 1;

        //验证Cookies
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            li_result = checkXxtCookie();
        }
        else
        {
            li_result = checkCookie();
        }
        if (li_result == 1)
        {
            get_user_info(username);
            get_company_domain();
            get_notice_list();
            // Written whenever the cookie check passed, whatever value save_success ends up with.
            Response.Write("save_ok");
        }
        else
        {
            // The failing check has already written an alert script, so the response holds that
            // script followed by check_error.
            Response.Write("check_error");
        }
    }

    /// <summary>
    /// Returns 1 when AppXxt_GetUserEfficacy reports 0; otherwise it writes an alert and returns 0.
    /// username is read from the cookie in both outcomes.
    /// </summary>
    private int checkXxtCookie()
    {
        int checkXxtCookie = 1;
        UserEfficacy oUserEfficacy = new UserEfficacy();
        int verify_flag = oUserEfficacy.AppXxt_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        if (verify_flag != 0)
        {
            checkXxtCookie = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }

        return checkXxtCookie;
    }

    /// <summary>
    /// Works like checkXxtCookie but calls wx_GetUserEfficacy, and its alert script also sends the
    /// browser to the link from getReLoginIndex. That link is fetched even when the check passes.
    /// </summary>
    private int checkCookie()
    {
        int checkCookie = 1;
        UserEfficacy oUserEfficacy = new UserEfficacy();
        int verify_flag = oUserEfficacy.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        DDCommon com_obj = new DDCommon();
        string link_url = com_obj.getReLoginIndex();
        if (verify_flag != 0)
        {
            checkCookie = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + link_url + "'</script>");
        }

        return checkCookie;
    }

    #region 获取表单内容并保存

    //获取用户发送表单的数据并保存到数据库表
    void get_notice_list()
    {
        // The test x + "CS" != "CS" is true exactly when x is non-empty, since ?? "" rules out
        // null. Encoded fields are URL-decoded first and then HTML-decoded. Recipient strings are
        // comma-separated entries of colon-separated parts: GetSendName with "1" returns the
        // second parts and with "2" the third parts.
        string sendto_zhusong = Request["sendto_zhusong"] ?? "";
        if (sendto_zhusong + "CS" != "CS")
        {
            sendto_zhusong = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(sendto_zhusong));
        }
        string sendto_zs_name = GetSendName(sendto_zhusong, "1");
        // The leading comma gives, for example, ",ann,bob," from "a:Ann:ann,b:Bob:bob". With no
        // main recipients the value is just ",", which the check before the readable rows tests
        // for.
        string sendto_zs_username = "," + GetSendName(sendto_zhusong, "2");

        string sendto_chaosong = Request["sendto_chaosong"] ?? "";
        string sendto_cs_name = "";
        string sendto_cs_username = "";
        if (sendto_chaosong + "CS" != "CS")
        {
            sendto_chaosong = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(sendto_chaosong));
            sendto_cs_name = GetSendName(sendto_chaosong, "1");
            // When there are no cc recipients these stay "", so the cc readable-row block tests
            // for empty rather than for ",".
            sendto_cs_username = "," + GetSendName(sendto_chaosong, "2");
        }
        title = Request["title"] ?? "";
        if (title + "CS" != "CS")
        {
            title = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(title));
        }
        //发送类型
        type_name = Request["type_name"] ?? "";
        if (type_name + "CS" != "CS")
        {
            type_name = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(type_name));
        }

        string work_liaison_id_pri = Request["work_liaison_id_pri"] ?? "";

        // Must run before the main insert, because it also sets the work_liaison_id field used by
        // every later statement.
        string sendnumber_no = get_max_workliaison_id(work_liaison_id_pri);

        // Taken before the lists are trimmed, e.g. ",ann,bob,,cy,". It is never empty because
        // sendto_zs_username always begins with a comma, so the notification branch depends only
        // on auditornot.
        string target_users = sendto_zs_username + sendto_cs_username;

        //是否审批
        string auditornot = Request["auditornot"] ?? "";
        if (auditornot + "CS" != "CS")
        {
            auditornot = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(auditornot));
        }
        string audit_types = Request["audit_types"] ?? "";

        string sendto_audit = Request["sendto_audit"] ?? "";
        if (sendto_audit + "CS" != "CS")
        {
            sendto_audit = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(sendto_audit));
        }
        string sendto_audit_name = "";
        string sendto_audit_username = "";
        string sendto_audit_target = "";
        // The auditor lists are filled only when audit is requested ("要"). Otherwise they stay
        // empty and the audit loop does nothing.
        if (sendto_audit + "CS" != "CS" && auditornot + "CS" == "要CS")
        {
            sendto_audit_name = GetSendName(sendto_audit, "1");
            sendto_audit_username = "," + GetSendName(sendto_audit, "2");
            sendto_audit_target = GetSendName(sendto_audit, "2");
        }

        //是否要求回复
        string feedback = Request["feedback"] ?? "";
        if (feedback + "CS" != "CS")
        {
            feedback = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(feedback));
        }
        string feedback_time = "";
        string feedback_field = "";
        if (feedback + "CS" == "要CS")
        {
            // The column name and value are added as a pair only when feedback is "要". The raw
            // request value is quote-escaped but not decoded.
            feedback_time = ",'" + SqlText(Request["feedback_time"]) + "'";
            feedback_field = ",feedback_time";
        }
        //回复时是否提醒
        string feedback_email_notice = Request["feedback_email_notice"] ?? "";
        //工作任务联络单内容
        string content = Request["content"] ?? "";
        if (content + "CS" != "CS")
        {
            content = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(content));
        }
        //接收回复是否对所有人可见
        string receive_visible = Request["receive_visible"] ?? "";
        if (receive_visible + "CS" == "CS")
        {
            // A missing visibility flag defaults to "0".
            receive_visible = "0";
        }
        //发送部门
        string senduserdept = user_dept;
        // With audit, state is "审核中" and audit_types is stored. Without audit, state is "已送达" and
        // the audit_types column is left out of the insert entirely.
        string target_user_inscope = ",'" + SqlText(audit_types) + "'";
        string target_user_inscope_field = ",audit_types";
        string state = "审核中";
        if (auditornot + "CS" != "要CS")
        {
            state = "已送达";
            target_user_inscope = "";
            target_user_inscope_field = "";
        }
        //初始化数据库对象
        DbConn DbConn = new DbConn();
        //写入主表记录
        string StrSql = "insert into work_liaison(work_liaison_id,sendnumber_no,title,feedback" + feedback_field + ",type_name,content,sender,sender_name,senduserdept,sendto_zhusong,sendto_zs_name,sendto_zs_username,sendto_chaosong,sendto_cs_name,sendto_cs_username,auditornot,audit_all_name,audit_user_name,feedback_email_notice,input_time,receive_visible,state" + target_user_inscope_field + ")values('" + SqlText(work_liaison_id) + "','" + SqlText(sendnumber_no) + "','" + SqlText(title) + "','" + SqlText(feedback) + "'" + feedback_time + ",'" + SqlText(type_name) + "','" + SqlText(content) + "','" + SqlText(username) + "','" + SqlText(user_name) + "','" + SqlText(senduserdept) + "','" + SqlText(sendto_zhusong) + "','" + SqlText(sendto_zs_name) + "','" + SqlText(sendto_zs_username) + "','" + SqlText(sendto_chaosong) + "','" + SqlText(sendto_cs_name) + "','" + SqlText(sendto_cs_username) + "','" + SqlText(auditornot) + "','" + SqlText(sendto_audit) + "','" + SqlText(sendto_audit_username) + "','" + SqlText(feedback_email_notice) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlText(receive_visible) + "','" + state + "'" + target_user_inscope + ")";

        DbConn.ExecSQL(StrSql);

        //取得本次发送记录ID
        string StrSql_send_id = "SELECT top 1 id FROM work_liaison WHERE work_liaison_id='" + SqlText(work_liaison_id) + "' order by id desc";
        DataSet ds_send_id = DbConn.GetDataSet(StrSql_send_id, "dt");
        DataTable dt_send_id = ds_send_id.Tables["dt"];
        if (dt_send_id != null && dt_send_id.Rows.Count > 0)
        {
            send_id = dt_send_id.Rows[0]["id"].ToString();
        }
        else
        {
            save_success = 0;
        }

        //新建记录数据
        string StrSqlInfo = "";
        //调阅权限人员拆分处理
        if (sendto_zs_username + "CS" != ",CS")
        {
            int sendto_zhusong_leng = sendto_zs_username.Length;
            // Substring strips both edge commas: ",ann,bob," (length 9) becomes Substring(1, 7) =
            // "ann,bob". Each name then gets one readable row with readable set to 0.
            sendto_zs_username = sendto_zs_username.Substring(1, sendto_zhusong_leng - 2);
            string[] sArray_cs = sendto_zs_username.Split(',');
            foreach (string user_code in sArray_cs)
            {
                StrSqlInfo = StrSqlInfo + "insert into work_liaison_readable (send_id,work_liaison_id,title,work_readable_user_name,readable,input_time) values('" + SqlText(send_id) + "','" + SqlText(work_liaison_id) + "','" + SqlText(title) + "','" + SqlText(user_code) + "',0,getdate());";
            }
        }

        //调阅抄送权限人拆分处理
        if (sendto_cs_username + "CS" != "CS")
        {
            int sendto_chaosong_leng = sendto_cs_username.Length;
            sendto_cs_username = sendto_cs_username.Substring(1, sendto_chaosong_leng - 2);
            string[] sArray_zs = sendto_cs_username.Split(',');
            foreach (string user_code in sArray_zs)
            {
                StrSqlInfo = StrSqlInfo + "insert into work_liaison_readable (send_id,work_liaison_id,title,work_readable_user_name,readable,input_time) values('" + SqlText(send_id) + "','" + SqlText(work_liaison_id) + "','" + SqlText(title) + "','" + SqlText(user_code) + "',0,getdate());";
            }
        }
        //无需审核时进职位人员权限发送特例处理
        //有审核时进待审特例处理                      
        if (auditornot != "要" && target_users != "")
        {
            string email_address = "";
            string receive_user_name = "";
            // Normalises the list, e.g. ",ann,bob,,cy," becomes ",ann,bob,cy," and then
            // "ann,bob,cy". A single Replace pass can leave ",," after runs of three or more
            // commas; RemoveEmptyEntries drops the resulting empties at the split.
            target_users = target_users.Replace(" ", "").Replace(",,", ",");
            if (Right(target_users, 1) == ",")
            {
                target_users = Left(target_users, target_users.Length - 1);
            }
            if (Left(target_users, 1) == ",")
            {
                target_users = Right(target_users, target_users.Length - 1);
            }
            // Removes users whose personal settings opt them out of reminders for the work_liaison
            // module.
            target_users = ClearAppUser(target_users, "work_liaison");
            string[] arr_users = target_users.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string user_code in arr_users)
            {
                // Both lists are built by prepending, so they end up reversed with a trailing
                // comma: ann,bob gives "bob,ann,". A missing staff row or an empty email falls
                // back to username@company_domain.
                receive_user_name = user_code + "," + receive_user_name;
                string StrSql2 = "SELECT username, email FROM stafaddressinf WHERE (username = '" + SqlText(user_code) + "')";
                DataSet ds2 = DbConn.GetDataSet(StrSql2, "datatb2");
                DataTable dt2 = ds2.Tables["datatb2"];
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    if (dt2.Rows[0]["email"].ToString() + "CS" == "CS")
                    {
                        email_address = user_code + "@" + company_domain + "," + email_address;
                    }
                    else
                    {
                        email_address = dt2.Rows[0]["email"].ToString() + "," + email_address;
                    }
                }
                else
                {
                    email_address = user_code + "@" + company_domain + "," + email_address;
                }
            }
            if (email_address + "CS" != "CS")
            {
                string email_adr_in = email_address;
                // The trailing comma is cut before the list is passed to Send_mail.
                if (Right(@email_adr_in, 1) == ",")
                {
                    email_adr_in = Left(email_adr_in, email_adr_in.Length - 1);
                }
                if (email_adr_in + "CS" != "CS")
                {
                    ClearAppUser(email_adr_in, "work_liaison");
                }

                string info_body_mail = user_dept + "发送了新工作联络单“" + title + "”给您，请尽快查收！";
                // send_id and work_liaison_id are JavaScript-string-encoded because they sit
                // inside a JS string literal. The whole script is then HTML-encoded because it
                // becomes an onclick attribute. The anchor id is the current time with spaces
                // removed.
                string open_link = "try{openWithArgs('/mis/app_msg/work_liaison_check.aspx','work_liaison_check','');}catch(e){open_pc_web('/mis/work_liaison/work_liaison_feedback.asp?id=" + HttpUtility.JavaScriptStringEncode(send_id) + "&work_liaison_id=" + HttpUtility.JavaScriptStringEncode(work_liaison_id) + "',this.id);}";
                string MailBody = "点晴MIS系统“" + HttpUtility.HtmlEncode(user_dept) + "”于 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 发送了新的工作联络单给您，请点击查看并及时跟进：“<a href=\"javascript:void(0);\" id=\"" + DateTime.Now.ToString().Replace(" ", "") + "work_liaison_check\" onclick=\"" + HttpUtility.HtmlEncode(open_link) + "\" style=\"text-decoration:none;\"><span style='color:red;font-weight:bold;'>" + HttpUtility.HtmlEncode(work_liaison_id) + "：" + HttpUtility.HtmlEncode(title) + "</span></a>”。<br><br><P align=right>点晴MIS系统管理员<br>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><br><br><P align=center><font color=red><b>本邮件为点晴MIS系统自动生成，请勿回复！</b></font></P>";
                Send_in_mail oMail = new Send_in_mail();
                save_success = oMail.Send_mail(email_adr_in, info_body_mail, MailBody);
                //发送微信通知消息
                send_wx_sms oSend_wx_sms = new send_wx_sms();
                // The push text is prefixed with "work_liaison$@$", and the recipient list still
                // carries its trailing comma.
                oSend_wx_sms.saveToPushlist("work_liaison$@$" + info_body_mail, receive_user_name);
            }
        }

        // Runs in both modes. An empty target splits into one empty element, so j < Length - 1
        // gives zero passes. "ann,bob," splits into ["ann","bob",""], giving two passes that skip
        // the trailing empty element. Usernames pair by index with auditor_name_joint.
        string[] username_joint = sendto_audit_target.Split(',');
        string[] auditor_name_joint = sendto_audit_name.Split(',');
        string auditor_user_names = sendto_audit_target;
        if (Right(auditor_user_names, 1) == ",")
        {
            auditor_user_names = Left(auditor_user_names, auditor_user_names.Length - 1);
        }
        if (Left(auditor_user_names, 1) == ",")
        {
            auditor_user_names = Right(auditor_user_names, auditor_user_names.Length - 1);
        }
        auditor_user_names = ClearAppUser(auditor_user_names, "work_liaison");
        for (int j = 0; j < username_joint.Length - 1; j++)
        {
            // The '待审' row is queued for every auditor before the opt-out check. Opted-out
            // auditors therefore still get audit rows, but no mail.
            StrSqlInfo = StrSqlInfo + "insert into work_liaison_audit(send_id,work_liaison_id,audit_state,auditor,audit_name) values('" + SqlText(send_id) + "','" + SqlText(work_liaison_id) + "','待审','" + SqlText(username_joint[j]) + "','" + SqlText(auditor_name_joint[j]) + "')";
            if (ClearAppUser(username_joint[j], "work_liaison") + "CS" == "CS")
            {
                continue;
            }
            string user_code = username_joint[j];
            string StrSql2 = "SELECT username, email FROM stafaddressinf WHERE (username = '" + SqlText(user_code) + "')";
            DataSet ds2 = DbConn.GetDataSet(StrSql2, "datatb2");
            DataTable dt2 = ds2.Tables["datatb2"];
            if (dt2 != null && dt2.Rows.Count > 0)
            {
                if (dt2.Rows[0]["email"].ToString() + "CS" == "CS")
                {
                    // A missing staff row or an empty email again falls back to
                    // username@company_domain, prepended into the shared email_adr field.
                    email_adr = username_joint[j] + "@" + company_domain + "," + email_adr;
                }
                else
                {
                    email_adr = dt2.Rows[0]["email"].ToString() + "," + email_adr;
                }
            }
            else
            {
                email_adr = username_joint[j] + "@" + company_domain + "," + email_adr;
            }
        }
        //写入数据
        if (StrSqlInfo + "CS" != "CS")
        {
            // One call stores all readable and audit rows. It is skipped when nothing was queued.
            DbConn.ExecSQL(StrSqlInfo);
        }
        //发邮件给审核人
        if (email_adr + "CS" != "CS")
        {
            string email_adr_in = email_adr;
            if (Right(@email_adr_in, 1) == ",")
            {
                email_adr_in = Left(email_adr_in, email_adr_in.Length - 1);
            }
            if (email_adr_in + "CS" != "CS")
            {
                ClearAppUser(email_adr_in, "work_liaison");
            }

            // The auditors' mail links to the audit page. The push goes to auditor_user_names,
            // already filtered by ClearAppUser.
            string info_body_mail = "您有新工作联络单:“" + title + "”需审核，请跟进！";
            string open_link = "try{openWithArgs('/mis/app_msg/work_liaison_check.aspx','work_liaison_check','');}catch(e){open_pc_web('/mis/work_liaison/work_liaison_detail_audit.asp?id=" + HttpUtility.JavaScriptStringEncode(send_id) + "&work_liaison_id=" + HttpUtility.JavaScriptStringEncode(work_liaison_id) + "',this.id);}";
            string MailBody = "点晴MIS系统“" + HttpUtility.HtmlEncode(user_dept) + "”于 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 发送了新的工作联络单，请点击查看并及时审核：“<a href=\"javascript:void(0);\" id=\"" + DateTime.Now.ToString().Replace(" ", "") + "work_liaison_check\" onclick=\"" + HttpUtility.HtmlEncode(open_link) + "\" style=\"text-decoration:none;\"><span style='color:red;font-weight:bold;'>" + HttpUtility.HtmlEncode(work_liaison_id) + "：" + HttpUtility.HtmlEncode(title) + "</span></a>”。<br><br><P align=right>点晴MIS系统管理员<br>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><br><br><P align=center><font color=red><b>本邮件为点晴MIS系统自动生成，请勿回复！</b></font></P>";

            Send_in_mail oMail = new Send_in_mail();
            save_success = oMail.Send_mail(email_adr_in, info_body_mail, MailBody);
            //发送微信通知消息
            send_wx_sms oSend_wx_sms = new send_wx_sms();
            oSend_wx_sms.saveToPushlist("work_liaison$@$" + info_body_mail, auditor_user_names);
        }
    }

    //自动生成发送单号唯一数据库ID
    private string get_max_workliaison_id(string work_liaison_id_pri)
    {
        //初始化数据库对象
        DbConn DbConn = new DbConn();
        // The next number is the highest sendnumber_no among rows whose work_liaison_id contains
        // the prefix anywhere (LIKE '%…%'), plus one, or 1 when there are no such rows. int.Parse
        // throws if the stored value isn't numeric.
        string StrSql = "select top 1 sendnumber_no as sendnumber_no from work_liaison where work_liaison_id like '%" + SqlText(work_liaison_id_pri) + "%' order by sendnumber_no desc";
        string work_liaison_max_id = "";
        int sendnumber_no = 1;
        DataSet ds = DbConn.GetDataSet(StrSql, "dt");
        DataTable dt = ds.Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            sendnumber_no = int.Parse(dt.Rows[0]["sendnumber_no"].ToString());
            sendnumber_no = sendnumber_no + 1;
        }
        if (sendnumber_no - 100 < 0)
        {
            sendnumber_no = int.Parse(Right("000" + sendnumber_no, 3));
        }
        // The id is the prefix followed by the number's plain integer text; prefix "WL" and 12
        // give "WL12".
        work_liaison_id = work_liaison_id_pri + sendnumber_no;
        work_liaison_max_id = sendnumber_no.ToString();
        return work_liaison_max_id;
    }

    /// <summary>
    /// Returns the comma list minus users who opted out for the given module. Empty input or an
    /// empty module name returns "".
    /// </summary>
    private string ClearAppUser(string usernames_value, string mould_name)
    {
        string return_value = "";

        if (usernames_value + "CS" != "CS" && mould_name + "CS" != "CS")
        {
            //判断当前人员是否禁用了微信提醒
            string usernames_tmp = "," + usernames_value + ",";
            // Turns "ann,bob" into ann' or username='bob, so that the query's (username='…')
            // becomes an OR over each name.
            string value_tmp = SqlText(usernames_value).Replace(",", "' or username='");

            string StrSql1 = "select username from all_personal_value where info_code='T100101' and T_value like '%" + SqlText(mould_name) + "%' and (username='" + value_tmp + "')";

            DbConn DbConn1 = new DbConn();
            DataSet ds1 = DbConn1.GetDataSet(StrSql1, "datatb");
            DataTable dt1 = ds1.Tables["datatb"];
            for (int i1 = 0; dt1 != null && i1 < dt1.Rows.Count; i1++)
            {
                // Wrapping the list in commas makes only whole names match. With ",ann,bob," and
                // bob opted out, the result is ",ann," and then "ann". If every name is removed,
                // the result is "".
                usernames_tmp = usernames_tmp.Replace("," + dt1.Rows[i1]["username"].ToString() + ",", ",");
            }
            if (usernames_tmp + "CS" != "CS" && Left(usernames_tmp, 1) == ",")
            {
                usernames_tmp = Right(usernames_tmp, usernames_tmp.Length - 1);
            }
            if (usernames_tmp + "CS" != "CS" && Right(usernames_tmp, 1) == ",")
            {
                usernames_tmp = Left(usernames_tmp, usernames_tmp.Length - 1);
            }
            return_value = usernames_tmp;
        }
        return return_value;
    }

    //获取当前公司邮件设别的域名
    void get_company_domain()
    {
        //初始化数据库对象
        DbConn DbConn = new DbConn();
        // Takes the first row of hm_domains. company_domain stays "" when the table is empty, and
        // it is used to build fallback addresses.
        string StrSql2 = "SELECT domainname FROM hm_domains";
        DataSet ds2 = DbConn.GetDataSet(StrSql2, "dt");
        DataTable dt2 = ds2.Tables["dt"];
        if (dt2 != null && dt2.Rows.Count > 0)
        {
            company_domain = dt2.Rows[0]["domainname"].ToString();
        }
    }

    #endregion

    //根据用户账号获取用户相关信息
    void get_user_info(string str1)
    {
        // Loads the sender's profile. If no row is found, every field keeps its empty default.
        string StrSql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + SqlText(str1) + "'";
        //初始化数据库对象
        DbConn DbConn = new DbConn();
        DataSet ds = DbConn.GetDataSet(StrSql, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_id = dt.Rows[0]["ID"].ToString();
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
            user_position_all_code = dt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = dt.Rows[0]["assist_position_all_code"].ToString();
            if (user_assist_position_all_code + "CS" == "CS")
            {
                // An empty assist position code is replaced by a fixed literal.
                user_assist_position_all_code = "jalnevik2015";
            }
            user_level = dt.Rows[0]["userlevel"].ToString();
        }
    }

    //分拆目标值和显示值和提醒邮箱地址
    private string GetSendName(string string_name, string number_type)
    {
        // Returns the first, second or third colon parts of each entry, each followed by a comma,
        // chosen by number_type "0", "1" or "2"; any other type returns "".
        string return_value = "";
        string[] sArray = string_name.Split(',');
        int li_strlength = sArray.Length;
        //分拆后进行处理
        string strlanguage = "";
        string string_value = "";
        string string_name_value = "";
        string string_target_value = "";
        for (var i = 0; i < li_strlength; i++)
        {
            strlanguage = sArray[i];
            // "a:Ann:ann,b:Bob" gives "a,b," for "0", "Ann,Bob," for "1" and "ann," for "2".
            // Entries with fewer parts add nothing to the later lists. Empty input gives "," for
            // "0" and "" for "1" or "2".
            string[] sArray_temp = strlanguage.Split(':');

            int li_strlength_temp = sArray_temp.Length;
            string user_target_value_tmp = "";
            string string_value_tmp = "";
            string strlanguage_tmp1 = "";

            for (var j = 0; j < li_strlength_temp; j++)
            {
                if (j == 0)
                {
                    string strlanguage_tmp = sArray_temp[j];
                    user_target_value_tmp = strlanguage_tmp + ",";
                    string_value = string_value + user_target_value_tmp;
                }
                if (j == 1)
                {
                    strlanguage_tmp1 = sArray_temp[j];
                    string_value_tmp = strlanguage_tmp1 + ",";
                    string_name_value = string_name_value + string_value_tmp;
                }
                if (j == 2)
                {
                    string strlanguage_tmp2 = sArray_temp[j];
                    user_target_value_tmp = strlanguage_tmp2 + ",";
                    string_target_value = string_target_value + user_target_value_tmp;
                }
            }
        }
        if (number_type + "CS" == "0CS")
        {
            return_value = string_value;
        }
        if (number_type + "CS" == "1CS")
        {
            return_value = string_name_value;
        }
        if (number_type + "CS" == "2CS")
        {
            return_value = string_target_value;
        }
        return return_value;
    }

    //SQL字符串转义
    private string SqlText(string value)
    {
        // Doubles single quotes so the value can sit inside a '…' SQL literal, e.g. O'Neil becomes
        // O''Neil. null becomes "".
        return (value ?? "").Replace("'", "''");
    }

    //js类似编程
    private string Left(string param, int length)
    {
        // An empty param returns "" whatever length is asked for, which keeps the Left(x, 1) tests
        // safe on empty strings. Otherwise Substring throws when length exceeds the string.
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    //js类似编程
    private string Right(string param, int length)
    {
        // Returns the last length characters, e.g. Right("ann,", 1) is ",". An empty param returns
        // "".
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
