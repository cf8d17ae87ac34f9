/*
 * Handles an app callback that sets a user's sex field. Page_Load rejects the request with
 * "info_error" if any of four request values is missing, then checks username, phone_sn and
 * page_sn through CheckAppPagesn. Only a check result of 1 leads to loading the user's profile and
 * running the update, whose JSON result is written inside square brackets; any other result writes
 * "check_error". save_preson_inf reads user_username, so Page_Load must set it before the save.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;

public partial class MIS_app_callback_preson_info_sex_save : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_assist_position_all_code = "jalnevik2015";
    protected string user_position_all_code = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        user_username = username;


        string phone_sn = Request["phone_sn"];

        string page_sn = Request["page_sn"];

        string sex_choose = Request["sex_choose"];

        // Concatenating "CS" makes a null and an empty value both compare equal to "CS", so one
        // test catches both.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || sex_choose + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }

        ////1:通过数据库检查页面w.xx是否合法
        CheckAppPagesnNamespace.CheckAppPagesn cp = new CheckAppPagesnNamespace.CheckAppPagesn();
        int check_result = cp.check_pagesn(username, phone_sn, page_sn);

        ////数据库检查pagesn和phone_sn是否合法的结果
        if (check_result == 1)
        {
            //2:如果合法取出用户的职位编号
            get_user_info(username);
            //2:保存
            string save_result = save_preson_inf(sex_choose);

            Response.Write("[" + save_result + "]");
        }
        else
        {
            Response.Write("check_error");
        }

    }


    ///////////以下函数将保存 不用详细解说了////////////////////////////////////
    private string save_preson_inf(string sex_choose)
    {
        string save_result = "";
        DbConnNameSpace.DbConn dbc = new DbConnNameSpace.DbConn();

        string esex_choose = "";
        // Only the exact value "0" maps to 男 (male); any other value, such as "1" or "x", maps to
        // 女 (female).
        if (sex_choose + "CS" == "0CS")
        {
            esex_choose = "男";
        }
        else
        {
            esex_choose = "女";
        }

        string exec_sql = "";
        // The sex value is always one of two fixed literals, so only the username needs its single
        // quotes doubled for the SQL literal.
        exec_sql = "update stafaddressinf set sex='" + esex_choose + "' where username='" + (user_username ?? "").Replace("'", "''") + "'";

        int exe_result = dbc.ExecSQL(exec_sql);
        // If ExecSQL returns 1, this yields {"exe_result":"1"}, which Page_Load writes as
        // [{"exe_result":"1"}].
        string assum_exe_result = "{\"exe_result\":\"" + exe_result + "\"}";

        if (assum_exe_result + "CS" != "CS")
        {
            save_result = assum_exe_result;
        }



        return save_result;
    }

    /// <summary>
    /// Returns up to length characters from the start, e.g. Left("abcdef", 3) gives "abc"; an empty
    /// input gives "".
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, Math.Min(length, param.Length));
        }
        return result;
    }

    ////取字符串右边参数
    private string Right(string param, int length)
    {
        string result = "";
        ////start：字符串开始处 （总长度-目标长度） 
        ////length: 目标长度
        if (param.Length > 0)
        {
            // Clamping keeps the start index at zero or above, e.g. Right("abc", 5) gives "abc"
            // and Right("abcdef", 2) gives "ef".
            length = Math.Min(length, param.Length);
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    private void get_user_info(string username)
    {
        string strConn = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + (username ?? "").Replace("'", "''") + "'";
        ////返回一个DataSet类别
        DbConnNameSpace.DbConn dbc = new DbConnNameSpace.DbConn();

        DataSet dsTotalMisMessage = dbc.GetDataSet(strConn, "menuTable");

        DataTable totalDt = dsTotalMisMessage.Tables["menuTable"];

        // When no row matches, every user field keeps its initial value.
        if (totalDt != null && totalDt.Rows.Count > 0)
        {
            user_name = totalDt.Rows[0]["name"].ToString();
            user_dept = totalDt.Rows[0]["userdept"].ToString();
            user_position_all_code = totalDt.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = totalDt.Rows[0]["assist_position_all_code"].ToString();

            // A DBNull column converts to an empty string, so a null or empty assist code falls
            // back to the same default as the field initializer.
            if (user_assist_position_all_code + "CS" == "CS")
            {
                user_assist_position_all_code = "jalnevik2015";
            }


        }
    }
}
