using System;
using System.Data.SqlClient;

public class MIS_app_msg_worker_birthday_list : System.Web.UI.Page
{
    /// <summary>
    /// Each page load writes a fixed notice into the response and nothing else.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write("页面已停用");
    }
}
