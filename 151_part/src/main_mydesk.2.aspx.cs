using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;


public partial class MIS_app_msg_main_mydesk : PageBase
{
    public string send_content = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // The date is formatted as yyyy-MM-dd so it matches pat_date text exactly; any other
        // format finds no row and falls into the else branch.
        string sql = "select state from mis_data_state where kind=1 and code='" + SqlText(user_loginname) + "' and pat_date='" + DateTime.Today.ToString("yyyy-MM-dd") + "'";
        DataSet ds = ConnectSql.GetTab(sql);
        if (ds.Tables[0].Rows.Count > 0)
        {
            // A state of "0" is treated the same as having no status row at all: both mean today's
            // report is not yet submitted, so the task list is shown.
            if (ds.Tables[0].Rows[0]["state"].ToString() == "0")
            {
                //今天还没有提交
                int count = 0;
                string sqlq = "select a.title as title from mis_app_send a left join mis_work_send b on a.xid=b.tid where b.end_state=0 and b.affect_kind=0 and b.affect_code='" + SqlText(user_loginname) + "' and b.enabled=1 order by am_time desc";
                DataSet dsq = ConnectSql.GetTab(sqlq);
                if (dsq.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsq.Tables[0].Rows.Count; i++)
                    {
                        // At most five titles are listed: count runs 0..4, so the sixth row breaks
                        // out. With 8 open tasks, items 1 to 5 appear.
                        if (count > 4)
                        { break; }
                        else
                        {
                            // The heading is written only when the first row exists, so an empty
                            // result leaves send_content as "" and the panel shows nothing.
                            if (i == 0)
                            {
                                send_content += "<div style=\"border: 1px solid rgb(170, 238, 238);height:30px;width:98px;line-height:30px;text-align:center;font-weight:bold;text-decoration:underline;\">派发任务</div>";
                            }

                            // Titles are HTML-encoded because send_content is written raw into the
                            // page with <%= %>.
                            send_content += "<div style=\"float:left;height:27px;line-height:27px;width:100%;text-align:left;text-indent:60px;font-size:18px;\">" + (count + 1).ToString() + " . &nbsp; &nbsp; &nbsp; &nbsp;" + HttpUtility.HtmlEncode(dsq.Tables[0].Rows[i]["title"].ToString()) + "</div>";
                            count++;

                        }
                    }
                }
            }
        }
        else
        {
            //今天还没有提交
            int count = 0;
            string sqlq = "select a.title as title from mis_app_send a left join mis_work_send b on a.xid=b.tid where b.end_state=0 and b.affect_kind=0 and b.affect_code='" + SqlText(user_loginname) + "' and b.enabled=1 order by am_time desc";
            DataSet dsq = ConnectSql.GetTab(sqlq);
            if (dsq.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsq.Tables[0].Rows.Count; i++)
                {
                    if (count > 4)
                    { break; }
                    else
                    {
                        if (i == 0)
                        {
                            send_content += "<div style=\"border: 1px solid rgb(170, 238, 238);height:30px;width:98px;line-height:30px;text-align:center;font-weight:bold;text-decoration:underline;\">派发任务</div>";
                        }

                        send_content += "<div style=\"float:left;height:27px;line-height:27px;width:100%;text-align:left;text-indent:60px;font-size:18px;\">" + (count + 1).ToString() + " . &nbsp; &nbsp; &nbsp; &nbsp;" + HttpUtility.HtmlEncode(dsq.Tables[0].Rows[i]["title"].ToString()) + "</div>";
                        count++;

                    }
                }
            }


        }



    }

    private static string SqlText(string value)
    {
        // Doubling single quotes keeps the login name inside its SQL string literal; null becomes
        // "" so the concatenation never fails.
        return value == null ? "" : value.Replace("'", "''");
    }
}
