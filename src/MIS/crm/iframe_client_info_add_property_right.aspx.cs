/*
 * Fills property-right fields on the parent page from a database record by writing a script into
 * this iframe's response. Page_Load reads property_right_code from the query string, reports an
 * error through HtmEnd when it is null or empty, and then passes it to get_contact_inf. That
 * method selects rows with that flow id and property_right_status 1. If any rows come back, it
 * emits JavaScript that sets the parent's type and remark inputs and the nested rich-editor body
 * from the first row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_crm_iframe_client_info_add_property_right : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacyNameSpace.UserEfficacy Efficacy = new UserEfficacyNameSpace.UserEfficacy();
        Efficacy.GetUserEfficacy();

        string property_right_code = Request.QueryString["property_right_code"];
        
        HtmEndNameSpace.HtmEnd my_HtmEnd = new HtmEndNameSpace.HtmEnd();

        // Appending "CS" makes null and "" both compare equal to "CS", so either value goes to the
        // error branch; for example, "A1" gives "A1CS" and passes.
        if ((property_right_code + "CS") == "CS")
        {
            my_HtmEnd.GetHtmEnd("知识产权参数传入错误！");
        }

        get_contact_inf(property_right_code);
    }

    private void get_contact_inf(string property_right_code)
    {
        //获得客户信息
        string sqlselect;
        // Doubling single quotes keeps the code inside the SQL literal, and a null code becomes an
        // empty string.
        sqlselect = "select * from crm_client_property_right_inf where property_right_flow_id='" + (property_right_code ?? "").Replace("'", "''") + "' and property_right_status=1";

        DbConnNameSpace.DbConn my_DbConn = new DbConnNameSpace.DbConn();
        DataSet myDataSet = my_DbConn.GetDataSet(sqlselect, "menuTable");
        DataTable myTable = myDataSet.Tables["menuTable"];

        //加入数据
        if (myTable != null && myTable.Rows.Count > 0)
        {
            Response.Write("<script type=\"text/javascript\" language=\"javascript\">");
            // Only the first row is used, and JavaScriptStringEncode escapes each value so it
            // stays inside the single-quoted JS string.
            Response.Write("parent.document.getElementById('property_right_type').value='" + HttpUtility.JavaScriptStringEncode(myTable.Rows[0]["property_right_type"].ToString()) + "';");
            Response.Write("parent.document.getElementById('property_right_remark').value='" + HttpUtility.JavaScriptStringEncode(myTable.Rows[0]["property_right_remark"].ToString()) + "';");
            // Clearing the editor body first means the append on the next line replaces the
            // content rather than adding to it.
            Response.Write("parent.document.getElementById('richedit_property_right_pic_1').contentWindow.document.getElementById('oblog_Composition').contentWindow.document.body.innerHTML='';");
            Response.Write("parent.document.getElementById('richedit_property_right_pic_1').contentWindow.document.getElementById('oblog_Composition').contentWindow.document.body.innerHTML=parent.document.getElementById('richedit_property_right_pic_1').contentWindow.document.getElementById('oblog_Composition').contentWindow.document.body.innerHTML+'" + HttpUtility.JavaScriptStringEncode(myTable.Rows[0]["property_right_pic_1"].ToString()) + "';");
            Response.Write("</script>");
        }
    }
}
