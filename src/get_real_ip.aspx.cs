/*
 * Handles a request carrying a pre_url value and answers with plain text. It filters the value,
 * records it in company_info if it is new, and splits it on dots. If the second label is not
 * blacklisted, or the whole value is whitelisted, it looks up the first label in the company
 * table. It then writes either the configured target with its expiry date, or ip_times_error once
 * that date has passed. Bad input gets info_error or url_error instead.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

using FilterWordNameSpace;
using DbmdbConnNameSpace;
using weixin_companyipNameSpace;

public partial class get_real_ip : System.Web.UI.Page
{
    protected string id;
    protected string go2url;
    protected DateTime over_time;
    protected string weixin_sn;
    protected string code;
    protected string state;
    /// <summary>
    /// Filtered request value, read later by whitelist_check, frist_go2url and Save_url.
    /// </summary>
    protected string pre_url;

    /// <summary>
    /// Set by Page_Load from the first two dot-separated labels before the checks that read them
    /// run.
    /// </summary>
    protected string frist_name;
    protected string second_name;
    protected string third_name;
    protected void Page_Load(object sender, EventArgs e)
    {
        //过滤类
        FilterWord filterword11 = new FilterWord();


        // A missing parameter becomes an empty string. The check that follows only accepts
        // non-empty values shorter than 22 characters.
        pre_url = filterword11.GetFilterWord(Request["pre_url"] == null ? "" : Request["pre_url"]);
        //判断是否有pre_url传值对内容
        if (pre_url + "CS" != "CS" && pre_url.Length < 22)
        {
            //保存url
            Save_url(pre_url);
            //按点拆分域名
            string[] arrStr = pre_url.Split('.');
            // Split always returns at least one element, so index 0 exists. For example,
            // "abc.example.com" gives frist_name "abc" and second_name "example".
            frist_name = arrStr[0];
            int count = arrStr.GetLength(0);
            // A value with no dot, such as "localhost", has count 1 and gets url_error, even
            // though Save_url has already stored it.
            if (count > 1)
            {
                second_name = arrStr[1];
                //判断是否在黑名单里面
                int check_result = 0;
                check_result = blacklist_check();

                //进行request的域名判断，黑名单二级域名判断
                //输入的域名在白名单里面，可以免了黑名单二级域判断

                int check_result_white = 0;
                //进行request的域名判断，白名单域名判断
                check_result_white = whitelist_check();

                // A whitelist match overrides a blacklist hit.
                if (check_result == 0 || check_result_white == 1)
                {
                    //获取跳转情况
                    frist_go2url();
                }
                else 
                {
                    Response.Write("url_error");
                }
            }
            else
            {
                Response.Write("url_error");
            }

        }
        else
        {
            Response.Write("info_error");
        }

    }


    //进行request的域名判断，白名单域名判断
    private int whitelist_check()
    {
        int check_result = 0;
        urlwhitelistInf tabefrist11 = new urlwhitelistInf();
        string[,] arry = tabefrist11.return_arry();
        // Every cell of the two-dimensional whitelist is compared, so a match in any column
        // counts.
        for (int jj = 0; jj < arry.GetLength(0); jj++)
        {
            for (int jk = 0; jk < arry.GetLength(1); jk++)
            {
                if ((pre_url + "CS") == (arry[jj, jk] + "CS"))
                {
                    check_result = 1;
                    break;
                }
            }
        }
        return check_result;
    } 
    //进行request的域名判断，黑名单的二级域名判断
    public int blacklist_check()
    {
        int check_result = 0;
        urlblacklistInf tabefrist131 = new urlblacklistInf();
        string[] arry1 =tabefrist131.return_urlblacklist();
        // Only the second label is compared against the blacklist, never the whole value.
        for (int ii = 0; ii < arry1.GetLength(0); ii++)
        {
            //进行判断在黑名单里面
            if ((second_name +"CS")== (arry1[ii]+"CS"))
            {
                check_result = 1;
                break;
            }
        }
        return check_result;
    }

    public void frist_go2url()
    {
        //获取跳转url
        companyInf tabefrist21 = new companyInf();
        string[,] arry = tabefrist21.return_arry();
        //判断配置的账户有没有
        for (int jj = 0; jj < arry.GetLength(0); jj++)
        {
            for (int jk = 0; jk < arry.GetLength(1); jk++)
            {
                // The two columns after the matching cell are read as the target and the expiry.
                // For example, a row {"abc", target, "2030-01-01"} yields that target and that
                // date.
                if ((frist_name + "CS") == (arry[jj, jk]+"CS"))
                {
                    //获取go2url
                    go2url = arry[jj, jk + 1];
                    //获取过期时间
                    over_time = Convert.ToDateTime(arry[jj, jk + 2]);
                    break;
                }
            }
        }
        // An empty or null go2url means no company row matched frist_name.
        if (go2url + "CS" != "CS")
        {
            //判断是否已经超过过期时间
            TimeSpan ts = DateTime.Now - over_time;
            // A positive TotalDays means now is later than over_time. A date-only expiry like
            // "2030-01-01" therefore lapses from that day's midnight.
            if(ts.TotalDays > 0)
                {
                    Response.Write("ip_times_error");//服务期限到了
                }
            else
            {
            Response.Write(go2url+"@@"+over_time);
            }
        }
        else
        {

            // When no company matches, pre_url is echoed back with a fixed far-off date.
            Response.Write(pre_url + "@@" + "2099-12-31");
        }
    }

    //保存url
    private void Save_url(string pre_url)
    {
        // Single quotes are doubled so the value can sit inside the quoted SQL literals below.
        string safe_url = pre_url.Replace("'", "''");

        //检查是否存在进入记录
        string sql = @" select id from company_info where login_ip='" + safe_url + "';";

        DbmdbConnNameSpace.Dbmdbconn db1 = new DbmdbConnNameSpace.Dbmdbconn();
        DataSet ds1 = db1.GetDataSet(sql, "selectTable");
        DataTable dt1 = ds1.Tables["selectTable"];
        // An existing row for this login_ip ends the method without inserting.
        if (dt1 != null && dt1.Rows.Count > 0)
        {
            return;
        }

        string sql_insert;
        // login_time is written as one day after the current time, in yyyy-MM-dd HH:mm:ss format.
        sql_insert = "insert into company_info (login_ip,login_time) values ('" + safe_url + "','" + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") + "');";
        db1.ExecSQL(sql_insert);
    }
}
