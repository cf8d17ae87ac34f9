/*
 * Checks a user's login and returns, as JSON, the enabled external mailbox settings stored for
 * that user. ProcessRequest reads and filters the request parameters, verifies the credentials and
 * reads the company domain. It then checks that the user's mail account passes the account query,
 * and finally loads the matching hm_outemail_setting rows into userImapStList. Every path that
 * writes a body ends in finish, which serializes the shared instance fields statestr,
 * company_domain_name and userImapStList. So hc must be set before finish runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data; //add 
using System.Text;  //add
using Newtonsoft.Json;  //add
using DbConnNameSpace;  //add
using Base64NameSpace;  //add
using VerifyUserHardwareNamespace;  //add

public class client_get_outemail_setting_inf : IHttpHandler
{

    /// <summary>
    /// Holds the request context so finish can write the response; it is assigned first in
    /// ProcessRequest, before any call to finish.
    /// </summary>
    protected HttpContext hc;


    /// <summary>
    /// Taken from the first hm_domains row only; if that table is empty it stays "", and inside
    /// addresses become "user1@".
    /// </summary>
    protected string company_domain_name = "";

    protected string this_username = "";
    protected string this_password = "";
    protected string enable_rule = "";

    /// <summary>
    /// Also carries the Chinese reason text when the account check fails, so any value other than
    /// "ok" means no settings were loaded.
    /// </summary>
    protected string statestr = "ok";//ok:成功；login_err:登录出错


    //千万别加static！
    protected List<userImapSetting> userImapStList = new List<userImapSetting>();
    protected List<userImapFolder> imapFolderList = new List<userImapFolder>();


    public void ProcessRequest(HttpContext context)
    {

        hc = context;

        this_username = Common.FilterWord(hc.Request["this_username"]);
        this_password = Common.FilterWord(hc.Request["password"]);


        // Appending "" turns a missing (null) parameter into "", so an absent username or password
        // also ends the request with an empty body.
        if (this_username + "" == "" || this_password + "" == "")
        {
            hc.Response.End(); //请求参数所为空时直接结束
        }

        DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
        Base64NameSpace.Base64 b64 = new Base64NameSpace.Base64();
        VerifyUserHardwareNamespace.VerifyUserHardware myverifyuserhardware = new VerifyUserHardwareNamespace.VerifyUserHardware();

        // Only a result of 1 counts as success; any other value answers with opstate "login_err"
        // and an empty list.
        int verifyresult = myverifyuserhardware.GetVerifyUserHardware(this_username, this_password);
        if (verifyresult != 1)
        {
            statestr = "login_err";
            finish();
            return;
        }


        //获取公司域名
        string sql_maildomains = "SELECT domainname FROM hm_domains";
        DataTable dtdomains = mydbconn.GetDataSet(sql_maildomains, "dt").Tables["dt"];
        if (dtdomains != null && dtdomains.Rows.Count > 0)
        {
            company_domain_name = dtdomains.Rows[0]["domainname"].ToString();
        }

        // The join matches username + "@" + domain against accountaddress, with single quotes
        // doubled in both values; a row comes back only when the account is active, the flag is 0,
        // the department conditions hold and the username matches.
        string sql_checkdealuser = "SELECT hm_accounts.allow_recieve_out_email,accountactive, userinf.name, userinf.username FROM userinf LEFT OUTER JOIN hm_accounts ON userinf.username + '@" + company_domain_name.Replace("'", "''") + "' = hm_accounts.accountaddress WHERE accountactive=1 and allow_recieve_out_email=0 and dept_inner_id<>100000 and dept_inner_id<>100001 and userinf.username='" + this_username.Replace("'", "''") + "'";
        DataTable dtsysuser = mydbconn.GetDataSet(sql_checkdealuser, "dtsysuser").Tables["dtsysuser"];
        if (dtsysuser == null || dtsysuser.Rows.Count <= 0)
        {
            string strreason = "可能原因：1、未启用邮箱；2、未允许接收外部邮件；3、已离职。";
            statestr = strreason;
            //更新状态，以便记录在web端上
            mydbconn.ExecSQL("update hm_outemail_setting set enable='0',connect_failed_inf='" + strreason + "' where inputor='" + this_username.Replace("'", "''") + "'");


            finish(); //用户不存在时结束程序
            return;
        }
            

        string sql = "select a.*,b.name from hm_outemail_setting a left outer join userinf b on a.inputor=b.username where enable=1 and a.inputor='" + this_username.Replace("'", "''") + "'";

        Console.WriteLine(sql);

        DataTable dtemail = mydbconn.GetDataSet(sql, "dte").Tables["dte"];
        // With no enabled rows the list stays empty and the reply is still "ok".
        if (dtemail != null && dtemail.Rows.Count > 0)
        {
            for (int i = 0; i < dtemail.Rows.Count; i++)
            {
                string dbrowid = dtemail.Rows[i]["id"].ToString();
                string stInputor = dtemail.Rows[i]["inputor"].ToString();
                string stInputorName = dtemail.Rows[i]["name"].ToString();
                string serverUrl = dtemail.Rows[i]["addr_imap"].ToString();
                string port = dtemail.Rows[i]["port_imap"].ToString();
                string acc = dtemail.Rows[i]["email_username"].ToString();

                string pwd = dtemail.Rows[i]["email_pwd"].ToString();
                string ssl = dtemail.Rows[i]["ssl"].ToString();
                string popconn = dtemail.Rows[i]["pop_connect"].ToString();
                string luid = dtemail.Rows[i]["last_update_uid"].ToString();

                string luidlist = dtemail.Rows[i]["last_update_uidlist"].ToString();

                // An empty last_update_uid becomes "0", so clients always get a number-like
                // starting uid.
                if (luid + "" == "")
                {
                    luid = "0";
                }

                bool blRecSsl = (ssl + "" == "1");
                string insideEmladdr = stInputor + "@" + company_domain_name;
                userImapSetting imap_setting_st = new userImapSetting(dbrowid, serverUrl, port, acc, pwd, ssl, popconn, luid, luidlist, stInputor, stInputorName, insideEmladdr);
                userImapStList.Add(imap_setting_st);//添加imap_setting_st
            }
        }


        finish();
    }


    private void finish()
    {
        // The list is serialized first and then embedded as a string, so the reply looks like
        // {"opstate":"ok",...,"userImapStList":"[{...}]"} and clients must parse that field a
        // second time.
        string imap_setting_structure_ST = JsonConvert.SerializeObject(userImapStList);
        var assArray = new
        {
            opstate = statestr,
            company_domain_name = company_domain_name,
            userImapStList = imap_setting_structure_ST
        };

        string sJson = JsonConvert.SerializeObject(assArray);
        hc.Response.ContentType = "text/plain";
        // Encoding.Default is the server's default code page, so the output bytes depend on the
        // server's settings rather than being UTF-8.
        hc.Response.ContentEncoding = Encoding.Default;    //设置输出流为简体中文
        hc.Response.Write(sJson);
    }

    /// <summary>
    /// One entry per settings row; its property names become the JSON keys inside the
    /// userImapStList string.
    /// </summary>
    protected class userImapSetting
    {
        public string dbrowid { get; set; }
        public string serverUrl { get; set; }
        public string port { get; set; }
        public string acc { get; set; }
        public string pwd { get; set; }
        public string ssl { get; set; }
        public string popconn { get; set; }
        public string luid { get; set; }
        public string luidlist { get; set; }

        public string stInputor { get; set; }
        public string stInputorName { get; set; }
        public string insideEmladdr { get; set; }

        public userImapSetting(string dbrowid, string serverUrl, string port, string acc, string pwd, string ssl, string popconn, string luid, string luidlist, string stInputor, string stInputorName, string insideEmladdr)
        {
            this.dbrowid = dbrowid;
            this.serverUrl = serverUrl;
            this.port = port;
            this.acc = acc;
            this.pwd = pwd;
            this.ssl = ssl;
            this.popconn = popconn;
            this.luid = luid;
            this.luidlist = luidlist;

            this.stInputor = stInputor;
            this.stInputorName = stInputorName;
            this.insideEmladdr = insideEmladdr;
        }
    }

    protected class userImapFolder
    {
        public string account_id { get; set; }
        public string foler_id { get; set; }
        public string folder_name { get; set; }

        public userImapFolder(string account_id, string foler_id, string folder_name)
        {
            this.account_id = account_id;
            this.foler_id = foler_id;
            this.folder_name = folder_name;
        }
    }





    /// <summary>
    /// Returns true only when the first all_personal_value row for this username and info code has
    /// N_value "1"; an empty username or no matching row gives false.
    /// </summary>
    protected bool enableRule(string username)
    {
        bool blret = false;

        if (username != "")
        {

            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();

            //查询用户是否启用文章即时推送
            String sqlenable_rule = "select N_value from all_personal_value where info_code='N100438' and username='" + (username + "").Replace("'", "''") + "'";
            DataTable dtrule = mydbconn.GetDataSet(sqlenable_rule, "dtrule").Tables["dtrule"];
            if (dtrule != null && dtrule.Rows.Count > 0)
            {
                string strrule = dtrule.Rows[0]["N_value"].ToString();
                if (strrule + "" == "1")
                {
                    blret = true;
                }
            }
        }

        return blret;
    }


    /// <summary>
    /// Returning false makes ASP.NET create a new instance for each request, which keeps the
    /// per-request instance fields apart.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
