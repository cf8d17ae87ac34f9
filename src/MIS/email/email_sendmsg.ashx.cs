/*
 * Drains a message queue table on each request: reads all queued rows, clears the table, then
 * emails each row and echoes its HTML-encoded title.
 */
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public class email_sendmsg : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        DbConnNameSpace.DbConn dbcon = new DbConnNameSpace.DbConn();
        string strsql = "select * from hm_sms_push_list";
        DataTable dt = dbcon.GetDataSet(strsql, "dt").Tables["dt"];
        // A missing or empty queue sends nothing and returns an empty response.
        if (dt != null && dt.Rows.Count > 0)
        {
            //删除明细
            dbcon.ExecSQL("delete from hm_sms_push_list");

  
            
            // The rows are already held in dt, so the loop still sees them after the table is
            // cleared.
            send_msg_Namespace.send_msg sendmsg = new send_msg_Namespace.send_msg();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string title = dt.Rows[i]["msg_title"].ToString();
                string content = dt.Rows[i]["msg_content"].ToString();
                string username = dt.Rows[i]["rec_username_list"].ToString();

                // Titles are written back to back with no separator.
                context.Response.Write(HttpUtility.HtmlEncode(title));
                sendmsg.Send_mail(username, title, content);
            }
        }
    }

    public bool IsReusable
    {
        get
        {
            // False gives each request its own handler instance.
            return false;
        }
    }
}
