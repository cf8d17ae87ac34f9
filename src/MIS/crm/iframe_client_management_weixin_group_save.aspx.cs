/*
 * Handles a posted form that adds clients to a weixin group row. It reads the row ID from sort_id
 * and a comma-separated list of client flow IDs from add_client. Page_Load runs the user check,
 * then passes a non-empty ID to get_weixin_group. That method merges the new IDs into the row's
 * template_content and adds the row's sort_content_name to each listed client's weixin_group. Both
 * lists are stored as strings wrapped in leading and trailing commas.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_crm_iframe_client_management_weixin_group_save : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacyNameSpace.UserEfficacy UserEfficacys = new UserEfficacyNameSpace.UserEfficacy();
        UserEfficacys.GetUserEfficacy();

        /***** 获取返回数据 *****/
        string id = Request.Form["sort_id"];

        // Appending "CS" and comparing is true only when id is neither null nor empty.
        if (id + "CS" != "CS")
        {
            get_weixin_group(id);
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal; null is returned
    /// unchanged.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    private void get_weixin_group(string id)
    {
        HtmEndNameSpace.HtmEnd HtmEnds = new HtmEndNameSpace.HtmEnd();

        if (id + "CS" == "CS")
        {
            HtmEnds.GetHtmEnd("ID参数传入错误！");
        }
        if (id.Length > 20)
        {
            HtmEnds.GetHtmEnd("ID参数长度传入错误！");
        }

        DbConnNameSpace.DbConn DbConns = new DbConnNameSpace.DbConn();

        /***** 获取数据 *****/
        string AddClients = Request.Form["add_client"];
        // The raw copy is kept for splitting later, because AddClients is rewritten with the
        // stored list.
        string s_AddClients = Request.Form["add_client"];

        if (AddClients + "CS" != "CS")
        {
            string html = "";
            string menu_name = "";

            string sql = "select template_content,sort_content_name from priverio_base_inf where id='" + SqlText(id) + "'";
            DataSet ds = DbConns.GetDataSet(sql, "menuTable");
            DataTable dt = ds.Tables["menuTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                html = dt.Rows[0]["template_content"].ToString();
                menu_name = dt.Rows[0]["sort_content_name"].ToString();
            }

            if (html + "CS" != "CS")
            {
                // For example, ",A,B," plus "C,D" gives ",A,B,,C,D,", and the replaces below
                // collapse that to ",A,B,C,D,". IDs already in the list are not removed.
                AddClients = html + "," + AddClients + ",";

                if (AddClients.Length < 3)
                {
                    AddClients = "";
                }

                AddClients = AddClients.Replace(",,", ",");
                AddClients = AddClients.Replace(",,", ",");
            }
            else
            {
                // With no stored list, the new IDs are simply wrapped, so "C,D" becomes ",C,D,".
                AddClients = "," + AddClients + ",";
            }

            string upHtml = "update priverio_base_inf set template_content='" + SqlText(AddClients) + "' where id='" + SqlText(id) + "'";
            DbConns.ExecSQL(upHtml);

            var client_names = s_AddClients.Split(',');
            for (int i = 0; i < client_names.Length; i++)
            {
                string sql1 = "select weixin_group from CRM_client where c_flow_id='" + SqlText(client_names[i]) + "'";
                DataSet ds1 = DbConns.GetDataSet(sql1, "weixin_group_allTable");
                DataTable dt1 = ds1.Tables["weixin_group_allTable"];
                if (dt1 != null && dt1.Rows.Count > 0)
                {
                    string group = "";
                    group = dt1.Rows[0]["weixin_group"].ToString();
                    // Removing ",M," before appending keeps the group name once, at the end:
                    // ",M,X," becomes ",X," and then ",X,M,".
                    group = group.Replace("," + menu_name + ",", ",");
                    group = group + "," + menu_name + ",";

                    if (group.Length < 3)
                    {
                        group = "";
                    }

                    group = group.Replace(",,", ",");
                    group = group.Replace(",,", ",");

                    string update_str = "update CRM_client set weixin_group='" + SqlText(group) + "' where c_flow_id='"+ SqlText(client_names[i]) +"';";
                    // The update statement is echoed HTML-encoded into the response before it
                    // runs.
                    Response.Write(HttpUtility.HtmlEncode(update_str));

                    DbConns.ExecSQL(update_str);

                }

                

            }

            // The alert and redirect are written whenever add_client was non-empty, including when
            // no client row matched.
            Response.Write("<script type=\"text/javascript\" language=\"javascript\">");
            Response.Write("alert('添加成功！');");
            Response.Write("parent.location.href='client_management_weixin_group.aspx';");
            Response.Write("</script>");
        }
    }
}
