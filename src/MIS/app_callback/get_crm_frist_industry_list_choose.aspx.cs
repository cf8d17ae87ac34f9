/*
 * Answers an app request with a JSON array of top-level industries for a choice list. Page_Load
 * requires username, phone_sn and page_sn, and asks CheckAppPagesn whether that combination may
 * use this page. Only on a result of 1 does it query crm_industry through get_frist_industry. That
 * helper builds the objects by string concatenation and trims the trailing comma with the
 * Left/Right helpers, and Page_Load then wraps the result in brackets.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DbConnNameSpace;
using CheckAppPagesnNamespace;

public class MIS_app_callback_get_crm_frist_industry_list_choose : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username, phone_sn, page_sn;
        username = Request["username"];
        phone_sn = Request["phone_sn"];
        page_sn = Request["page_sn"];

        // Appending "CS" makes null and empty both equal "CS", so a missing or blank parameter is
        // caught by one comparison.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error"); //提交过来的信息不完整
            return;//必须有,用户名 手机串号 页面标识号
        }

        CheckAppPagesn CheckAppPagesnClass = new CheckAppPagesn();
        int check_result;
        check_result = CheckAppPagesnClass.check_pagesn(username, phone_sn, page_sn);
        // Any result other than 1 ends the request with check_error.
        if (check_result == 1)
        {
            //此用户有此访问页面的权限
            //有权限则继续执行,并返回数据显示到ifram窗体中
        }
        else
        {
            Response.Write("check_error"); ////此用户无权限
            return;
        }

        string json_data = "";

        string frist_industry = get_frist_industry();
        json_data = frist_industry;

        // With no industry rows the helper returns "", so the reply is "[]".
        Response.Write("[" + json_data + "]");
    }


    //函数开始.
    private string get_frist_industry()
    {
        string Result = "";


        DbConn MyConn = new DbConn();
        string SqlStr;
        SqlStr = "select industry_all_code,industry from crm_industry where industry_level=1 order by industry_all_code";

        string json_data = "";
        DataSet ds = MyConn.GetDataSet(SqlStr, "menuTable");
        DataTable dtb = ds.Tables["menuTable"];
        if (dtb != null && dtb.Rows.Count > 0)
        {
            //加空行
            json_data += "{\"industry\":\"\",";
            json_data += "\"industry_all_code\":\"\"},";
            for (int i = 0; i < dtb.Rows.Count; i++)
            {
                string industry_code = dtb.Rows[i]["industry"].ToString();
                string industry = dtb.Rows[i]["industry_all_code"].ToString();

                // Values are URL-encoded, so the client must decode them; every object ends with a
                // comma, e.g. two rows give "{blank},{row1},{row2},".
                json_data += "{\"industry\":\"" + HttpUtility.UrlEncode(industry_code) + "\",";
                json_data += "\"industry_all_code\":\"" + HttpUtility.UrlEncode(industry) + "\"},";
            }
        }

        if (json_data + "CS" != "CS" && Left(json_data, 1) == ",")
        {
            json_data = Right(json_data, json_data.Length - 1);
        }

        // Drops that final comma so the objects form valid array elements.
        if (json_data + "CS" != "CS" && Right(json_data, 1) == ",")
        {
            json_data = Left(json_data, json_data.Length - 1);
        }

        if (json_data + "CS" != "CS")
        {
            Result = json_data;
        }


        return Result;
    }
//函数结束.


    //左取length位返回.
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            // Substring throws if length exceeds param.Length; the calls here pass at most the
            // string's length.
            result = param.Substring(0, length);
        }
        return result;
    }


    //右取length位返回.
    private string Right(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }
}
