/*
 * Deletes a user's stored mail messages after checking a time-based SHA1 token. It can also repeat
 * the deletion on the remote IMAP or POP mailbox, remove the messages' local .eml files, and sweep
 * old cached files. ProcessRequest checks sn against hashes for the previous, current and next
 * hour, then loads the matching rows, grouping their uids by setting id into settobjList and
 * collecting their file paths into emlpathList. It deletes the rows and, when the user's N100460
 * value is "1", calls sendDelMark once per setting. sendDelMark adds login and delete errors to
 * the shared delErrors array, and that array decides whether the reply is JSON or plain text. Each
 * of the two cleanup blocks runs at most once per calendar day, tracked by a date row in
 * all_personal_value.
 */
using System;
using System.Web;
using DbConnNameSpace;
using Base64NameSpace;
using System.Data;
using System.Data.SqlClient;
using System.Web.SessionState;
using System.Data.OleDb;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class email_del : IHttpHandler
{
    /// <summary>
    /// This and the following connection fields are filled by sendDelMark from one setting row, and
    /// each call overwrites them.
    /// </summary>
    protected string linkServerUrl = "";//imap服务器地址
    protected string linkPort = "";
    protected string linkUserName = "";
    protected string linkPwd = "";
    protected string linkSsl = "";
    protected string popConnect = "";
    protected string last_update_uid = "";//最近收件箱最大uid数值
    protected string this_username = "";
    protected string settingid = "";
    /// <summary>
    /// Set by sendDelMark to true only when the setting's ssl column is exactly "1".
    /// </summary>
    protected bool sslflag = true;
    /// <summary>
    /// Holds one entry per distinct setting id, each with that setting's message uids joined by
    /// commas.
    /// </summary>
    protected List<userImapSetting> settobjList = new List<userImapSetting>();//删除邮件列表
    /// <summary>
    /// Collects the file path of every matched row, including rows that are not deleted remotely.
    /// </summary>
    protected List<string> emlpathList = new List<string>();//删除邮件时附带删除eml原文件列表
    protected HttpContext hc;
    /// <summary>
    /// Filled by sendDelMark and read at the end: if it has any entries, the response is this array
    /// as JSON instead of messagestr.
    /// </summary>
    protected JArray delErrors = new JArray();//远程删除错误信息列表

    //删除邮件时调用接口（如客户端原来是imap,则向服务器发送删邮件命令；）
    public void ProcessRequest(HttpContext context)
    {
        hc = context;
        // A missing sn or del_* parameter becomes an empty string; messageid has no default, so if
        // it is missing, the later Replace throws and the catch turns that into the response text.
        string sn = hc.Request["sn"] ?? "";
        string messageid = hc.Request["messageid"];
        this_username = Common.FilterWord(hc.Request["this_username"]);
        string del_expire = hc.Request["del_expire"] ?? "";
        string del_trash = hc.Request["del_trash"] ?? "";
        string messagestr = "ok";

        //删除邮件和发送自动清理
        try
        {
            //校验当前时间参数有效性,sha1验证
            if (sn + "CS" != "CS" && this_username + "CS" != "CS")
            {
                //===========================
                string key = "SHARED_KEY_PLACEHOLDER";
                // The token is the SHA1 of key + yyyyMMdd + hour, accepted for the previous,
                // current or next hour.
                string tm = DateTime.Now.ToString("yyyyMMdd");
                // The neighbouring hours go through int conversion, so they lose the leading zero:
                // at 09:xx the candidates are "8", "09" and "10"; at 00:xx the first is "-1", and
                // at 23:xx the last is "24".
                string OldHour = Convert.ToString(Convert.ToInt32(DateTime.Now.ToString("HH")) - 1);
                string NowHour = DateTime.Now.ToString("HH");
                string NewHour = Convert.ToString(Convert.ToInt32(DateTime.Now.ToString("HH")) + 1);
                string str0 = key + tm + OldHour;
                string str1 = key + tm + NowHour;
                string str2 = key + tm + NewHour;
                // The hex digest is lowercased, so sn only matches when it is sent in lowercase
                // hex.
                string md0 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str0, "SHA1").ToLower();
                string md1 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str1, "SHA1").ToLower();
                string md2 = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str2, "SHA1").ToLower();
                //===========================
                bool isChecked = false;
                // Appending "CS" to both sides keeps the comparison from failing when a value is
                // null.
                if (sn + "CS" == md0 + "CS" || sn + "CS" == md1 + "CS" || sn + "CS" == md2 + "CS")
                {
                    isChecked = true;
                }

                //=============================

                if (isChecked)//时间短验证通过
                {
                    DbConn dbc = new DbConn();
                    string arrUid = "";

                    //批量删除邮件，需同时发送服务器，形成闭合体
                    string strsql_getvtcode = "";
                    // Doubles any single quotes, then turns the comma list into an OR chain: "a,b"
                    // becomes a' or messageid='b, so inside messageid='...' the query reads
                    // messageid='a' or messageid='b'.
                    string strIds = messageid.Replace("'", "''").Replace(",", "' or messageid='");
                    string strMessageId = messageid.Replace(",", "' or message_id='");
                    string arrayUiders = "";
                    // Only rows with a non-empty imapsmtp_settid that belong to an account of
                    // this_username are selected for remote deletion and file removal.
                    strsql_getvtcode = "SELECT imap_att_visitcode_list,messageuid,imapsmtp_settid,messagefilename FROM hm_messages where (messageid='" + strIds + "' and imapsmtp_settid<>'') and messageaccountid in (select accountid from hm_accounts where accountusername=@this_username)";
                    DataTable dt_vtcode = dbc.GetDataSet(strsql_getvtcode, "dtd", new string[,] { { "this_username", this_username } }).Tables["dtd"];
                    if (dt_vtcode != null && dt_vtcode.Rows.Count > 0)
                    {

                        // Keeps the first row's setting id; the per-row grouping below does not
                        // depend on it.
                        settingid = dt_vtcode.Rows[0]["imapsmtp_settid"].ToString();

                        for (int i = 0; i < dt_vtcode.Rows.Count; i++)
                        {
                            string tmpvtcode = dt_vtcode.Rows[i]["imap_att_visitcode_list"].ToString();
                            string thissettid = dt_vtcode.Rows[i]["imapsmtp_settid"].ToString();
                            string flaguid = dt_vtcode.Rows[i]["messageuid"].ToString();
                            string thisemlpath = dt_vtcode.Rows[i]["messagefilename"].ToString();
                            emlpathList.Add(thisemlpath);
                            arrUid = arrUid + "," + tmpvtcode;
                            // A row joins the remote list only if both its uid and its setting id
                            // are non-empty.
                            if (flaguid + "CS" != "CS" && thissettid + "CS" != "CS")
                            {
                                arrayUiders += "," + dt_vtcode.Rows[i]["messageuid"].ToString();
                                // Groups uids by setting: rows (s1,10), (s2,7), (s1,12) give s1
                                // "10,12" and s2 "7".
                                int tmpsettindex = settobjList.FindIndex(tmpobjList => tmpobjList.settid == thissettid);
                                string str_uid = "";
                                if (tmpsettindex > -1)
                                {
                                    str_uid = settobjList[tmpsettindex].emluidlist;
                                    str_uid = str_uid + "," + dt_vtcode.Rows[i]["messageuid"].ToString();
                                    str_uid = str_uid.Trim(',');
                                    settobjList[tmpsettindex].emluidlist = str_uid;
                                }
                                else
                                {
                                    settobjList.Add(new userImapSetting(thissettid, flaguid));
                                }
                            }
                        }
                        arrUid = arrUid.Trim(',');
                        arrUid.Replace(",", "' or visitcode='");
                        arrayUiders = arrayUiders.Trim(',');
                    }

                    //同时删除数据库信息
                    dbc.ExecSQL("delete from hm_messages where (messageid='" + strIds + "') and messageaccountid in (select accountid from hm_accounts where accountusername=@this_username);", new string[,] { { "this_username", this_username } });

                    string sta_imapset = "";
                    // Reads the per-user switch for remote deletion; if the row is missing,
                    // sta_imapset stays empty and the remote step is skipped.
                    string strsql_imapset = "SELECT N_value FROM all_personal_value WHERE info_code='N100460' and username='" + this_username + "'";
                    DataTable dt_imapset = dbc.GetDataSet(strsql_imapset, "dtnval").Tables["dtnval"];
                    if (dt_imapset != null && dt_imapset.Rows.Count > 0)
                    {
                        sta_imapset = dt_imapset.Rows[0]["N_value"].ToString();
                    }
                    if (sta_imapset + "CS" == "1CS")
                    {
                        //发送给不同客户端删除命令--根据setting分别删除
                        for (int i = 0; i < settobjList.Count; i++)
                        {
                            // Each call logs in separately; errors add to delErrors, and an
                            // exception from a call stops the loop and reaches the catch below.
                            sendDelMark(settobjList[i].settid, settobjList[i].emluidlist);
                        }
                    }

                    //并同时删除本地存储
                    foreach (string tmp_file in emlpathList)
                    {
                        // Only paths containing "hMailServer" (case-sensitive) or "\files\" (any
                        // case) are deleted from disk; other paths are left in place.
                        if (tmp_file.Contains("hMailServer") || tmp_file.ToLower().Contains(@"\files\"))
                        {
                            System.IO.File.Delete(tmp_file);
                        }
                    }
                }//================时间校验false================


            }//===========================sn判断false==================


        }//======================try over==============
        catch (Exception ex)
        {
            // Any exception in the deletion stage replaces "ok" with its message, and the cleanup
            // blocks below still run.
            messagestr = ex.Message;
        }

        //配置自动删除emltmp下过期eml文件(超过7天)
        if (del_expire + "CS" == "1CS")
        {
            // This block is outside the token check and the try, so it depends only on del_expire.
            DbConn dbc = new DbConn();
            //校验本日仅执行一次
            DataTable dt_expdate = dbc.GetDataSet("select top 1 id,D_value from all_personal_value where info_code='D100686'", "dt").Tables["dt"];
            if (dt_expdate != null && dt_expdate.Rows.Count > 0)
            {
                // Runs only when today is later than the stored date. In that case it first stamps
                // the row with the current time so later calls the same day stop; returning ends
                // the request without writing any response.
                if (DateTime.Compare(DateTime.Now.Date, DateTime.Parse(dt_expdate.Rows[0]["D_value"].ToString()).Date) > 0)
                {
                    //更新下次执行时间
                    dbc.ExecSQL("update all_personal_value set D_value=getdate() where id='" + dt_expdate.Rows[0]["id"].ToString() + "';");
                }
                else
                {
                    return;
                }
            }
            else
            {
                // When there is no D100686 row yet, one is created and the cleanup proceeds.
                dbc.ExecSQL("insert into all_personal_value(info_code,D_value,username)values('D100686',getdate(),'admin');");
            }
            // Resolves the site root's physical path and appends the emltmp cache folder.
            string physDir = hc.Server.MapPath("~").TrimEnd('\\') + @"\Files\attmgn\emltmp\";
            if (System.IO.Directory.Exists(physDir))
            {
                string[] fileArray = System.IO.Directory.GetFiles(physDir, "*.eml");
                int del_flag = 0;
                foreach (string strUrl in fileArray)
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(strUrl);
                    //比对时间,超过7天的删除
                    if (info.LastWriteTime < DateTime.Now.AddDays(-7)) //最后修改时间早于7天前
                    {
                        // A file that cannot be deleted is skipped silently and is not counted.
                        try
                        {
                            System.IO.File.Delete(strUrl);
                            del_flag += 1;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                if (del_flag > 0)
                {
                    // Writes an action log entry only when at least one file was actually removed.
                    Common.InsertActionLog("MIS系统", "自动清理过期邮件", "", "admin", "已清理emltmp缓存eml文件" + del_flag + "个", "");
                }
            }
        }

        //配置自动删除temp_trash下过期上传文件(超过7天)
        if (del_trash + "CS" == "1CS")
        {
            // Follows the same once-per-day pattern as above, keyed by D100687.
            DbConn dbc = new DbConn();
            //校验本日仅执行一次
            DataTable dt_trashdate = dbc.GetDataSet("select top 1 id,D_value from all_personal_value where info_code='D100687'", "dt").Tables["dt"];
            if (dt_trashdate != null && dt_trashdate.Rows.Count > 0)
            {
                if (DateTime.Compare(DateTime.Now.Date, DateTime.Parse(dt_trashdate.Rows[0]["D_value"].ToString()).Date) > 0)
                {
                    //更新下次执行时间
                    dbc.ExecSQL("update all_personal_value set D_value=getdate() where id='" + dt_trashdate.Rows[0]["id"].ToString() + "';");
                }
                else
                {
                    return;
                }
            }
            else
            {
                dbc.ExecSQL("insert into all_personal_value(info_code,D_value,username)values('D100687',getdate(),'admin');");
            }
            string physDir = hc.Server.MapPath("~").TrimEnd('\\') + @"\Files\attmgn\temp_trash\";
            // GetFiles without a search option lists only the top level, so the rar subfolder is
            // scanned separately; del_flag counts deletions from both folders.
            string physrarDir = hc.Server.MapPath("~").TrimEnd('\\') + @"\Files\attmgn\temp_trash\rar\";
            int del_flag = 0;
            if (System.IO.Directory.Exists(physDir))
            {
                string[] fileArray = System.IO.Directory.GetFiles(physDir);
                foreach (string strUrl in fileArray)
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(strUrl);
                    //比对时间,超过7天的删除
                    if (info.LastWriteTime < DateTime.Now.AddDays(-7)) //最后修改时间早于7天前
                    {
                        try
                        {
                            System.IO.File.Delete(strUrl);
                            del_flag += 1;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            if (System.IO.Directory.Exists(physrarDir))
            {
                string[] fileArray = System.IO.Directory.GetFiles(physrarDir);
                foreach (string strUrl in fileArray)
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(strUrl);
                    //比对时间,超过7天的删除
                    if (info.LastWriteTime < DateTime.Now.AddDays(-7)) //最后修改时间早于7天前
                    {
                        try
                        {
                            System.IO.File.Delete(strUrl);
                            del_flag += 1;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }


            if (del_flag > 0)
            {
                Common.InsertActionLog("MIS系统", "自动清理上传缓存", "", "admin", "已清理temp_trash缓存文件" + del_flag + "个", "");
            }
        }

        if (delErrors.Count > 0)
        {
            // Any remote login or delete error makes the whole reply a JSON array of {"errinf":
            // ...} objects, even when the local deletion succeeded.
            hc.Response.ContentType = "application/json";
            hc.Response.Write(JsonConvert.SerializeObject(delErrors));
        }
        else
        {
            hc.Response.ContentType = "text/plain";
            hc.Response.Write(messagestr);
        }


    }

    /// <summary>
    /// Loads the user's setting row for settid, decodes the Base64 password, logs in by POP when
    /// pop_connect is "1" and by IMAP otherwise, then deletes the comma-joined uids in one call. If
    /// no row matches, nothing is done and no error is recorded.
    /// </summary>
    private void sendDelMark(string settid, string uidlist)
    {
        string err_inf = "";
        // Refers to the same array as delErrors, so entries added here appear in the handler's
        // response.
        JArray jaerr = delErrors;
        DbConn dbc = new DbConn();
        string strsql = "select * from hm_outemail_setting where inputor='" + this_username + "' and id='" + settid + "'";
        DataTable dt = dbc.GetDataSet(strsql, "dt1").Tables["dt1"];
        if (dt != null && dt.Rows.Count > 0)
        {
            linkServerUrl = dt.Rows[0]["addr_imap"].ToString();
            linkPort = dt.Rows[0]["port_imap"].ToString();
            linkUserName = dt.Rows[0]["email_username"].ToString();
            linkPwd = dt.Rows[0]["email_pwd"].ToString();
            //***************解码base64密码*************//
            linkPwd = new Base64().deCode_base64(linkPwd);
            //***************解码base64密码*************//
            linkSsl = dt.Rows[0]["ssl"].ToString();
            popConnect = dt.Rows[0]["pop_connect"].ToString();
            last_update_uid = dt.Rows[0]["last_update_uid"].ToString();
            if (linkSsl + "CS" == "1CS")
            {
                sslflag = true;
            }
            else
            {
                sslflag = false;
            }

            string inputor = dt.Rows[0]["inputor"].ToString();
            // int.Parse throws on an empty or non-numeric port, and that exception propagates to
            // ProcessRequest's catch.
            imap_client_mailkit.ReceiveEmailHelper emailHelper = new imap_client_mailkit.ReceiveEmailHelper(linkServerUrl, int.Parse(linkPort), sslflag, linkUserName, linkPwd);
            if (popConnect + "CS" == "1CS")
            {
                err_inf = emailHelper.popLogin();
            }
            else
            {
                err_inf = emailHelper.imapLogin();
            }
            // A non-empty string from login is treated as an error: it is recorded and the delete
            // is skipped for this setting.
            if (err_inf != "")
            {
                JObject jo = new JObject();
                jo.Add("errinf", err_inf);
                jaerr.Add(jo);
                return;
            }
            //开始删远程邮件箱,批量
            err_inf = emailHelper.delMail(uidlist);

            // An error from the delete is recorded the same way as a login error.
            if (err_inf != "")
            {
                JObject jo = new JObject();
                jo.Add("errinf", err_inf);
                jaerr.Add(jo);
            }
        }

    }

    /// <summary>
    /// 传入标签
    /// 将特殊字符替换为全角字符
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private string FilterWord(string info)
    {
        // Replaces the listed ASCII characters with their full-width forms; a null or empty input
        // is returned as it is.
        if (info + "CS" != "CS")
        {
            info = info.Replace("=", "＝");
            info = info.Replace("&", "＆");
            info = info.Replace("+", "＋");
            info = info.Replace("\"", "＂");
            info = info.Replace("!", "！");
            info = info.Replace("'", "’");
            info = info.Replace(";", "；");
            info = info.Replace("\\", "＼");
        }
        return info;
    }

    /// <summary>
    /// Returning false makes ASP.NET use a new instance for each request, so the instance fields
    /// are never shared between requests.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Pairs one mail setting id with the comma-joined uids to delete on that server.
    /// </summary>
    protected class userImapSetting
    {
        public string settid
        {
            get; set;
        }
        public string emluidlist
        {
            get; set;
        }
        public userImapSetting(string settid, string emluidlist)
        {
            this.settid = settid;
            this.emluidlist = emluidlist;
        }
    }
}
