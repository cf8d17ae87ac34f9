/*
 * Prepares the add-contact page. It checks which login cookie is present and stops with an error
 * code when the matching check returns a positive value or neither cookie exists. It then fills
 * page fields with the user name and phone serial. When the cid parameter matches a CRM_client
 * row, it also fills in that client's id, owner, flow id and company name.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data.SqlClient;

public partial class MIS_mb_app_crm_contact_add_content : System.Web.UI.Page, IRequiresSessionState 
{
    protected void Page_Load(object sender, EventArgs e)
    {

        //检验cookie
        if (Common.GetCookie("oabusywxopenid") + "CS" != "CS")
        {
            int limitexeite = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
            if (limitexeite > 0)
            {
                Response.Write("info_error_wxoa");
                Response.End();
            }
        }
        else if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS")
        {
            int limitexeite = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
            if (limitexeite > 0)
            {
                Response.Write("info_error_app_dqxxt");
                Response.End();
            }
        }
        else
        {
            // Neither cookie is set. Response.End stops the page, so the fields below are never
            // filled.
            Response.Write("info_error");
            Response.End();
        }

        //系统参数
        String uniqueid = Common.GetCookie("oabusyusername");
        username.Value = uniqueid;
        String phone_sn = Common.GetCookie("oabusyphonesn"); 
        // Falls back to the user name when no phone serial cookie is set.
        if (phone_sn + "CS" == "CS") phone_sn = uniqueid;
        this.phone_sn.Value = phone_sn;

        frm = Request["frm"] ?? "";
        //来源客户
        String cid = Common.getReqValue("cid", "text", 100, 0);
        if (cid + "CS" != "CS")
        {
            DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
            DataTable dtb_cid = db.GetDataSet("select top 1 cid,c_flow_id,c_own_id,cCompany from CRM_client where cid='" + cid.Replace("'", "''") + "'", "dt").Tables["dt"];
            // With no matching client, the client fields keep their markup defaults.
            if (dtb_cid != null && dtb_cid.Rows.Count > 0)
            {
                this.cid.Value = dtb_cid.Rows[0]["cid"].ToString();
                own_id.Value = dtb_cid.Rows[0]["c_own_id"].ToString();
                belong_client_flow_id.Value = dtb_cid.Rows[0]["c_flow_id"].ToString();
                belong_client_name.Value = dtb_cid.Rows[0]["cCompany"].ToString();
            }
        }
    }
    protected String frm = "";
}
