/*
 * Handles an AJAX request that records one user's audit of a work liaison form and moves its
 * approval chain forward. Page_Load checks the login cookie and loads the auditor's profile into
 * page fields through get_user_info, and then get_notice_list does the work. If any audit row for
 * the form already disagrees, get_notice_list halts the form; otherwise it updates this auditor's
 * pending row, may insert a next layer of pending auditors and sets the form state. It also sends
 * email and queues WeChat pushes to recipients, after ClearAppUser removes users who opted out of
 * the module. get_notice_list reads request values and user info from shared page fields, so
 * get_user_info must run before it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;



using DbConnNameSpace;//引用命名空间,处理数据库连接类
using UserPopedomNameSpace;//引用命名空间,使用用户权限机制类
using PopedomSqlNamespace;//引用命名空间,取出权限转化后的结果
using Send_in_mailNamespace;//内部邮件发送类命名空间
using send_wx_sms_Namespace;//引用命名空间,发送微信提醒类
using UserEfficacyNameSpace;//引用命名空间,使用效能检查类
public partial class MIS_weixin_oa_work_liaison_audit_ajax : System.Web.UI.Page
{
    /// <summary>
    /// Form title taken from the request; Page_Load decodes it before it goes into mail subjects
    /// and bodies.
    /// </summary>
    protected string title = "";
    protected string page_sn = "";

    //** begin 页面验证参数 2011.07.19**
    protected string username = "";
    /// <summary>
    /// Page-validation fields that nothing in this class reads.
    /// </summary>
    protected string all_popedom = "";
    protected string time_stamp = "";
    protected string sender_name = "";
    //** end 页面验证参数 2011.07.19**

    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    /// <summary>
    /// The form key; get_notice_list uses it together with send_id or id to find audit rows.
    /// </summary>
    protected string work_liaison_id = "";
    /// <summary>
    /// Request "id"; only the first disagree check and its bulk update use it, in place of send_id.
    /// </summary>
    protected string id = "";
    protected string send_id = "";
    /// <summary>
    /// Decoded decision text; the literal 不同意 (disagree) selects the halting branches.
    /// </summary>
    protected string audit_result = "";
    protected string re_content = "";
    protected string sendername = "";
    /// <summary>
    /// Raw next-layer auditor list of comma-separated dept:name:username items; GetSendName splits
    /// it into the fields below.
    /// </summary>
    protected string sendto_audit = "";
    /// <summary>
    /// Set to 要 only when sendto_audit is non-empty; it then selects the branch that creates a next
    /// audit layer instead of notifying recipients directly.
    /// </summary>
    protected string auditornot = "";
    protected string sendto_audit_dept = "";
    protected string sendto_audit_name = "";
    protected string sendto_audit_username = "";
    /// <summary>
    /// Usernames of the next layer with a trailing comma, e.g. "zhang,li,"; the insert loop relies
    /// on that trailing comma.
    /// </summary>
    protected string sendto_audit_username_to_audit = "";
    protected string sendto_zs_username = "";
    protected string sendto_cs_username = "";
    /// <summary>
    /// Main plus copy recipients joined as sent; get_notice_list normalises the commas before
    /// splitting.
    /// </summary>
    protected string email_username = "";
    /// <summary>
    /// The user who sent the form; a disagree result notifies only this user.
    /// </summary>
    protected string recipientusername = "";

    /// <summary>
    /// Mail domain from the first hm_domains row; it builds username@domain when a staff row has no
    /// email.
    /// </summary>
    protected string company_domain = "";

    /// <summary>
    /// Holds the return value of the most recent Send_mail call; the JSON reply does not read it.
    /// </summary>
    protected int save_success;//发送成功与否的标志 0 代表发送失败 1代表发送成功

    //** begin 引用页面验证参数 2011.07.19**
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // Typed view of the request's profile object, cast on every access.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        protected new ASP.global_asax ApplicationInstance
        {
            get
            {
                // Typed view of the running application object, hiding the base member of the same
                // name.
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
    //** end 引用页面验证参数 2011.07.19**
    //================== start 页面初始载入==========================================

    protected void Page_Load(object sender, EventArgs e)
    {
        // 1 means the session passed validation; the check methods set it to 0 on failure.
        int vi = 1;

        // A non-empty app verify cookie routes the request to the app check; every other request
        // uses the WeChat check.
        if (Common.GetCookie("oabusyappverifycode") != "")
        {
            vi = checkXxtCookie();
        }
        else
        {
            vi = checkCookie(); //检查COOKIE是否失效
        }

        if (vi == 1)
        {

            title = Request["title"] ?? "";
            // Appending "CS" and comparing with "CS" is this file's test for a non-empty string; a
            // null value also counts as empty because null + "CS" equals "CS".
            if ((title + "CS") != "CS")
            {
                // The title arrives URL-encoded and may hold HTML entities, so it is URL-decoded
                // first and then HTML-decoded.
                title = System.Web.HttpUtility.HtmlDecode(System.Web.HttpUtility.UrlDecode(title));//标题
            }
            // Must run before get_notice_list, which writes user_name and user_dept into audit
            // rows and mail text.
            get_user_info(username);//取用户信息的函数

            get_notice_list();
        }
        else
        {
            // On failed validation the only output is the alert script written by the check
            // method.
            Response.End();
        }
    }

    private int checkXxtCookie()
    {
        // Returns 1 when AppXxt_GetUserEfficacy reports 0 and returns 0 for any other state.
        int vreturn = 1;

        UserEfficacy myUEfficacy = new UserEfficacy();
        int check_state = myUEfficacy.AppXxt_GetUserEfficacy();

        // username is read from the cookie even when the check fails, but Page_Load does not use
        // it in that case.
        username = Common.GetCookie("oabusyusername");
        if (check_state != 0)
        {
            vreturn = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
        }
        return vreturn;
    }

    private int checkCookie()
    {
        // Same contract as checkXxtCookie, but on failure the alert script also sends the browser
        // to the re-login page given by DDCommon.
        int vreturn = 1;
        //效能检查类
        UserEfficacy myUEfficacy = new UserEfficacy();
        int check_state = myUEfficacy.wx_GetUserEfficacy();//校验效能

        username = Common.GetCookie("oabusyusername");

        DDCommon myCommon = new DDCommon();
        string re_login_index = myCommon.getReLoginIndex();
        if (check_state != 0)
        {
            vreturn = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + re_login_index + "'</script>");
        }

        return vreturn;
    }

    //函数：处理工作联络单审核
    private void get_notice_list()
    {
        // Both keys pass through Common.FilterWord and then SqlEscape, which doubles quotes,
        // before they go into SQL.
        work_liaison_id = Common.FilterWord(Request["work_liaison_id"] ?? "");
        id = Common.FilterWord(Request["id"] ?? "");
        PopedomSql myp_sql = new PopedomSql();

        //返回去首先判断是不是所有底下具有工作联络单不同意的，有不同意就不能再审了
        UserPopedom myPopedom = new UserPopedom();

        // Finds any earlier disagree row for the form; this branch matches on id, whereas the rest
        // of the method keys on send_id.
        string strSql = "select id from work_liaison_audit where (send_id='" + SqlEscape(id) + "' or work_liaison_id='" + SqlEscape(work_liaison_id) + "') and audit_result='不同意'";

        DbConn myconn = new DbConn();

        DataSet myds = myconn.GetDataSet(strSql, "datatb");
        DataTable mydt = myds.Tables["datatb"];

        // One disagree row is enough to halt the form: it sets the form to 已中止 (halted), marks
        // every audit row for it 已审 (audited), replies and ends the response, so nothing below
        // runs.
        if (mydt != null && mydt.Rows.Count > 0)
        {
            myconn.ExecSQL("update work_liaison set state='已中止' where work_liaison_id='" + SqlEscape(work_liaison_id) + "';update work_liaison_audit set audit_state='已审' where send_id='" + SqlEscape(id) + "' or work_liaison_id='" + SqlEscape(work_liaison_id) + "';");

            String sretrun = "{save_success:\"1\"}";
            Response.Write("[" + sretrun + "]");
            Response.End();
        }
        else
        {

            send_id = Common.FilterWord(Request["send_id"] ?? "");
            // Free-text fields are URL-decoded and then HTML-decoded, the same as the title.
            audit_result = System.Web.HttpUtility.HtmlDecode(System.Web.HttpUtility.UrlDecode(Request["audit_result"] ?? ""));
            re_content = System.Web.HttpUtility.HtmlDecode(System.Web.HttpUtility.UrlDecode(Request["re_content"] ?? ""));
            sendername = Request["sendername"] ?? "";

            sendto_audit = System.Web.HttpUtility.HtmlDecode(System.Web.HttpUtility.UrlDecode(Request["sendto_audit"] ?? ""));
            if ((sendto_audit + "CS") != "CS")
            {
                auditornot = "要";
            }

            //生成第二层审批人
            if ((sendto_audit + "CS") != "CS" && (auditornot + "CS") == "要CS")
            {
                // Each call parses the same list. For "D1:Zhang:zhang,D2:Li:li", type 0 gives
                // "D1,D2,", type 1 gives "Zhang,Li," and type 2 gives "zhang,li,".
                sendto_audit_dept = GetSendName(sendto_audit, "0");
                sendto_audit_name = GetSendName(sendto_audit, "1");
                sendto_audit_username = "," + GetSendName(sendto_audit, "2");
                sendto_audit_username_to_audit = GetSendName(sendto_audit, "2");
            }

            sendto_zs_username = Request["sendto_zs_username"] ?? "";
            sendto_cs_username = Request["sendto_cs_username"] ?? "";

            // The two lists are joined without a separator, so the cleanup after this relies on
            // each list already ending in a comma.
            email_username = sendto_zs_username + sendto_cs_username;

            recipientusername = Request["recipientusername"] ?? "";

            strSql = "SELECT domainname FROM hm_domains";
            DataSet myd = myconn.GetDataSet(strSql, "datatb1");
            DataTable mydt1 = myd.Tables["datatb1"];

            if (mydt1 != null)
            {
                if (mydt1.Rows.Count > 0)
                {
                    // Only the first domain row is used; with no rows company_domain stays empty
                    // and fallback addresses end in "@".
                    company_domain = mydt1.Rows[0]["domainname"].ToString();
                }
            }

            // Direct notification runs only when no next layer is requested and some main or copy
            // recipients were given.
            if ((auditornot + "CS") != "要CS" && (email_username + "CS") != "CS")
            {
                // A disagree result that names the sender is handled in the audit_y branch
                // instead, where only the sender is told.
                if ((audit_result + "CS") != "不同意CS" || (recipientusername + "CS") == "CS")
                {
                    // Closes only this user's row that is still 待审 (pending) for the send; if no
                    // such row exists the update matches nothing.
                    strSql = "update work_liaison_audit set audit_name='" + SqlEscape(user_name) + "',audit_dept='" + SqlEscape(user_dept) + "',audit_state='已审',auditdate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',audit_opinion='" + SqlEscape(re_content) + "',audit_result='" + SqlEscape(audit_result) + "' where send_id='" + SqlEscape(send_id) + "' and auditor='" + SqlEscape(username) + "' and audit_state='待审'";
                    myconn.ExecSQL(strSql);

                    string sTo = "";
                    string sToName = "";

                    string strTo = "";

                    // Removes spaces and one level of doubled commas, then trims a single comma
                    // from each end, e.g. " a,,b," gives "a,b".
                    email_username = email_username.Replace(" ", "").Replace(",,", ",");

                    if (Right(email_username, 1) == ",")
                    {
                        email_username = Left(email_username, email_username.Length - 1);
                    }
                    if (Left(email_username, 1) == ",")
                    {
                        email_username = Right(email_username, email_username.Length - 1);
                    }

                    // Drops users who opted out of work_liaison mail; an empty result makes j
                    // zero, so no one is notified.
                    email_username = ClearAppUser(email_username, "work_liaison");

                    string[] arratTo = email_username.Split(',');

                    int i;

                    // Split on an empty string returns one empty element, so j is forced to 0 in
                    // that case.
                    int j = (email_username + "CS") != "CS" ? arratTo.Length : 0;

                    for (i = 0; i < j; i++)
                    {
                        // Prepending reverses the order: for "a,b" the result is "b@dom,a@dom,"
                        // when neither has a stored email.
                        sToName = arratTo[i] + "," + sToName;

                        strSql = "SELECT username, email FROM stafaddressinf WHERE (username = '" + SqlEscape(arratTo[i]) + "')";

                        myds = myconn.GetDataSet(strSql, "datatb2");
                        mydt = myds.Tables["datatb2"];

                        if (mydt != null)
                        {
                            if (mydt.Rows.Count > 0)
                            {
                                if ((mydt.Rows[0]["email"].ToString() + "CS") == "CS")
                                {
                                    // A blank email column, a missing staff row or a null table
                                    // all fall back to username@company_domain.
                                    sTo = arratTo[i] + "@" + company_domain + "," + sTo;
                                }
                                else
                                {
                                    sTo = mydt.Rows[0]["email"].ToString() + "," + sTo;
                                }
                            }
                            else
                            {
                                sTo = arratTo[i] + "@" + company_domain + "," + sTo;
                            }
                        }
                        else
                        {
                            sTo = arratTo[i] + "@" + company_domain + "," + sTo;
                        }
                    }

                    if ((sTo + "CS") != "CS")
                    {

                        strTo = sTo;

                        // Drops the trailing comma left by the prepend loop before the address
                        // list goes to Send_mail.
                        if (Right(strTo, 1) == ",")
                        {
                            strTo = Left(strTo, strTo.Length - 1);
                        }

                        if ((strTo + "CS") != "CS")
                        {
                            ClearAppUser(strTo, "work_liaison");
                        }

                        string strSubject = user_dept + "发送了新工作联络单“" + title + "”给您，请尽快查收！"; //邮箱主题
                        string strBody = "点晴MIS系统“" + System.Web.HttpUtility.HtmlEncode(user_dept) + "”于 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 发送了新的工作联络单给您，请点击查看并及时跟进：“<a href=\"/mis/work_liaison/work_liaison_feedback.asp?id=" + System.Web.HttpUtility.UrlEncode(send_id) + "&work_liaison_id=" + System.Web.HttpUtility.UrlEncode(work_liaison_id) + "\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + System.Web.HttpUtility.HtmlEncode(work_liaison_id) + "：" + System.Web.HttpUtility.HtmlEncode(title) + "</span></a>”。<br><br><P align=right>点晴MIS系统管理员<br>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><br><br><P align=center><font color=red><b>本邮件为点晴MIS系统自动生成，请勿回复！</b></font></P>";
                        Send_in_mail myp_mail = new Send_in_mail();
                        save_success = myp_mail.Send_mail(strTo, strSubject, strBody);

                        //微信提醒
                        send_wx_sms mywx_sms = new send_wx_sms();
                        // The push message carries the module prefix and subject joined by $@$,
                        // and it goes to the cleaned username list, not to the email addresses.
                        mywx_sms.saveToPushlist("work_liaison$@$" + strSubject, email_username);
                    }
                }
            }

            // The state update, next-layer creation and the JSON reply happen only when audit_y is
            // exactly "yes"; in any other case the response stays empty.
            if (Request["audit_y"] + "CS" == "yesCS")
            {
                // Form state to apply once no pending auditor remains; a disagree result that
                // names the sender switches it to halted.
                string strState = "已送达";
                if ((audit_result + "CS" == "不同意CS") && (recipientusername + "CS") != "CS")
                {
                    strState = "已中止";
                    string sTo = "";

                    string sToName = "";

                    string strTo = "";

                    sToName = recipientusername;

                    // Looks up the sender's email, with the same domain fallback used for the
                    // other recipients.
                    strSql = "SELECT username, email FROM stafaddressinf WHERE (username = '" + SqlEscape(recipientusername) + "')";
                    myds = myconn.GetDataSet(strSql, "datatb2");
                    mydt = myds.Tables["datatb2"];

                    if (mydt != null)
                    {
                        if (mydt.Rows.Count > 0)
                        {
                            if ((mydt.Rows[0]["email"].ToString() + "CS") == "CS")
                            {
                                sTo = recipientusername + "@" + company_domain;
                            }
                            else
                            {
                                sTo = mydt.Rows[0]["email"].ToString();
                            }
                        }
                        else
                        {
                            sTo = recipientusername + "@" + company_domain;
                        }
                    }
                    else
                    {
                        sTo = recipientusername + "@" + company_domain;
                    }

                    // Mail goes out only when an address exists and the sender has not opted out
                    // of work_liaison notices.
                    if ((sTo + "CS") != "CS" && (ClearAppUser(sToName, "work_liaison") + "CS") != "CS")
                    {

                        strTo = sTo;

                        if (Right(strTo, 1) == ",")
                        {
                            strTo = Left(strTo, strTo.Length - 1);
                        }

                        if ((strTo + "CS") != "CS")
                        {
                            ClearAppUser(strTo, "work_liaison");
                        }

                        // A rejection subject, so the sender learns the form failed approval.
                        string strSubject = "您发送的工作联络单“" + title + "”未通过审批，请尽快查阅详情！"; //邮箱主题
                        string strBody = "点晴MIS系统“" + System.Web.HttpUtility.HtmlEncode(user_dept + user_name) + "”于 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 驳回了您发送的工作联络单：" + System.Web.HttpUtility.HtmlEncode(title) + "，请点击查看并及时跟进：“<a href=\"/mis/work_liaison/work_liaison_feedback.asp?id=" + System.Web.HttpUtility.UrlEncode(send_id) + "&work_liaison_id=" + System.Web.HttpUtility.UrlEncode(work_liaison_id) + "\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + System.Web.HttpUtility.HtmlEncode(work_liaison_id) + "：" + System.Web.HttpUtility.HtmlEncode(title) + "</span></a>”。<br><br><P align=right>点晴MIS系统管理员<br>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><br><br><P align=center><font color=red><b>本邮件为点晴MIS系统自动生成，请勿回复！</b></font></P>";
                        Send_in_mail myp_mail = new Send_in_mail();
                        save_success = myp_mail.Send_mail(strTo, strSubject, strBody);

                        //微信提醒
                        send_wx_sms mywx_sms = new send_wx_sms();
                        mywx_sms.saveToPushlist("work_liaison$@$" + strSubject, sToName);
                    }
                }

                // Same as the earlier update but also keyed on work_liaison_id; if the earlier
                // update already closed the row, this one changes nothing.
                strSql = "update work_liaison_audit set audit_name='" + SqlEscape(user_name) + "',audit_dept='" + SqlEscape(user_dept) + "',audit_state='已审',auditdate='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',audit_opinion='" + SqlEscape(re_content) + "',audit_result='" + SqlEscape(audit_result) + "' where send_id='" + SqlEscape(send_id) + "' and work_liaison_id='" + SqlEscape(work_liaison_id) + "' and auditor='" + SqlEscape(username) + "' and audit_state='待审'";
                myconn.ExecSQL(strSql);

                //生成第二层审批人
                if ((sendto_audit + "CS") != "CS" && (auditornot + "CS") == "要CS")
                {
                    string[] arrat_audit_username = new string[5000];
                    // Split replaces the preallocated array, so the 5000 size has no effect.
                    arrat_audit_username = sendto_audit_username_to_audit.Split(',');

                    string[] arrat_audit_username_name = new string[5000];
                    arrat_audit_username_name = sendto_audit_name.Split(',');

                    int m;

                    int n = arrat_audit_username.Length;

                    // Stops at n - 1 because the list ends in a comma: "zhang,li," splits into 3
                    // elements, so m takes the values 0 and 1 and the trailing empty element is
                    // skipped. Names are matched by index, so both lists must list their entries
                    // in the same order.
                    for (m = 0; m < (n - 1); m++)
                    {
                        // Each next-layer auditor gets a pending row before the opt-out check, so
                        // users who opted out still receive the audit task, just no notice.
                        strSql = "insert into work_liaison_audit(send_id,work_liaison_id,audit_state,auditor,audit_name) values('" + SqlEscape(send_id) + "','" + SqlEscape(work_liaison_id) + "','待审','" + SqlEscape(arrat_audit_username[m]) + "','" + SqlEscape(arrat_audit_username_name[m]) + "')";
                        myconn.ExecSQL(strSql);

                        string sTo = "";
                        string sToName = "";
                        sToName = arrat_audit_username[m];

                        string strTo = "";

                        //查询接受者Email的地址
                        strSql = "SELECT username, email FROM stafaddressinf WHERE (username = '" + SqlEscape(arrat_audit_username[m]) + "')";
                        myds = myconn.GetDataSet(strSql, "datatb2");
                        mydt = myds.Tables["datatb2"];

                        if (mydt != null)
                        {
                            if (mydt.Rows.Count > 0)
                            {
                                if ((mydt.Rows[0]["email"].ToString() + "CS") == "CS")
                                {
                                    sTo = arrat_audit_username[m] + "@" + company_domain + "," + sTo;
                                }
                                else
                                {
                                    sTo = mydt.Rows[0]["email"].ToString() + "," + sTo;
                                }
                            }
                            else
                            {
                                sTo = arrat_audit_username[m] + "@" + company_domain + "," + sTo;
                            }
                        }
                        else
                        {
                            sTo = arrat_audit_username[m] + "@" + company_domain + "," + sTo;
                        }

                        strTo = sTo;

                        if (Right(strTo, 1) == ",")
                        {
                            strTo = Left(strTo, strTo.Length - 1);
                        }

                        // ClearAppUser returns an empty string when this single user opted out, so
                        // the loop skips to the next auditor without sending anything.
                        if ((ClearAppUser(sToName, "work_liaison") + "CS") == "CS")
                        {
                            continue;
                        }

                        // Next-layer notices link to the audit page rather than the feedback page.
                        string strSubject = "您有新工作联络单:“" + title + "”，请审核！"; //邮箱主题
                        string strBody = "点晴MIS系统“" + System.Web.HttpUtility.HtmlEncode(user_dept) + "”于 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " 发送了新的工作联络单，请点击查看并及时审核：“<a href=\"/mis/work_liaison/work_liaison_detail_audit.asp?id=" + System.Web.HttpUtility.UrlEncode(send_id) + "&work_liaison_id=" + System.Web.HttpUtility.UrlEncode(work_liaison_id) + "\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + System.Web.HttpUtility.HtmlEncode(work_liaison_id) + "：" + System.Web.HttpUtility.HtmlEncode(title) + "</span></a>”。<br><br><P align=right>点晴MIS系统管理员<br>" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><br><br><P align=center><font color=red><b>本邮件为点晴MIS系统自动生成，请勿回复！</b></font></P>";
                        Send_in_mail myp_mail = new Send_in_mail();
                        save_success = myp_mail.Send_mail(strTo, strSubject, strBody);

                        //微信提醒
                        send_wx_sms mywx_sms = new send_wx_sms();
                        mywx_sms.saveToPushlist("work_liaison$@$" + strSubject, sToName);
                    }
                }

                //返回去首先判断是不是所有底下具有工作联络单不同意的，有不同意就不能再审了
                if (audit_result + "CS" == "不同意CS")
                {
                    // Any disagree halts the whole form at once, without waiting for other pending
                    // auditors.
                    strSql = "update work_liaison set state='已中止' where id='" + SqlEscape(send_id) + "'";
                    myconn.ExecSQL(strSql);

                }
                else
                {
                    // The form moves to strState only when no 待审 row is left for this send, which
                    // includes rows just inserted for a next layer.
                    strSql = "select auditor from work_liaison_audit where send_id='" + SqlEscape(send_id) + "' and work_liaison_id='" + SqlEscape(work_liaison_id) + "' and audit_state='待审'";

                    myds = myconn.GetDataSet(strSql, "datatb2");
                    mydt = myds.Tables["datatb2"];

                    if (mydt == null || mydt.Rows.Count <= 0)
                    {
                        string strsql = "update work_liaison set state='" + strState + "' where id='" + SqlEscape(send_id) + "'";
                        myconn.ExecSQL(strsql);
                    }
                }
                // The reply always reports success and does not reflect save_success.
                Response.Write("[{save_success:\"1\"}]");
            }
        }
    }

    //函数：从接收方中剔除设置了该模块的用户
    private string ClearAppUser(string usernames_value, string mould_name)
    {
        // Returns an empty string when either argument is empty.
        string strreturn = "";

        if ((usernames_value + "CS") != "CS" && (mould_name + "CS") != "CS")
        {
            // Wrapping the list in commas lets every name, the first and last included, be matched
            // as ",name,".
            string strUserNames = "," + usernames_value + ",";
            // Turns "a,b" into a OR chain: username='a' or username='b'.
            string strWhereUser = SqlEscape(usernames_value).Replace(",", "' or username='");
            // Selects listed users whose T100101 personal setting contains the module name as a
            // substring.
            string strSql = "select username from all_personal_value where info_code='T100101' and T_value like '%" + SqlEscape(mould_name) + "%' and (username='" + strWhereUser + "')";
            DbConn myConn = new DbConn();
            DataSet myDs = myConn.GetDataSet(strSql, "datatb");
            DataTable myDt = myDs.Tables["datatb"];
            if (myDt != null)
            {
                foreach (DataRow myDr in myDt.Rows)
                {
                    // Removes each opted-out user, e.g. ",a,b,c," with b opted out becomes ",a,c,"
                    // and then "a,c" after both ends are trimmed.
                    strUserNames = strUserNames.Replace("," + myDr["username"].ToString() + ",", ",");
                }
            }

            if ((strUserNames + "CS") != "CS")
            {
                if (Left(strUserNames, 1) == ",")
                {
                    strUserNames = Right(strUserNames, strUserNames.Length - 1);
                }

            }

            if ((strUserNames + "CS") != "CS")
            {
                if (Right(strUserNames, 1) == ",")
                {
                    strUserNames = Left(strUserNames, strUserNames.Length - 1);
                }

            }

            strreturn = strUserNames;

        }


        return strreturn;
    }

    //函数：取发送的部门,人员名称
    private string GetSendName(string string_name, string number_type)
    {
        // Each comma item is split on colons: part 0 is added to the department list, part 1 to
        // the name list and part 2 to the username list, each followed by a comma.
        string strreturn = "";
        string t = string_name;
        string[] arrat_t = t.Split(',');

        int int_arrat_t = arrat_t.Length;
        string str = "";
        string str6 = "";
        string sc = "";
        string sname = "";
        for (int t2 = 0; t2 < int_arrat_t; t2++)
        {
            str = arrat_t[t2];
            string[] arrat_t3 = str.Split(':');
            int int_arrat_t3 = arrat_t3.Length;
            string s6 = "";
            string c = "";
            string n = "";

            // Items with fewer than three parts add to fewer lists, so the three lists can fall
            // out of step.
            for (int k = 0; k < int_arrat_t3; k++)
            {
                if (k == 0)
                {
                    string dept = arrat_t3[k];
                    s6 = dept + ",";
                    str6 = str6 + s6;
                }
                if (k == 1)
                {
                    string yhm = arrat_t3[k];
                    n = yhm + ",";
                    sname = sname + n;
                }
                if (k == 2)
                {
                    string s = arrat_t3[k];
                    c = s + ",";
                    sc = sc + c;
                }
            }
        }

        // Any number_type other than "0", "1" or "2" returns an empty string.
        if (number_type + "CS" == "0CS")
        {
            strreturn = str6;
        }

        if (number_type + "CS" == "1CS")
        {
            strreturn = sname;
        }

        if (number_type + "CS" == "2CS")
        {
            strreturn = sc;
        }

        return strreturn;
    }


    //函数：取登陆人信息
    private void get_user_info(string str1)
    {
        // Loads the auditor's profile by username; with no matching row every user field keeps its
        // empty default.
        string strSql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + SqlEscape(str1) + "'";
        DbConn myconn = new DbConn();

        DataSet myds = myconn.GetDataSet(strSql, "menuTable");
        DataTable mydt = myds.Tables["menuTable"];
        if (mydt != null)
        {
            if (mydt.Rows.Count > 0)
            {
                user_id = mydt.Rows[0]["ID"].ToString();
                user_name = mydt.Rows[0]["name"].ToString();
                user_dept = mydt.Rows[0]["userdept"].ToString();
                user_position_all_code = mydt.Rows[0]["position_all_code"].ToString();
                user_assist_position_all_code = mydt.Rows[0]["assist_position_all_code"].ToString();
                if ((user_assist_position_all_code + "CS") == "CS")
                {
                    // An empty assist position code is replaced by a fixed literal so that the
                    // field is never empty.
                    user_assist_position_all_code = "jalnevik2015";
                }
                user_level = mydt.Rows[0]["userlevel"].ToString();
            }
        }
    }

    //转义SQL字符串中的单引号
    private string SqlEscape(string value)
    {
        // Doubles single quotes so the value stays inside a quoted SQL literal; null becomes an
        // empty string.
        return value == null ? "" : value.Replace("'", "''");
    }

    //截取字符串左边的字串
    private string Left(string param, int length)
    {
        // An empty param returns an empty string whatever length is; otherwise length must not
        // exceed param.Length, or Substring throws.
        string result = ""; //最终截取的结果
        //当输入的字符串长度大于0时
        if (param.Length > 0)
        {
            //截取结果为输入的字符串由索引0开始到（参数长度）结束的字符串
            result = param.Substring(0, length);
        }
        return result; //返回结果
    }

    //截取字符串右边的字串
    private string Right(string param, int length)
    {
        // Returns the last length characters; length must be between 0 and param.Length when param
        // is non-empty.
        string result = ""; //最終截取的結果
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
    //============== end====================================

}
