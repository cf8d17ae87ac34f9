/*
 * Drains a queue of pending WeChat pushes on each request: it reads the OA site host from a
 * settings row, takes up to 15 rows from weixin_sms_push_list, sends each one through
 * SendWexinMsgNew and then deletes that row. Each row's push_content is split on "$@$", and its
 * second segment becomes the message remark. The click link is built per openid by checkClickUrl.
 * That method reads park_url, so ProcessRequest must fill the field before the loop runs.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;

using WeixinfuwuNameSpace;
using System.Data;
using DbConnNameSpace;
using Base64NameSpace;

public class Quavovex_weixin_sms_send : IHttpHandler
{
    protected string park_url = "";

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/html";
        DbConn dbconn = new DbConn();

        //企业OA服务网址
        string urlsql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100204'";
        DataSet urlds = dbconn.GetDataSet(urlsql, "urlTable");
        DataTable urlDT = urlds.Tables["urlTable"];
        if (urlDT != null && urlDT.Rows.Count > 0)
        {
            // Only the first matching row is read.
            this.park_url = urlDT.Rows[0]["info_content_0"].ToString();
        }

        Weixinfuwu weixin_fwfun = new Weixinfuwu();//微信调用方法接口
        // Caps each run at 15 rows; with no ORDER BY, the database picks which 15 are taken.
        string sql = "select top 15 id,push_openid,push_content,company_sn from weixin_sms_push_list";
        DataSet ds = dbconn.GetDataSet(sql, "userTable");
        DataTable dt = ds.Tables["userTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string dataid = dt.Rows[i]["id"].ToString();
                string openid = dt.Rows[i]["push_openid"].ToString();

                string content = dt.Rows[i]["push_content"].ToString();

                string mystr = content;
                //处理消息内容,先解析有几个参数，1.用户提醒openid,2.点击文件夹名称。
                string[] valuearry = mystr.Split(new string[] { "$@$" }, StringSplitOptions.None);

                string first = "您好，您有新的工作！";
                string typename = "新的工作跟进";
                string rstatus = "待跟进";
                string time = "OA系统 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string remark = "感谢您使用点晴管理！";

                // Overwrites the default remark, so "x$@$y" gives the remark "y", and content
                // without "$@$" gives the fixed prompt from checkContent.
                remark = checkContent(valuearry);
                typename = "新的工作跟进";
                string clickurl = checkClickUrl(valuearry[0], openid);

                string result = weixin_fwfun.SendWexinMsgNew(first, typename, rstatus, time, remark, openid, clickurl);
                //执行完任务删除表
                string deletesql = "delete from weixin_sms_push_list where id='" + dataid.Replace("'", "''") + "';";
                dbconn.ExecSQL(deletesql);
            }
        }
    }
    /// <summary>
    /// Returns the second "$@$" segment when present, otherwise a fixed "click to view" prompt.
    /// </summary>
    string checkContent(string[] contentarray)
    {
        string content = "";
        string first = "";
        first = "请点击查看详情。";
        if (contentarray.Length > 1)
        {
            content = contentarray[1];
            first = content;
        }
        return first;
    }
    //检测点击链接，判断跳转到具体的tps列表。
    string checkClickUrl(string sort1, string openid)
    {
        // Default link, kept when the openid has no weixin_client row with status 0.
        string clickurl = "http://" + park_url + "/mis/weixin_oa/Bellalia_login_client.aspx";
        string detailfunname = "index_newmsg";
        string wxsql = "select top 1 id,oa_url,oa_website,username from weixin_client where openid='" + openid.Replace("'", "''") + "' and status=0";
        DbConn dbconn = new DbConn();
        DataSet ds = dbconn.GetDataSet(wxsql, "dt");
        System.Data.DataTable dt = ds.Tables["dt"];
        if (dt.Rows.Count > 0)
        {
            string id = dt.Rows[0]["id"].ToString();
            Base64 base64 = new Base64();
            string username = base64.enCode_base64(dt.Rows[0]["username"].ToString());
            string openidstr = base64.enCode_base64(openid);
            string typename = base64.enCode_base64("weixin_jalnevik");

            string functionname = base64.enCode_base64(detailfunname);
            string fromurl = base64.enCode_base64("self");

            // Each value is Base64 encoded first; "csuncsun" separates the first three values and
            // "csun" the later ones.
            string parameterstr = username + "csuncsun" + openidstr + "csuncsun" + typename + "csun" + functionname + "csun" + fromurl;

            // HTML-encoded and then URL-encoded, and the whole string is appended as the query
            // with no key name.
            parameterstr = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(parameterstr));
            string loginurl = "http://" + park_url + "/mis/weixin_oa/login_check_user.aspx?" + parameterstr;
            clickurl = loginurl;
        }

        return clickurl;
    }
    /// <summary>
    /// False, so each request gets a fresh handler and park_url is never shared between requests.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
