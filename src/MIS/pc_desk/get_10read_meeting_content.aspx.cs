/*
 * Returns up to ten messages of one meeting for a user as a URL-encoded text reply. Page_Load
 * filters the request values and requires a non-empty token user of at most 25 characters and a
 * non-empty hardware value. VerifyUserHardware must also return 1 for them. It then queries msg
 * joined with userinf and flattens each row into one delimited record. The maxid value both
 * narrows the query to older ids and decides the order of the records. If any check fails, or no
 * row is found, the reply is the word error.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;

public partial class MIS_pc_desk_get_10read_meeting_content : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        FilterWordNameSpace.FilterWord FilterWordOBJ = new FilterWordNameSpace.FilterWord();

        String maxid = FilterWordOBJ.GetFilterWord(Request["maxid"] ?? "");
        String meeting_id = FilterWordOBJ.GetFilterWord(Request["meeting_id"] ?? "");
        String tokenusername = FilterWordOBJ.GetFilterWord(Request["tokenusername"] ?? "");
        String hardware = FilterWordOBJ.GetFilterWord(Request["hardware"] ?? "");
        String results = "error";
        String tempresults = "";

        //為tokenusername,hardware加設條件式 傳送的Ajax參數若為空字串 tokenusername 得到的值會是 "CS" 文字
        if ((tokenusername + "CS" != "CS") && (hardware + "CS" != "CS") && tokenusername.Length <= 25)
        {

            VerifyUserHardwareNamespace.VerifyUserHardware VerifyUserHardwareOBJ = new VerifyUserHardwareNamespace.VerifyUserHardware();
            Int32 VerifyResult = VerifyUserHardwareOBJ.GetVerifyUserHardware(tokenusername, hardware);

            if (VerifyResult == 1)
            {

                DataSet data = new DataSet();
                DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();

                // maxid is reused here. A number becomes an id filter, so "120" gives " AND
                // (msg.id<120)". Text that does not parse gives " AND (1=0)", so no row matches
                // and the reply stays error.
                if (maxid != "")
                {
                    Int64 maxidValue;
                    if (Int64.TryParse(maxid, out maxidValue))
                    {
                        maxid = " AND (msg.id<" + maxidValue + ")";
                    }
                    else
                    {
                        maxid = " AND (1=0)";
                    }
                }


                // The reader list is matched as ",name,", so a name only matches a whole
                // comma-bounded entry. Quotes in both spliced values are doubled first.
                String sqlstr = "SELECT top 10 msg.id, msg.Send, userinf.name, userinf.inner_id, msg.DateAndTime, msg.[Content] FROM msg " +
                                "LEFT OUTER JOIN userinf ON msg.Send = userinf.username " +
                                "WHERE msg.meeting_PC_reader like '%," + tokenusername.Replace("'", "''") + ",%' AND msg.meeting_id = '" + meeting_id.Replace("'", "''") + "'" + maxid +
                                " order by msg.Id desc";

                data = db.GetDataSet(sqlstr, "user_infTable");
                DataTable user_infTable = data.Tables["user_infTable"];
                Int32 num = user_infTable.Rows.Count;

                if (user_infTable != null && num > 0)
                {
                    // results is cleared only here, so a query with no rows keeps error.
                    results = "";

                    for (Int32 i = 0; i < num; i++)
                    {
                        //將卷動的訊息置下
                        String funoutput = user_infTable.Rows[i]["Content"].ToString();
                        String PatchId = user_infTable.Rows[i]["id"].ToString();

                        // Appending "CS" and comparing with "CS" works as a non-empty test, so
                        // empty content skips the rewriting.
                        if (funoutput + "CS" != "CS")
                        {
                            //避免客戶端輸入非圖檔路徑可能帶有惡意指令碼,把所有圖檔的路徑大小都改寫為 400px 寬度
                            funoutput = funoutput.Replace("IMG", "img");
                            // Every "<" becomes a placeholder token, so the width rewrite and the
                            // img checks below must match placeholder text, not raw tags.
                            funoutput = funoutput.Replace("<", "＆￥7￥＆");
                            funoutput = funoutput.Replace("max＆￥17￥＆width:98＆￥3￥＆", "max＆￥17￥＆width:400px");

                            // Content with an image gets a hidden anchor in front, with id
                            // mypopup_ plus the message id. Each img gets an onclick that calls
                            // open_win with its src and the message id.
                            if (funoutput.IndexOf("＆￥7￥＆img") > -1)
                            {
                                funoutput = "＆￥7￥＆a id=＆￥12￥＆mypopup_" + PatchId + "＆￥12￥＆ href=＆￥12￥＆＆￥12￥＆ style=＆￥12￥＆display:none;＆￥12￥＆ target=＆￥12￥＆_blank＆￥12￥＆＆￥6￥＆＆￥7￥＆＆￥16￥＆a＆￥6￥＆" +
                                            funoutput.Replace("＆￥7￥＆img", "＆￥7￥＆img onclick=＆￥12￥＆open_win(this.src," + PatchId + ");＆￥12￥＆");
                            }
                        }

                        // Fields are joined by $-$ and $:$, and each record ends with $|$.
                        tempresults = user_infTable.Rows[i]["Send"].ToString() + "$-$" + user_infTable.Rows[i]["name"].ToString() + "$-$" +
                                      user_infTable.Rows[i]["inner_id"].ToString() + "$:$" + user_infTable.Rows[i]["DateAndTime"].ToString() +
                                      "$:$" + funoutput + "$:$" + PatchId + "$|$";

                        //網頁開啟後沿右方伸長則是往下新增的內容
                        if (maxid != "")
                        {
                            // Rows arrive newest first. Without maxid each record is prepended, so
                            // ids 50, 49, 48 leave the reply ordered 48, 49, 50. A maxid page
                            // keeps the order 50, 49, 48.
                            results = results + tempresults;
                        }
                        else
                        {
                            results = tempresults + results;
                        }

                    }


                }

            }
        }


        // The reply is URL-encoded as UTF-8, whether it holds records or error.
        Response.Write(HttpUtility.UrlEncode(results, System.Text.Encoding.UTF8));


    }
}
