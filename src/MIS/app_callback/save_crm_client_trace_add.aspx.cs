/*
 * Receives a visit record posted by the mobile app, checks and decodes each form field, verifies
 * the request through CheckAppPagesn, and then writes the record to the CRM tables. Page_Load runs
 * all field checks and the request check. It then calls get_user_info to fill the poster's name,
 * department and position fields, and only after that calls save_content, which depends on those
 * fields. save_content builds one CRM_client update plus one CRM_records update or insert per
 * comma-separated visit purpose, sends mail, push and desktop notices to the users found by
 * get_check_username, and runs the batched SQL in one call. The response is a bracketed JSON-like
 * string or a plain error word.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// The page fields are shared state between Page_Load, save_content and get_position_username, so
/// get_user_info must fill them before the other two read them.
/// </summary>
public class MIS_app_callback_save_crm_client_trace_add : System.Web.UI.Page
{
    // 授权用户
    protected string username = "";
    /// <summary>
    /// Filled from userinf_view by get_user_info; it stays empty when the username has no row, and
    /// then records and mails carry an empty poster name.
    /// </summary>
    protected string user_name = "";
    protected string user_dept = "";
    /// <summary>
    /// Starts as a fixed literal, and get_user_info resets it to the same literal when the
    /// looked-up value is empty, so it is not left empty after a lookup that finds a row.
    /// </summary>
    protected string user_assist_position_all_code = "jalnevik2015";
    /// <summary>
    /// The poster's full position code; get_position_username only uses it when it is longer than 9
    /// characters.
    /// </summary>
    protected string user_position_all_code = "";

    /// <summary>
    /// Id of an existing CRM_records row to overwrite; when empty, every purpose is inserted as a
    /// new row.
    /// </summary>
    protected string record_id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        username =  Request["username"];
        record_id = Request["record_id"] ?? "";
        // Normalised by Common.getCheckValue with the "int" rule and the arguments 10 and 0;
        // save_content treats an empty result as meaning there is no existing record.
        record_id = Common.getCheckValue("record_id", record_id, "int", 10, 0);
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];

        string cid = Request["cid"];
        string rId = Request["rId"];
        string together_name = Request["together_name"] ?? "";
        string c_flow_id = Request["c_flow_id"];
        // This is the null-or-empty test used throughout: null plus "CS" is "CS", so the body runs
        // only for a non-empty value. Decoding has three steps: "_||_" becomes "%" so the app can
        // send percent escapes, UrlDecode turns them into text (for example "a_||_20b" becomes
        // "a%20b", then "a b"), and dzFilterWord swaps the listed punctuation for full-width
        // forms.
        if ((c_flow_id + "CS") != "CS")
        {
           c_flow_id = c_flow_id.Replace("_||_", "%");
           c_flow_id = System.Web.HttpUtility.UrlDecode(c_flow_id, System.Text.Encoding.UTF8);
           c_flow_id = dzFilterWord(c_flow_id);
           // The two added marker characters make the real limit 50: a 51-character value gives
           // 53, which is over 52, and is rejected. The check runs on the filtered text, so
           // removed "../" sequences do not count. Each failed check writes a message and stops
           // the request before anything is saved.
           if ((c_flow_id + "CS").Length > 52)
           {
               Response.Write("c_flow_id超长");
               return;
           }
        }

        string client_name = Request["client_name"];
        if ((client_name + "CS") != "CS")
        {
            client_name = client_name.Replace("_||_", "%");
            client_name = System.Web.HttpUtility.UrlDecode(client_name, System.Text.Encoding.UTF8);
            client_name = dzFilterWord(client_name);
            if ((client_name + "CS").Length > 52)
            {
                Response.Write("客户名称字数超长");
                return;
            }
        }

        if ((together_name + "CS") != "CS")
        {
            together_name = together_name.Replace("_||_", "%");
            together_name = System.Web.HttpUtility.UrlDecode(together_name, System.Text.Encoding.UTF8);
            together_name = dzFilterWord(together_name);
            // Companions may have up to 255 characters, which is 257 minus the two marker
            // characters.
            if ((together_name + "CS").Length > 257)
            {
                Response.Write("同行人员字数超长");
                return;
            }
        }
        string rdate = Request["rdate"];
        if ((rdate + "CS") != "CS")
        {
            // The date is filtered but not URL-decoded. The 21 limit allows 19 characters, the
            // length of yyyy-MM-dd HH:mm:ss, and Common.IsDate must also accept the value. If no
            // date is sent, save_content fills in the current time.
            rdate = dzFilterWord(rdate);
            if ((rdate + "CS").Length > 21)
            {
                Response.Write("拜访日期字数超长");
                return;
            }
            if (!Common.IsDate(rdate))
            {
                Response.Write("拜访日期格式不正确");
                return;
            }
        }

        string contact_name_list = Request["contact_name_list"];
        if ((contact_name_list + "CS") != "CS")
        {
            contact_name_list = contact_name_list.Replace("_||_", "%");
            contact_name_list = System.Web.HttpUtility.UrlDecode(contact_name_list, System.Text.Encoding.UTF8);
            contact_name_list = dzFilterWord(contact_name_list);
            if ((contact_name_list + "CS").Length > 52)
            {
                Response.Write("拜访对象过多");
                return;
            }
        }
        string contact_flow_id_list = Request["contact_flow_id_list"];
        if ((contact_flow_id_list + "CS") != "CS")
        {
            contact_flow_id_list = contact_flow_id_list.Replace("_||_", "%");
            contact_flow_id_list = System.Web.HttpUtility.UrlDecode(contact_flow_id_list, System.Text.Encoding.UTF8);
            contact_flow_id_list = dzFilterWord(contact_flow_id_list);
            if ((contact_flow_id_list + "CS").Length > 257)
            {
                Response.Write("拜访对象过多");
                return;
            }
        }
        // The stored contact names are rebuilt from contact_flow_id_list, so the names always come
        // from the ids; an empty id list gives an empty name list.
        contact_name_list = get_contact_name_list(contact_flow_id_list);


        string rkind = Request["rkind"];
        if ((rkind + "CS") != "CS")
        {
            rkind = rkind.Replace("_||_", "%");
            rkind = System.Web.HttpUtility.UrlDecode(rkind, System.Text.Encoding.UTF8);
            rkind = dzFilterWord(rkind);
            // rkind allows up to 55 characters after filtering.
            if ((rkind + "CS").Length > 57)
            {
                Response.Write("rkind超长");
                return;
            }
        }
        string rtype = Request["rtype"];
        if ((rtype + "CS") != "CS")
        {
            rtype = rtype.Replace("_||_", "%");
            rtype = System.Web.HttpUtility.UrlDecode(rtype, System.Text.Encoding.UTF8);
            rtype = dzFilterWord(rtype);
            // rtype allows up to 16 characters. save_content later splits it on commas into one
            // record per purpose, so this limit also bounds how many purposes one request can
            // carry.
            if ((rtype + "CS").Length > 18)
            {
                Response.Write("rtype超长");
                return;
            }
        }

        string rresult = Request["rresult"];
        if ((rresult + "CS") != "CS")
        {
            rresult = rresult.Replace("_||_", "%");
            rresult = System.Web.HttpUtility.UrlDecode(rresult, System.Text.Encoding.UTF8);
            rresult = dzFilterWord(rresult);
            if ((rresult + "CS").Length > 52)
            {
                Response.Write("rresult超长");
                return;
            }
        }

        // Content has no length check. It is later split on commas in step with rtype, so each
        // purpose's text is the item at the same comma position.
        string rcontent = Request["rcontent"];
        if ((rcontent + "CS") != "CS")
        {
            rcontent = rcontent.Replace("_||_", "%");
            rcontent = System.Web.HttpUtility.UrlDecode(rcontent, System.Text.Encoding.UTF8);
            rcontent = dzFilterWord(rcontent);
        }

        string pic_name = Request["pic_name"];
        if ((pic_name + "CS") != "CS")
        {
            pic_name = pic_name.Replace("_||_", "%");
            pic_name = System.Web.HttpUtility.UrlDecode(pic_name, System.Text.Encoding.UTF8);
            pic_name = dzFilterWord(pic_name);
            // Picture names may total 4000 characters, and save_content splits them on commas in
            // step with rtype.
            if ((pic_name + "CS").Length > 4002)
            {
                Response.Write("图片过多");
                return;
            }
        }

        string delimg = Request["delimg"];
        // delimg is decoded but not filtered, and it is only compared with "yes" later.
        if ((delimg + "CS") != "CS")
        {
            delimg = delimg.Replace("_||_", "%");
            delimg = System.Web.HttpUtility.UrlDecode(delimg, System.Text.Encoding.UTF8);
        }

        //发送人的用户名
        string cUsername = Request["cUsername"];
        if ((cUsername + "CS") != "CS")
        {
            cUsername = cUsername.Replace("_||_", "%");
            cUsername = System.Web.HttpUtility.UrlDecode(cUsername, System.Text.Encoding.UTF8);
            cUsername = dzFilterWord(cUsername);
        }
        //发送人的姓名
        string cUser = Request["cUser"];
        if ((cUser + "CS") != "CS")
        {
            cUser = cUser.Replace("_||_", "%");
            cUser = System.Web.HttpUtility.UrlDecode(cUser, System.Text.Encoding.UTF8);
            cUser = dzFilterWord(cUser);
        }

        // All three of username, phone_sn and page_sn must be present; otherwise only "info_error"
        // is written.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
        }
        else
        {
            // 检查请求的合法性
            CheckAppPagesnNamespace.CheckAppPagesn CheckPagesn = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return value of 1 from check_pagesn lets the request through; any other value
            // writes "check_error" and saves nothing.
            int ret = CheckPagesn.check_pagesn(username, phone_sn, page_sn);
            if (ret == 1)
            {
                // Must run before save_content, which writes user_name and user_dept into records
                // and logs, and whose recipient lookup reads user_position_all_code.
                get_user_info(username);
                // A delete-image request answers with a fixed delinfo object and does no database
                // work.
                if (delimg == "yes")
                {
                    Response.Write("[{delinfo:\"1\"}]");
                }
                else
                {
                    string receive = save_content(cid, c_flow_id, client_name, together_name, rdate, contact_name_list, contact_flow_id_list, rkind, rtype, rresult, rcontent, username, pic_name, rId, cUsername, cUser);
                    // save_content returns either one exe_result object or an empty string, so the
                    // client gets "[{...}]" or "[]".
                    Response.Write("[" + receive + "]");
                }
            }
            else
            {
                Response.Write("check_error");
            }
        }
    }

    /// <summary>
    /// Returns the exe_result text when the batched SQL returned 0, and an empty string otherwise.
    /// rresult, rcontent and pic_name must split on commas into at least as many items as rtype,
    /// because all of them are read at the same index j.
    /// </summary>
    private string save_content(string cid, string c_flow_id, string client_name, string together_name, string rdate, string contact_name_list, string contact_flow_id_list, string rkind, string rtype, string rresult, string rcontent, string username, string pic_name, string rId, string cUsername, string cUser)
    {
        if ((rdate + "CS") == "CS")
        {
            rdate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        string ret = "";
        string EXESQLstr = "";
        DbConnNameSpace.DbConn DBCONN = new DbConnNameSpace.DbConn();
        OrderFlowIdNameSpace.OrderFlowId MyorderFlowId = new OrderFlowIdNameSpace.OrderFlowId();
        HtmlToNtextNameSpace.HtmlToNtext MHtml = new HtmlToNtextNameSpace.HtmlToNtext();
        //邮箱
        Send_in_mailNamespace.Send_in_mail SendMail = new Send_in_mailNamespace.Send_in_mail();
        //桌面弹出信息
        Send_getuiNamespace.Send_getui SendGetui = new Send_getuiNamespace.Send_getui();
        Save_app_messageNamespace.Save_app_message MSaveMsg = new Save_app_messageNamespace.Save_app_message();
        AllAroundinfoNameSpace.AllAroundinfo All = new AllAroundinfoNameSpace.AllAroundinfo();
        // Configuration value read through AllAroundinfo; it is appended after "@" to each
        // recipient username to form the mail addresses.
        string cuttingSign = All.Get_allaroundinfo(100022, 0);

        // Only one leading comma and one trailing comma are removed, so ",a,b," becomes "a,b".
        if ((rtype + "CS") != "CS" && (Left(rtype, 1) == ","))
        {
            rtype = Right(rtype, (rtype.Length - 1));
        }
        if ((rtype + "CS") != "CS" && (Right(rtype, 1) == ","))
        {
            rtype = Left(rtype, (rtype.Length - 1));
        }

        //拜访目的中的分隔符替换为逗号
        string rTypeReplace = "";
        if ((rtype + "CS") != "CS")
        {
            // The "|CS|" separators in the purpose text become commas in the client's last
            // follow-up summary.
            rTypeReplace = rtype.Replace("|CS|", ",");
        }


        //更新客户表
        string updateClientSql = "update CRM_client set history_time='" + rdate + "'";
        updateClientSql = updateClientSql + ",client_last_follow_up_time='" + rdate + "'";
        updateClientSql = updateClientSql + ",client_last_follow_up_record='" + rTypeReplace + "'";
        updateClientSql = updateClientSql + ",client_last_follow_up_user='" + cUsername + "'";
        updateClientSql = updateClientSql + ",client_last_follow_up_user_name='" + cUser + "'";
        updateClientSql = updateClientSql + " where c_flow_id='" + c_flow_id + "';";

        string insertRecordSql = "";
        // All record, mail, push and log work happens only when there is at least one visit
        // purpose, and the client update also runs only inside this branch.
        if (rtype != "")
        {
            string rType_p = "";
            //检查rType和检查人信息
            if (record_id != "")
            {
                // Reads the purpose of the existing record, so only the matching purpose
                // overwrites it and the others are inserted as new rows.
                DataTable rTypeDT = DBCONN.GetDataSet("select rType from CRM_records where rId=" + record_id, "dt").Tables["dt"];
                if (rTypeDT != null && rTypeDT.Rows.Count > 0)
                {
                    rType_p = rTypeDT.Rows[0]["rType"].ToString();
                }

            }
           
            // These are parallel lists: item j of each list belongs to purpose j. For example,
            // rtype "A,B", rresult "ok,no" and pic_name "p1*,p2" give two records, and the first
            // one gets picture "p1".
            string[] rType = rtype.Split(',');
            string[] rResult = rresult.Split(',');
            string[] rContent = rcontent.Split(',');
            string[] rPic = pic_name.Split(',');

            string check_username = "";
            // Each purpose gets its own flow id from Get_flow_id, which is used as record_innerid,
            // as the id in the mail link, in the desktop notice log and in the action log.
            for (int j = 0; j < rType.Length; j++)
            {
                //检查检查流水号
                string maxFlowId = MyorderFlowId.Get_flow_id(username, "CRM_records");
                //检查rType内容
                string rType_s = rType[j].ToString();
                //检查rResult内容
                string rResult_s = rResult[j].ToString();
                //检查rContent内容
                string rContent_s = MHtml.GetNtext(rContent[j].ToString());
                //检查检查图片
                string rPic_s = rPic[j].ToString();
                // A trailing "*" on a picture item is dropped; only pic_src1 gets a value, while
                // pic_src2 and pic_src3 stay empty.
                if (Right(rPic_s, 1) == "*")
                {
                    rPic_s = Left(rPic_s, (rPic_s.Length - 1));
                }

                //针对图片的分割进行修改
                string pic_name1 = "";
                string pic_name2 = "";
                string pic_name3 = "";
                pic_name1 = rPic_s;
                if ((pic_name1 + "CS") != "CS" && (Right(pic_name1, 1) == ","))
                {
                    pic_name1 = Left(pic_name1, (pic_name1.Length - 1));
                }
                // Recipients are configured per purpose, so each purpose can notify a different
                // set of users; the comma-trimmed list is stored as popedom_username on a new
                // record.
                check_username = get_check_username(rType_s);
                //去掉提醒人员首尾的逗号
                string tixingrenCancel = check_username;
                tixingrenCancel = tixingrenCancel.Trim(',');

                //如果已经回访的记录在存在，就替换掉
                if (record_id != "" && rType_s == rType_p)
                {
                    // Overwrites only the result, content, kind, companions, picture and date, and
                    // stamps input_time with the database time; client, contacts and author stay
                    // as they were.
                    insertRecordSql = insertRecordSql + "update CRM_records set rKind='" + rkind + "',together_name='" + together_name + "',rResult='" + rResult_s + "',rContent='" + rContent_s + "',pic_src1='" + pic_name1 + "',rDate='" + rdate + "',input_time=getdate() where rId=" + record_id + ";";
                }
                else
                {
                    // New rows use the application server time for input_time and the poster's own
                    // username for both rusername and inputor.
                    insertRecordSql = insertRecordSql + "insert into CRM_records (client_flow_id,client_name,contact_flow_id_list,contact_name_list,together_name,rusername,ruser,rDate,rKind,rType,rResult,rContent,input_time,inputor,inputor_name,record_innerid,popedom_username,pic_src1,pic_src2,pic_src3) values ('" + c_flow_id + "','" + client_name + "','" + contact_flow_id_list + "','" + contact_name_list + "','" + together_name + "','" + SqlQuote(username) + "','" + user_name + "','" + rdate + "','" + rkind + "','" + rType_s + "','" + rResult_s + "','" + rContent_s + "','" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlQuote(username) + "','" + user_name + "','" + maxFlowId + "','" + tixingrenCancel + "','" + pic_name1 + "','" + pic_name2 + "','" + pic_name3 + "');";
                }

                //发送邮箱信息
                string MailContent = client_name + "的拜访记录请尽快回复！";
                // The mail links to the feedback page by the new flow id and shows the raw purpose
                // and content items, not the HTML-to-text version stored in the record.
                string ReturnInfo = user_name + "于 " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " 用APP发布了新的客户跟进记录，需要您对其作出回复确认，请点击拜访目的查看并进行回复！<br><br>客户名称：" + client_name + "，拜访目的：<a href=\"/mis/crm/client_trace_follow_up_feedback.aspx?record_innerid=" + maxFlowId + "\" target=\"_blank\"><span style='color:red;font-size:12pt;font-weight:bold;'>" + rType[j].ToString() + "</span></a><br>拜访内容：<br>" + rContent[j].ToString() + "<br><br><P align=right>点晴MIS系统管理员<br>" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "</P><br><br><br><P align=center><font color=red><b>本信息为点晴MIS系统自动生成，请勿回复！</b></font></P>";

                if ((check_username + "CS") != "CS")
                {
                    if ((check_username + "CS") != "CS" && (Left(check_username, 1) == ","))
                    {
                        check_username = Right(check_username, (check_username.Length - 1));
                    }
                    if ((check_username + "CS") != "CS" && (Right(check_username, 1) == ","))
                    {
                        check_username = Left(check_username, (check_username.Length - 1));
                    }
                    string re_check_username = check_username + ",";
                    // For example, check_username "a,b" becomes "a,b," and then "a@X,b@X,", where
                    // X is cuttingSign. The same user list also goes to the push list, with the
                    // "client_mgn$@$" prefix on the message.
                    string re_check_username1 = re_check_username.Replace(",", "@" + cuttingSign + ",");
                    SendMail.Send_mail(re_check_username1, MailContent, ReturnInfo);
                    //创建微信发送表
                    new send_wx_sms_Namespace.send_wx_sms().saveToPushlist("client_mgn$@$" + MailContent, check_username);

                }

                //发送桌面弹出信息
                if ((check_username + "CS") != "CS")
                {
                    if ((check_username + "CS") != "CS" && (Left(check_username, 1) == ","))
                    {
                        check_username = Right(check_username, (check_username.Length - 1));
                    }
                    if ((check_username + "CS") != "CS" && (Right(check_username, 1) == ","))
                    {
                        check_username = Left(check_username, (check_username.Length - 1));
                    }
                    string MailContent1 = client_name + "有新的拜访记录请尽快回复！";
                    // Sends a desktop notice and logs a follow_up_feedback entry against the flow
                    // id for the same recipients; when no recipients are configured, nothing is
                    // sent.
                    SendGetui.send_notice(check_username, MailContent1);
                    MSaveMsg.Insert_crm_file_brower_log("follow_up_feedback", maxFlowId, check_username);
                }


                //保存MIS操作日志
                //获取APP端ip
                string User_ip = (Request.ServerVariables["HTTP_VIA"] != null && Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null) ? Common.GetIP() : Request.ServerVariables["REMOTE_ADDR"].ToString();
                // The client IP comes from Common.GetIP only when both HTTP_VIA and
                // HTTP_X_FORWARDED_FOR are present, and from REMOTE_ADDR otherwise. This log row
                // is executed at once for each purpose, before the batched record SQL runs.
                string MIS_Log_Sql = "insert mis_action_log (source_sort,source_id,inputor,user_dept,input_time,user_IP,description) Values('CRM操作','" + maxFlowId + "','" + SqlQuote(username) + "','" + user_dept + "','" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + SqlQuote(User_ip) + "','" + user_name + "APP添加" + cUser + "的拜访记录：" + maxFlowId + "')";
                DBCONN.ExecSQL(MIS_Log_Sql);

            }

            //执行sql语句
            int ret_H = DBCONN.ExecSQL(updateClientSql + insertRecordSql);
            // The client update and all record statements run in one ExecSQL call after the loop,
            // so notifications and action logs go out before the records are saved. Only a return
            // value of 0 produces the exe_result text; any other value stores the whole batch
            // under info_code APP_error for the poster.
            if (ret_H == 0)
            {
                ret = ret + "{\"exe_result\":\"" + ret_H + "\"}";
            }
            else
            {
                //记录执行失败的语句
                string getEtihInfo = "insert all_personal_value (info_code,username,M_value) Values ('APP_error','" + SqlQuote(username) + "','" + SqlQuote(updateClientSql + insertRecordSql) + "')";
                DBCONN.ExecSQL(getEtihInfo);
            }
        }


        // A plan id marks that CRM_recordsPlan row as done, whether or not rtype was given.
        if ((rId + "CS") != "CS")
        {
            string rePlanSql = "update CRM_recordsPlan set rDone='1',rUser='" + cUser + "',rUsername='" + cUsername + "',rKind='" + rkind + "' where rId='" + SqlQuote(rId) + "';";
            DBCONN.ExecSQL(rePlanSql);
        }


        ret = ret + "";
        return ret;
    }

    /// <summary>
    /// 获得默认的接收人邮箱
    /// 从配置表里面获取对应信息
    /// </summary>
    /// <param name="rType"></param>
    /// <returns></returns>
    private string get_check_username(string rType)
    {
        string ret = "";
        string to = "";
        DbConnNameSpace.DbConn MyDBConn = new DbConnNameSpace.DbConn();
        // Looks up the purpose by name in priverio_base_inf with sort_id 1005. template_content3
        // holds a comma list of usernames and template_content5 a comma list of position codes.
        // When no row matches, the method returns an empty string.
        string ListSQL = "select template_content3,template_content5 from priverio_base_inf where sort_id='1005' and sort_content_name='" + rType + "'";
        DataSet objDataSet = MyDBConn.GetDataSet(ListSQL, "menuTable");
        DataTable ChildmenuTable = objDataSet.Tables["menuTable"];
        if (ChildmenuTable.Rows.Count > 0)
        {
            string tixingren = ChildmenuTable.Rows[0]["template_content3"].ToString();
            if ((tixingren + "CS") != "CS" && (Left(tixingren, 1) == ","))
            {
                tixingren = Right(tixingren, (tixingren.Length - 1));
            }
            if ((tixingren + "CS") != "CS" && (Right(tixingren, 1) == ","))
            {
                tixingren = Left(tixingren, (tixingren.Length - 1));
            }
            // Collapses one level of doubled commas, so "a,,b" becomes "a,b", but ",,," only
            // shrinks to ",,".
            to = tixingren.Replace(",,", ",");
            string position = ChildmenuTable.Rows[0]["template_content5"].ToString();
            if ((position + "CS") != "CS")
            {
                // Users holding the configured positions are added after the named users, and the
                // edge commas are trimmed again, so the result looks like "a,b,c".
                string positionIDInfo = get_position_username(position);
                if (positionIDInfo != "")
                {
                    to = to + "," + positionIDInfo;
                }
                if ((to + "CS") != "CS" && (Left(to, 1) == ","))
                {
                    to = Right(to, (to.Length - 1));
                }
                if ((to + "CS") != "CS" && (Right(to, 1) == ","))
                {
                    to = Left(to, (to.Length - 1));
                }
            }
        }

        ret = to;
        return ret;
    }


    /// <summary>
    /// 制作默认提醒人（过滤发件人）
    /// 获取配置信息（职位）
    /// </summary>
    /// <param name="position"> 配置信息（职位） </param>
    /// <returns></returns>
    private string get_position_username(string position)
    {
        //返回值
        string ret = "";

        // Returns the usernames, joined by commas, whose main or assist position code is in the
        // list, leaving out the poster; an empty list gives an empty result.
        if ((position + "CS") != "CS")
        {
            //若是配置表里含该员工级别
            if (user_position_all_code.Length > 9)
            {
                // Drops the last 10 characters of the poster's code, so a 20-character code keeps
                // its first 10. The literal ",01_999999," token is replaced by that prefix only
                // when it sits between commas, and this is checked before the edge commas are
                // trimmed.
                string position_lame = Left(user_position_all_code, (user_position_all_code.Length - 10));

                //为了替换配置表里面从上至下的选项中该员工本身级别的子级
                position = position.Replace(",01_999999,", "," + position_lame + ",");
            }
            if ((position + "CS") != "CS" && (Left(position, 1) == ","))
            {
                position = Right(position, (position.Length - 1));
            }
            if ((position + "CS") != "CS" && (Right(position, 1) == ","))
            {
                position = Left(position, (position.Length - 1));
            }

            //准备查询
            string sec_position = position.Replace(",", "' or position_all_code='");
            string sec_position1 = position.Replace(",", "' or assist_position_all_code='");
            DbConnNameSpace.DbConn MyDBConn = new DbConnNameSpace.DbConn();
            string sql = "select username from userinf_view where (position_all_code='" + sec_position + "' or assist_position_all_code='" + sec_position1 + "') and username<>'" + SqlQuote(username) + "'";
            DataSet ds = MyDBConn.GetDataSet(sql, "positionTable");
            DataTable ChildmenuTable = ds.Tables["positionTable"];
            if (ChildmenuTable.Rows.Count > 0)
            {
                for (int i = 0; i < ChildmenuTable.Rows.Count; i++)
                {
                    // Each username is added with a leading comma, and the first comma is trimmed
                    // afterwards; duplicate names are kept.
                    ret = ret + "," + ChildmenuTable.Rows[i]["username"].ToString();
                }
            }
        }
        if ((ret + "CS") != "CS" && (Left(ret, 1) == ","))
        {
            ret = Right(ret, (ret.Length - 1));
        }
        if ((ret + "CS") != "CS" && (Right(ret, 1) == ","))
        {
            ret = Left(ret, (ret.Length - 1));
        }
        return ret;
    }

    private void get_user_info(string username)
    {
        // Loads the poster's profile into the page fields; when no row matches, all the fields
        // keep their earlier values.
        string ListSQL = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + SqlQuote(username) + "'";
        DbConnNameSpace.DbConn MyDBConn = new DbConnNameSpace.DbConn();
        DataSet objDataSet = MyDBConn.GetDataSet(ListSQL, "menuTable");
        DataTable ChildmenuTable = objDataSet.Tables["menuTable"];
        if (ChildmenuTable != null && ChildmenuTable.Rows.Count > 0)
        {
            user_name = ChildmenuTable.Rows[0]["name"].ToString();
            user_dept = ChildmenuTable.Rows[0]["userdept"].ToString();
            user_position_all_code = ChildmenuTable.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = ChildmenuTable.Rows[0]["assist_position_all_code"].ToString();
            if ((user_assist_position_all_code + "CS") == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }
        }
    }

    /// <summary>
    /// 获得联系人姓名
    /// </summary>
    /// <param name="contact_flow_id_list">联系人id列表</param>
    /// <returns></returns>
    private string get_contact_name_list(string contact_flow_id_list)
    {
        string ret = "";
        if ((contact_flow_id_list + "CS") != "CS")
        {
            string contact_name_p = "";
            // Uses the same OR-chain expansion as get_position_username, so "c1,c2" queries
            // contact_flow_id='c1' or contact_flow_id='c2'. Names come back in query order, which
            // need not match the order of the ids.
            string contact_flow_id_p = contact_flow_id_list.Replace(",", "' or contact_flow_id='");
            string ListSQL = "select contact_name from priverio_client_contact_inf where contact_flow_id='" + contact_flow_id_p + "'";
            DbConnNameSpace.DbConn MyDBConn = new DbConnNameSpace.DbConn();
            DataSet objDataSet = MyDBConn.GetDataSet(ListSQL, "menuTable");
            DataTable ChildmenuTable = objDataSet.Tables["menuTable"];
            if (ChildmenuTable != null && ChildmenuTable.Rows.Count > 0)
            {
                for (int i = 0; i < ChildmenuTable.Rows.Count; i++)
                {
                    contact_name_p = contact_name_p + "," + ChildmenuTable.Rows[i]["contact_name"].ToString();
                }
            }
            ret = contact_name_p;
        }
        if ((ret + "CS") != "CS" && (Left(ret, 1) == ","))
        {
            ret = Right(ret, (ret.Length - 1));
        }
        if ((ret + "CS") != "CS" && (Right(ret, 1) == ","))
        {
            ret = Left(ret, (ret.Length - 1));
        }
        return ret;
    }


    /// <summary>
    /// 取左边指定长度的部分
    /// </summary>
    /// <param name="param"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    private string Left(string param, int length)
    {
        // Returns the first length characters; an empty input returns "" whatever the length, and
        // length must not exceed the string length.
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }
    //取右边指定长度的部分 
    private string Right(string param, int length)
    {
        // Returns the last length characters, so Right("abc", 2) is "bc"; an empty input returns
        // "".
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    /// <summary>
    /// 转义SQL字符串中的单引号
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private string SqlQuote(string value)
    {
        // Doubles each single quote and turns null into "", for values placed inside SQL string
        // literals.
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// 过滤非法字符
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private string dzFilterWord(string info)
    {
        // Each listed ASCII character is replaced by its single full-width form, so only the "../"
        // and "./" removals change the length. Because Page_Load calls this after UrlDecode,
        // percent signs produced by decoding also end up full-width.
        if ((info + "CS") != "CS")
        {
            info = info.Replace("%", "％");
            info = info.Replace("\"", "＂");
            info = info.Replace("'", "’");
            info = info.Replace("=", "＝");
            info = info.Replace("&", "＆");
            info = info.Replace("#", "＃");
            info = info.Replace(";", "；");
            info = info.Replace(@"\", "＼");
            info = info.Replace("(", "（");
            info = info.Replace(")", "）");
            info = info.Replace(">", "＞");
            info = info.Replace("<", "＜");
            info = info.Replace("+", "＋");
            info = info.Replace("{", "｛");
            info = info.Replace("}", "｝");
            info = info.Replace("!", "！");
            info = info.Replace("../", "");
            info = info.Replace("./", "");
        }
        return info;
    } 
   
}
