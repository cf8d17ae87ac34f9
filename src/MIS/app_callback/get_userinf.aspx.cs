/*
 * Answers a mobile app request for the signed-in user's profile, using the username, phone_sn and
 * page_sn request values. Three checks run in order: the fields must not be empty, the page serial
 * check must pass, and the app permission check must pass. Each failed check writes a short error
 * token and ends the response, and error_falg keeps the later blocks from running. On success it
 * stamps online times, joins userinf with userinf_app for this device, and writes a hand-built
 * JSON object. sql_escape doubles the single quotes in each request value placed into SQL.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using DbConnNameSpace;
using CheckAppPagesnNamespace;
using AppCellPopedomNamespace;


public partial class MIS_app_callback_get_userinf : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        //如果账号,密码或phone_sn为空，则退出
        //为空的判断理论上来讲是不需要的，因为已经在服务器端进行了验证，应该不存在传来空值，为安全起见加入判断
        int error_falg = 0;
        // Appending "CS" and comparing to "CS" is true for both a null and an empty value, because
        // null concatenates as empty text.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            error_falg = 1;
            // Besides Response.End, error_falg is set so the following blocks are skipped.
            Response.End();
        }
        //检查页面序列号
        if (error_falg == 0)
        {
            CheckAppPagesn caset = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return value of exactly 1 passes; any other value ends with check_error.
            int ret = caset.check_pagesn(username, phone_sn, page_sn);
            if (ret != 1)
            {
                Response.Write("check_error");
                error_falg = 1;
                Response.End();
            }
        }

        //是否开通APP权限
        if (error_falg == 0)
        {
            AppCellPopedomNamespace.AppCellPopedom sec_set = new AppCellPopedomNamespace.AppCellPopedom();
            int ret1 = sec_set.GetCell("100177", username);
            // Any value above zero counts as failure here; zero or a negative value lets the
            // request continue.
            if (ret1 > 0)
            {
                Response.Write("getcell_error");
                error_falg = 1;
                Response.End();
            }
        }
        // online_time runs before the profile query, so the timestamps are updated even when no
        // row is then found and info_error2 is returned.
        if (error_falg == 0)
        {
            //设置在线时间
            online_time(username);
            //获取用户数据
            DbConn test3 = new DbConnNameSpace.DbConn();
            // The conditions on userinf_app in the WHERE clause drop users with no matching
            // userinf_app row for this phone_sn and app_status '1', so the LEFT OUTER JOIN returns
            // only matched rows; only the first row is read below.
            string Sql2 = "SELECT userinf.user_pic, userinf.name, userinf.userdept, userinf.limit_app_login, userinf.post_name,userinf_app.getui_clientid,userinf_app.pic_state,userinf_app.getui_all_alert_flag FROM userinf LEFT OUTER JOIN userinf_app ON userinf.username = userinf_app.username where userinf_app.username='"
                + sql_escape(username) + "' and userinf_app.phone_sn='" + sql_escape(phone_sn) + "' and userinf_app.app_status='1' and userinf.dept_all_code<>'99_100001' and userinf.forbid='no'";
            DataSet myDataSet2 = test3.GetDataSet(Sql2, "user_infTable");
            DataTable localTable3 = myDataSet2.Tables["user_infTable"];
            if (localTable3 != null && localTable3.Rows.Count > 0)
            {
                //获取允许登陆的手机台数
                int limit_phone_num = 0;
                string limit_phone_num_str = localTable3.Rows[0]["limit_app_login"].ToString();
                int limit_phone_num_p = 0;
                // A NULL column gives "" through ToString, leaving the per-user limit at 0;
                // non-numeric text makes Convert.ToInt32 throw.
                if (limit_phone_num_str != "")
                {
                    limit_phone_num_p = Convert.ToInt32(limit_phone_num_str);
                }
                //获取系统默认登陆台数
                AllAroundinfoNameSpace.AllAroundinfo phone_num_set = new AllAroundinfoNameSpace.AllAroundinfo();
                string phone_num_str = phone_num_set.Get_allaroundinfo(100240, 2);
                // The same null-or-empty test defaults the system-wide limit to 0.
                if (phone_num_str + "CS" == "CS")
                {
                    phone_num_str = "0";
                }
                int limit_phone_num_all = Convert.ToInt32(phone_num_str);
                //两者比较取较大者
                limit_phone_num = limit_phone_num_all;
                // Example: user limit 3 and system 2 gives 3; an empty user limit (0) and system 2
                // gives 2.
                if (limit_phone_num_p > limit_phone_num_all)
                {
                    limit_phone_num = limit_phone_num_p;
                }
                //组记录，用于返回结果
                string strJSON = "";
                //名称
                string username_str = localTable3.Rows[0]["name"].ToString();
                // URL-encoding turns quotes into %22 and spaces into '+', so these values cannot
                // end the JSON string early; the client receives encoded text.
                strJSON = strJSON + "{\"name\":\"" + HttpUtility.UrlEncode(username_str) + "\",";
                //头像
                string user_pic_str = localTable3.Rows[0]["user_pic"].ToString();
                strJSON = strJSON + "\"user_pic\":\"" + HttpUtility.UrlEncode(user_pic_str) + "\",";
                //client_id
                string client_id_str = localTable3.Rows[0]["getui_clientid"].ToString();
                // getui_clientid, pic_state and getui_all_alert_flag are written as stored,
                // without encoding.
                strJSON = strJSON + "\"getui_clientid\":\"" + client_id_str + "\",";
                //登陆台数
                strJSON = strJSON + "\"limit_phone\":\"" + limit_phone_num + "\",";
                //职务名称
                string post_str = localTable3.Rows[0]["post_name"].ToString();
                strJSON = strJSON + "\"post_name\":\"" + HttpUtility.UrlEncode(post_str) + "\",";
                //单位/部门名称
                string userdept_str = localTable3.Rows[0]["userdept"].ToString();
                strJSON = strJSON + "\"userdept\":\"" + HttpUtility.UrlEncode(userdept_str) + "\",";

                //图片变更标识
                string pic_state_str = localTable3.Rows[0]["pic_state"].ToString();
                strJSON = strJSON + "\"pic_state\":\"" + pic_state_str + "\",";


                //全体通知标识
                string getui_all_alert_flag_str = localTable3.Rows[0]["getui_all_alert_flag"].ToString();
                strJSON = strJSON + "\"getui_all_alert_flag\":\"" + getui_all_alert_flag_str + "\",";


                //公司名称
                AllAroundinfoNameSpace.AllAroundinfo test3f = new AllAroundinfoNameSpace.AllAroundinfo();
                string aaa_all = test3f.Get_allaroundinfo(100024, 0);
                // The closing brace is appended only here, so company_name must remain the last
                // field.
                strJSON = strJSON + "\"company_name\":\"" + HttpUtility.UrlEncode(aaa_all) + "\"" + "}";

                Response.Write(strJSON);
            }
            else
            {
                Response.Write("info_error2");
            }
        }
    }


    private void online_time(string username)
    {
        DbConnNameSpace.DbConn test = new DbConnNameSpace.DbConn();
        // Two UPDATE statements are joined with semicolons into one string for ExecSQL.
        // DateTime.Now is read separately for each statement, so the two stamps can differ across
        // a second boundary.
        string sqltxt = "update userinf set app_online_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + sql_escape(username) + "';update userinf_app set app_apply_time='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where username='" + sql_escape(username) + "';";
        test.ExecSQL(sqltxt);
    }

    private static string sql_escape(string value)
    {
        // Doubling each quote keeps a value like ab'c inside the SQL literal as ab''c. Null is
        // returned as null, which the concatenation then writes as empty text.
        return value == null ? null : value.Replace("'", "''");
    }
}
