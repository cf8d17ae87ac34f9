/*
 * Returns up to ten messages exchanged between the verified requester and sendname as a
 * URL-encoded UTF-8 string. Each request value passes through GetFilterWord, then the requester is
 * checked against a hardware value, and rows are fetched newest first, optionally below a maxid
 * cursor. Each row's content is rewritten for display, and the rows are joined with "$:$" between
 * fields and "$|$" after each row. "error" is written when the checks fail or the query returns no
 * rows.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Caching;  
using System.Text;

public class MIS_pc_desk_get_10read_msg_content : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        FilterWordNameSpace.FilterWord _f = new FilterWordNameSpace.FilterWord();
        string maxid = _f.GetFilterWord(Request["maxid"] ?? "");
        string sendname = _f.GetFilterWord(Request["sendname"] ?? "");
        string tokenusername = _f.GetFilterWord(Request["tokenusername"] ?? "");
        string hardware    = _f.GetFilterWord(Request["hardware"] ?? "");
        // This stays "error" unless at least one row is found; it is then reset to empty and built
        // up row by row.
        string flag = "error";

        // Appending "CS" and comparing treats both null and empty as missing, and the requester
        // name must also be at most 25 characters long.
        if ((tokenusername+"CS" != "CS") && (hardware+"CS" != "CS") && (tokenusername.Length<=25))
        {
            VerifyUserHardwareNamespace.VerifyUserHardware _vuh = new VerifyUserHardwareNamespace.VerifyUserHardware();
            int verifyFlag = _vuh.GetVerifyUserHardware(tokenusername, hardware);

            if (verifyFlag == 1)
            {
                DbConnNameSpace.DbConn _mc = new DbConnNameSpace.DbConn();
                if (maxid != "")
                {
                    long maxidValue;
                    // A non-numeric maxid becomes 0, so the clause id<0 is still added rather than
                    // dropped.
                    if (!long.TryParse(maxid, out maxidValue))
                    {
                        maxidValue = 0;
                    }
                    // maxid now holds a SQL fragment, but it stays non-empty, which later picks
                    // the order in which rows are joined.
                    maxid = " AND (id<" + maxidValue + ")";
                }

                // Single quotes are doubled so the values stay inside the quoted literals of the
                // query text.
                string sqlSendname = sendname.Replace("'", "''");
                string sqlTokenusername = tokenusername.Replace("'", "''");
                // Matches messages received by the requester (PCReadFlag 1, Receiver_Flag 0) or
                // sent by them (Sender_Flag 0), limited to meeting_id 'both'.
                string str = "SELECT top 10 id, Send, DateAndTime, [Content] FROM msg WHERE ((Send = '" + sqlSendname + "' AND Receive = '" + sqlTokenusername + "' AND PCReadFlag = 1 AND Receiver_Flag = 0) or (Send = '" + sqlTokenusername + "' AND Receive = '" + sqlSendname + "' AND Sender_Flag = 0)) AND (meeting_id = 'both')" + maxid + " order by Id desc";
                DataSet ds = _mc.GetDataSet(str, "user_infTable");
                DataTable dt_temp = ds.Tables["user_infTable"];

                int dt_temp_row = dt_temp.Rows.Count;
                if (dt_temp != null && dt_temp_row > 0)
                {
                    flag = "";
                    for (int i = 0; i < dt_temp_row; i++)
                    {
                        string _content = dt_temp.Rows[i]["Content"].ToString();
                        string _id = dt_temp.Rows[i]["id"].ToString();
                        string _send = dt_temp.Rows[i]["Send"].ToString();
                        if (_content+"CS"!="CS")
                        {
                            //处理Content中的IMG
                            _content = _content.Replace("IMG", "img");
                            // After this, every < exists only in marker form, so the replacements
                            // below search for marker-prefixed text.
                            _content = _content.Replace("<", "＆￥7￥＆");
                            _content = _content.Replace("max＆￥17￥＆width:98＆￥3￥＆", "max＆￥17￥＆width:400px");
                            // Content with an img gets a leading anchor whose id is mypopup_ plus
                            // the row id, and each img gains an open_win(this.src, id) click
                            // handler.
                            if (_content.IndexOf("＆￥7￥＆img") > -1)
                            {
                                _content = "＆￥7￥＆a id=＆￥12￥＆mypopup_" + _id + "＆￥12￥＆ href=＆￥12￥＆＆￥12￥＆ style=＆￥12￥＆display:none;＆￥12￥＆ target=＆￥12￥＆_blank＆￥12￥＆＆￥6￥＆＆￥7￥＆＆￥16￥＆a＆￥6￥＆" + _content.Replace("＆￥7￥＆img", "＆￥7￥＆img onclick=＆￥12￥＆open_win(this.src," + _id + ");＆￥12￥＆");
                            }

                            // Only messages from the other party have their P2P file-received
                            // notice rewritten with an icon and grey text.
                            if (tokenusername != _send)
                            {
                                _content = _content.Replace("已成功接收P2P方式发送的文件：＆￥7￥＆div", "＆￥7￥＆img src=＆￥12￥＆/mis/images/jalnevik12.png＆￥12￥＆ align=＆￥12￥＆absmiddle＆￥12￥＆ style=＆￥12￥＆border:none;padding-right:3px;cursor:default;＆￥12￥＆＆￥6￥＆＆￥7￥＆font color=＆￥12￥＆#808080＆￥12￥＆＆￥6￥＆已成功接收P2P方式发送的文件＆￥7￥＆/font＆￥6￥＆＆￥7￥＆div style=＆￥12￥＆display:none;＆￥12￥＆");
                            }
                        }
                        // With a cursor, rows are appended in descending id order. Without one,
                        // each row is prepended, so ids 30, 29, 28 come out as 28, 29, 30.
                        if (maxid != "")
                        {
                            flag = flag + dt_temp.Rows[i]["Send"].ToString() + "$:$" + dt_temp.Rows[i]["DateAndTime"].ToString() + "$:$" + _content + "$:$" + dt_temp.Rows[i]["id"].ToString() + "$|$";
                        }
                        else
                        {
                            flag = dt_temp.Rows[i]["Send"].ToString() + "$:$" + dt_temp.Rows[i]["DateAndTime"].ToString() + "$:$" + _content + "$:$" + dt_temp.Rows[i]["id"].ToString() + "$|$" + flag;
                        }

                    }

                }
            }
        }
        Response.Write(HttpUtility.UrlEncode(flag, System.Text.Encoding.UTF8));
    }
}
