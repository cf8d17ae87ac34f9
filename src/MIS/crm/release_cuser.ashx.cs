/*
 * Returns claimed CRM clients to the unassigned pool once they have been inactive past a
 * configured number of days. Any request to this handler triggers it. Settings row 100307 holds
 * both the day limit and the last run time, so a release happens at most once per 24 hours.
 */
using System;
using System.Web;

public class release_cuser : IHttpHandler {
    protected HttpContext hc;

    public void ProcessRequest(HttpContext context) {
        hc = context;
        releaseCuser();
    }

    /// <summary>
    /// 释放超过天数的领取保护客户
    /// </summary>
    private void releaseCuser() {
        string days = "90";
        string sql = "";
        string tempdate = "";
        DbConnNameSpace.DbConn mydb = new DbConnNameSpace.DbConn();

        // info_content_2 holds the day limit and info_content_3 the last run time. Invalid values
        // fall back to 90 days and to one day ago.
        System.Data.DataTable dt = mydb.GetDataSet("select info_content_2,info_content_3 from all_around_information where interid='100307'", "arndt").Tables["arndt"];
        if (dt != null && dt.Rows.Count > 0) {
            days = dt.Rows[0]["info_content_2"].ToString();
            tempdate = dt.Rows[0]["info_content_3"].ToString();
        }
        if (!Common.IsNumeric(days)) { days = "90"; }
        // With that fallback, now minus yesterday gives Days = 1, so the release runs.
        if (!Common.IsDate(tempdate)) { tempdate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"); }


        //每24小时释放一次
        if ((DateTime.Now - Convert.ToDateTime(tempdate)).Days > 0) {
            // The run time is stamped first, so requests within the next 24 hours skip the
            // release.
            mydb.ExecSQL("update all_around_information set info_content_3=getdate() where interid='100307'");

            // A client qualifies when it has an owner and a status other than '3'. Its history,
            // record and plan dates must also be older than the limit, with a null date counted as
            // 2010-01-01.
            string selsql = "select distinct top 1000 a.c_flow_id FROM CRM_client a left OUTER JOIN CRM_records b ON a.c_flow_id = b.client_flow_id left OUTER JOIN CRM_recordsPlan c ON a.c_flow_id = c.client_flow_id where (a.client_status is null or a.client_status<>'3') and(datediff(d,case when a.history_time is null then '2010-01-01' else a.history_time end,getdate())>" + days + ") and (a.cUsername<>'' and a.cUsername is not null) and (b.client_flow_id is null or datediff(d,case when b.rDate is null then '2010-01-01' else b.rDate end,getdate())>" + days + ") and (c.client_flow_id is null or datediff(d,case when c.rDate is null then '2010-01-01' else c.rDate end,getdate())>" + days + ")";
            System.Data.DataTable dtclient = mydb.GetDataSet(selsql, "dt").Tables["dt"];
            if (dtclient != null && dtclient.Rows.Count > 0) {
                sql = "update crm_client set cUser_state='1',cUser='',cUsername='',client_protect_status='0' where c_flow_id in(" + selsql + ");";

                mydb.ExecSQL(sql);
                Common.InsertActionLog("CRM操作", "", "", "admin", "全局设置100307：超过" + days + "天自动释放客户领用，本次释放数为 " + dtclient.Rows.Count + " 。", "");
            }
        }
    }

    public bool IsReusable {
        get {
            return false;
        }
    }
}
