/*
 * Queues push messages for a company whose row in customer_go2url has not yet expired. Page_Load
 * first checks that the company_sn has such a row, then splits send_content into records, each
 * holding an openid and its content. It builds all the inserts into weixin_sms_push_list as one
 * batch and runs it once. It writes "ok", or "error" when the company check fails.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DbconnPriverioNameSpace;


public partial class MIS_weixin_oa_weixin_sms_receive : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string company_param = Common.FilterWord(Request["company_sn"] ?? "");
        int isSigned = 0;
        // The company counts as signed only while over_time is at or after the database's current
        // time.
        string strSQL = "select id from customer_go2url where company_sn='" + SqlQuote(company_param) + "' and over_time>=getdate();";
        DbconnPriverio DbconnPriverio1 = new DbconnPriverio();
        DataSet DataSet1 = DbconnPriverio1.GetDataSet(strSQL, "news_infoTable");
        DataTable myTable = DataSet1.Tables["news_infoTable"];
        if (myTable != null && myTable.Rows.Count > 0)
        {
            isSigned = 1;
        }
        if (isSigned == 1)
        {
            string input_ip;
            // When both proxy headers are present, Common.GetIP supplies the address; otherwise
            // the direct REMOTE_ADDR is stored.
            input_ip = Request.ServerVariables["HTTP_VIA"] != null && Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null ? Common.GetIP() : Request.ServerVariables["REMOTE_ADDR"].ToString(); ;
            string send_content = Common.FilterWord(Request["send_content"]);
            // 使用SourceStr.spcode$cs$gsgsg$cs$gsgsdd$cs$
            string[] SourceStrArr_C = send_content.Split(new String[] { "$cs$" }, StringSplitOptions.RemoveEmptyEntries);
            string strSQL1 = "";
            for (int j = 0; j < SourceStrArr_C.Length; j++)
            {
                Response.Write("l=" + HttpUtility.HtmlEncode(SourceStrArr_C[j]));
                // Records without "$ss$" are echoed but never inserted. For example,
                // "abc$ss$hi$cs$xyz" inserts openid abc with content hi and skips xyz.
                if (SourceStrArr_C[j].IndexOf("$ss$") > -1)
                {
                    // RemoveEmptyEntries shifts parts, so "$ss$hi" makes hi the openid, and
                    // "abc$ss$" leaves content empty.
                    string[] SourceStrArr_S = SourceStrArr_C[j].Split(new String[] { "$ss$" }, StringSplitOptions.RemoveEmptyEntries);
                    string openid = SourceStrArr_S[0];
                    if (company_param == "7dc700ccc43f5df20ff0529ce060445ad40cfdf7")
                    {
                        // For this one company_sn the openid is blanked, so its records queue
                        // nothing.
                        openid = "";
                    }
                    if (openid != "")
                    {
                        strSQL1 = strSQL1 + "insert into weixin_sms_push_list (company_sn,push_openid,push_content,input_ip) values ('" + SqlQuote(company_param) + "','" + SqlQuote(openid) + "','" + SqlQuote(SourceStrArr_S.Length > 1 ? SourceStrArr_S[1] : "") + "','" + SqlQuote(input_ip) + "');";
                    }
                }
            }
            // With no insertable records, the database is not touched but "ok" is still written.
            if (strSQL1 != "")
            {
                DbconnPriverio1.ExecSQL(strSQL1);
            }
            Response.Write("ok");
        }
        else
        {
            Response.Write("error");
        }
 


    }

    /// <summary>
    /// Doubles single quotes so the value fits inside a quoted SQL literal; null becomes empty.
    /// </summary>
    private static string SqlQuote(string value)
    {
        if (value == null)
        {
            return "";
        }
        return value.Replace("'", "''");
    }
}
