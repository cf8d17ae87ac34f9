// Members of MIS_weixin_oa_login_check_user that its code uses and nothing in the repo declares,
// filled in from how login_check_user.aspx.cs uses them; and _SQLAccessor, its one-value SQL helper.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DbConnNameSpace;
using QiyeWeixinHelperNameSpace;

public partial class MIS_weixin_oa_login_check_user
{
    //query values (employee id am_id comes as state)
    protected string openid, state, curpg, check, allaroundcode, chevent, chparameter1, chparameter2, chparameter3;
    //WeChat Work application and JS-SDK values
    protected string app_id, app_secret, Random_code, hd_id, hd_name, hd_corpsecret, hd_app_secret, hd_corpid, hd_app_id, access_token, get_ticket;
    //login state for the markup
    protected int allowEnter = 0;
    protected string form_url = "";
    protected string einf_ts = "";
    protected string arn100144_prototype = "";
    protected int loginbeyond = 0;
    protected int login_check_result = 0;
    protected int login_cancel_until = 0;
    protected string needchange_pwd = "0";

    //the password the employee typed
    protected string info_pw
    {
        get { return Request["info_pw"] ?? ""; }
    }

    //random nonce for the JS-SDK signature
    private string Get_Refresh_Token()
    {
        return Guid.NewGuid().ToString("N").Substring(0, 16);
    }

    //WeChat Work access_token, kept two hours in hkqy_access_token
    private string get_ac_token(string corpid, string corpsecret)
    {
        string token = new QiyeWeixinHelper().GetAccessToken(corpid, corpsecret);
        if (!String.IsNullOrEmpty(token))
        {
            new _SQLAccessor().SQLExcute("insert into hkqy_access_token(value,savetime) values('" + SqlText(token) + "','" + DateTime.Now.AddHours(2).ToString("yyyy-MM-dd HH:mm:ss") + "')");
        }
        return token;
    }

    //WeChat Work jsapi_ticket
    private string get_jsapi_ticket(string token)
    {
        return new QiyeWeixinHelper().GetJsTicket(token);
    }

    //SHA1 signature over ticket, app id and nonce (lower-case hex)
    private string HashEncoding(string ticket, string appid, string noncestr)
    {
        byte[] hash = System.Security.Cryptography.SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(ticket + appid + noncestr));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash) sb.Append(b.ToString("x2"));
        return sb.ToString();
    }

    //seconds from the given time until now
    private double get_now_time(string time)
    {
        return (DateTime.Now - Convert.ToDateTime(time)).TotalSeconds;
    }

    //an employee's named condition flag ("0" when never set)
    private string SYM_Getcondition(string am_id, string cond_name)
    {
        string v = new _SQLAccessor().SQLReader("select top 1 cond_value from emp_condition where am_id='" + SqlText(am_id) + "' and cond_name='" + SqlText(cond_name) + "'").ToString();
        return v == "" ? "0" : v;
    }

    private void SYM_Setcondition(string am_id, string cond_name, string cond_value, string cond_flag)
    {
        new _SQLAccessor().SQLExcute("delete from emp_condition where am_id='" + SqlText(am_id) + "' and cond_name='" + SqlText(cond_name) + "';insert into emp_condition(am_id,cond_name,cond_value,cond_flag) values('" + SqlText(am_id) + "','" + SqlText(cond_name) + "','" + SqlText(cond_value) + "','" + SqlText(cond_flag) + "')");
    }

    //right password: the lock-out count starts again
    private void VKeepVaild()
    {
        new _SQLAccessor().SQLExcute("update empinf set loginDefend=0,lastlogtime='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where am_id='" + SqlText(state) + "'");
    }

    //login history: one row per check, login_flag 1 = right password, 0 = wrong
    private void pwhistory(string am_id, string pw, string login_flag, string remark)
    {
        new _SQLAccessor().SQLExcute("insert into emp_login_history(am_id,login_flag,remark,input_time) values('" + SqlText(am_id) + "','" + SqlText(login_flag) + "','" + SqlText(remark) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')");
    }

    //1 when the employee is denied the named right (emp_jurisdiction forbid=1), else 0
    private int hasVisitJurisdiction(string am_id, string jurisdiction)
    {
        string v = new _SQLAccessor().SQLReader("select top 1 forbid from emp_jurisdiction where am_id='" + SqlText(am_id) + "' and jurisdiction='" + SqlText(jurisdiction) + "'").ToString();
        return v == "1" ? 1 : 0;
    }
}

// One-value SQL helper on the site database: SQLReader gives the first column of the first row ("" when none).
public class _SQLAccessor
{
    public object SQLReader(string sql)
    {
        using (SqlConnection conn = new DbConn().GetConnection())
        {
            conn.Open();
            object o = new SqlCommand(sql, conn).ExecuteScalar();
            return (o == null || o == DBNull.Value) ? "" : o;
        }
    }

    public int SQLExcute(string sql)
    {
        return new DbConn().ExecSQL(sql);
    }
}
