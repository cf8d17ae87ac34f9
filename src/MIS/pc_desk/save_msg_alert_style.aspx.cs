/*
 * Reads or saves one per-user setting (info_code T100186 in all_personal_value) and writes a
 * plain-text reply. The request needs a user name and hardware id that GetVerifyUserHardware
 * confirms with 1. With those, an empty act_value reads the stored value, creating it as ",," when
 * absent, and a non-empty act_value updates it. The reply stays "save_error" unless a branch below
 * replaces it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class MIS_pc_desk_save_msg_alert_style : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string strResult = "save_error";
        FilterWordNameSpace.FilterWord getFilterWordobj = new FilterWordNameSpace.FilterWord();
        string user_name = getFilterWordobj.GetFilterWord(Request["tokenusername"] ?? ""); //可信用户名 
        string hardware = getFilterWordobj.GetFilterWord(Request["hardware"] ?? ""); //设备号，硬件号 
        string act_value = getFilterWordobj.GetFilterWord(Request["act_value"] ?? "");

        int iif_can_use_url = 0;
        // Appending "CS" and comparing to "CS" is true only for an empty string, so both values
        // must be non-empty and the name at most 25 characters.
        if (user_name + "CS" != "CS" && hardware + "CS" != "CS" && user_name.Length <= 25)
        {
            VerifyUserHardwareNamespace.VerifyUserHardware verifyUserHardwareobj = new VerifyUserHardwareNamespace.VerifyUserHardware();
            int verifyUserHardware = verifyUserHardwareobj.GetVerifyUserHardware(user_name, hardware);
            if (verifyUserHardware == 1)
            {
                iif_can_use_url = 1;
            }
        }
        if (iif_can_use_url == 1 && act_value + "CS" == "CS")
        {
            DbConnNameSpace.DbConn objdb = new DbConnNameSpace.DbConn();
            // Single quotes are doubled before splicing into the SQL text; only the first matching
            // row's T_value is returned.
            string sql = "SELECT id,T_value FROM all_personal_value WHERE info_code='T100186' and username='" + user_name.Replace("'", "''") + "'";
            DataSet ds = objdb.GetDataSet(sql, "user_infTable");
            DataTable dtData = ds.Tables["user_infTable"];
            if (dtData != null && dtData.Rows.Count > 0)
            {
                strResult = dtData.Rows[0]["T_value"].ToString();
            }
            else
            {
                // A missing row is created as ",," because the update branch changes only existing
                // rows.
                string ins_sql = "INSERT INTO all_personal_value(info_code,username,T_value) VALUES ('T100186','" + user_name.Replace("'", "''") + "',',,');";
                objdb.ExecSQL(ins_sql);
                strResult = ",,";
            }
        }
        // The act_value tests exclude each other, so at most one branch runs.
        if (iif_can_use_url == 1 && act_value + "CS" != "CS")
        {
            DbConnNameSpace.DbConn objdb = new DbConnNameSpace.DbConn();
            string insert_sql = "update all_personal_value set T_value='" + act_value.Replace("'", "''") + "' WHERE info_code='T100186' and username='" + user_name.Replace("'", "''") + "';";
            int iadd = objdb.ExecSQL(insert_sql);
            if (iadd == 0)
            {
                strResult = "send_sucess";
            }
        }
        Response.Write(strResult);
    }
}
