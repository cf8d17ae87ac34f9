/*
 * Rejects a pending general form edit request: finds the first state-0 row for the requested
 * out_order_id, sets it to state 2, logs the rejection and redirects to the workflow list, or
 * redirects with a not-found message.
 */
using System;
using System.Data;

public partial class mis_workflow_management_general_formedit_audit_reject : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();
        ue.GetUserEfficacy();
        
        string out_order_id = Request["out_order_id"] ?? "";
        out_order_id = Common.getCheckValue("out_order_id", out_order_id, "text", 255, 1);
        
        string editId = "";
        string editOrderId = "";
        
        DbConnNameSpace.DbConn dbc = new DbConnNameSpace.DbConn();
        // Quotes are doubled before being embedded in the SQL; only state-0 rows match, so a
        // request already set to 2 is not found again.
        DataTable dt = dbc.GetDataSet("select top 1 id, edit_order_id from general_formedit_main where out_order_id='" + (out_order_id ?? "").Replace("'", "''") + "' and state=0", "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            editId = dt.Rows[0]["id"].ToString();
            editOrderId = dt.Rows[0]["edit_order_id"].ToString();
            
            // Updating by id changes only the selected row, even if several pending rows share
            // this out_order_id.
            dbc.ExecSQL("update general_formedit_main set state=2 where id='" + editId.Replace("'", "''") + "';");
            
            Common.InsertActionLog("通用表单修改", out_order_id, editOrderId, "admin", "修改单据" + editOrderId + "的申请已驳回", "");
            Common.AlertUrl("审核成功！", "/mis/workflow_management/workflow_list.asp?zysp_flow_code=ZYSP-GFE");
        }
        else
        {
            Common.AlertUrl("系统未找到待审申请单，可能已审核完成或被删除。", "/mis/workflow_management/workflow_list.asp?zysp_flow_code=ZYSP-GFE");
        }
    }
}
