/*
 * Completes a WeChat web sign-in redirect. It reads the code and state query values, trades the
 * code for an openid using account settings stored in the database, and then redirects to
 * Quavovex_login_client.aspx with a target page chosen from the tail of state. get_openid fills
 * the now_openid, AppID, AppSecret and Muban fields, and Page_Load reads now_openid when it builds
 * the redirect. Any failure writes a message and ends the response instead of redirecting.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using WeixinfuwuNameSpace;

public class MIS_weixin_oa_QuavovexWeixinRedirectUrlGo : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected string slide_li = "";
    protected string slide_pic = "";
    protected string product_sort_pic = "";
    protected string AppID = "";
    protected string AppSecret = "";
    protected string Muban = "";

    protected string now_openid = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        int check_flag = 0;
        string code = Request.QueryString["code"] ?? "";
        string state = Request.QueryString["state"] ?? "";

        Response.Write("code。" + HttpUtility.HtmlEncode(code) + HttpUtility.HtmlEncode(state) + "<br>");

        // The (x + "CS") != "CS" test is true only for a non-empty string, so both code and state
        // must be present; otherwise check_flag is 1 and the openid message is written.
        if ( ((code + "CS") != "CS") && ((state + "CS") != "CS")  ) {
            check_flag = get_openid(code, state);
        }
        else {
            check_flag = 1;
        }

        // Only 0 means success; get_openid returns 2 to 5 for different failures, and every
        // non-zero value reaches the same error branch below.
        if (check_flag == 0) {
            string goname1 = "";
            string goname2 = "";

            // The test is true only when state has at least 9 characters, so the Right call asks
            // for at least one character. The value is split at offset 8: goname1 is forwarded as
            // the state parameter and goname2 selects the target page. A shorter state leaves
            // goname2 empty, so it falls through to the gomenu message.
            if ( (state + "CS").Length > 10 ) {
                goname1 = Common.Left(state, 8);
                goname2 = Common.Right(state, state.Length - 8);
            }

            //处理新消息跳转
            if (goname2 == "weixin_news_redirect") {
                Response.Redirect("Quavovex_login_client.aspx?curpg=index_newmsg&now_openid=" + now_openid + "&state=" + goname1);
                return;
            }
            //处理我的桌面跳转
            else if (goname2 == "weixin_mydesk_redirect")
            {
                Response.Redirect("Quavovex_login_client.aspx?curpg=index_mydesk&now_openid=" + now_openid + "&state=" + goname1);
                return;
            }
            //处理聊天室跳转
            else if (goname2 == "weixin_chat_redirect")
            {
                Response.Redirect("Quavovex_login_client.aspx?curpg=index_chatlist&now_openid=" + now_openid + "&state=" + goname1);
                return;
            }
            //处理绑定设置跳转
            else if (goname2 == "weixin_setup_redirect")
            {
                Response.Redirect("Quavovex_login_client.aspx?curpg=index_setting&now_openid=" + now_openid + "&state=" + goname1);
                return;
            }
            //处理邮件跳转
            else if (goname2 == "weixin_email_redirect")
            {
                Response.Redirect("Quavovex_login_client.aspx?curpg=index_setting&now_openid=" + now_openid + "&state=" + goname1);
                return;
            }
            else {
                // Reached for an unrecognized suffix or a state that was too short to split.
                Response.Write("gomenu参数无法获取。");
                Response.End();
                return;
            }
        }
        else {
            Response.Write("openid参数无法获取。" + HttpUtility.HtmlEncode(code) + HttpUtility.HtmlEncode(state));
            Response.End();
            return;
        }
    }
    

    //获取openid信息
    private int get_openid(string code, string state)
    {
        int temp_flag = 0;

        WeixinfuwuNameSpace.Weixinfuwu wfw = new WeixinfuwuNameSpace.Weixinfuwu();
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();

        //查找公众号设置信息
        String strSql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";
        // Only the first row of the fixed interid lookup is used.
        DataSet ds = conn.GetDataSet(strSql, "msgTable");
        DataTable msgTable = ds.Tables["msgTable"];

        if (msgTable != null && msgTable.Rows.Count > 0) {
            string product_unit_0 = msgTable.Rows[0]["info_content_0"].ToString();

            if ((product_unit_0 + "CS") != "CS") {
                string s = product_unit_0;
                // The stored setting holds "@@"-separated fields in the order AppID, AppSecret,
                // Muban; IgnoreCase has no effect on this pattern.
                string[] ls_str = System.Text.RegularExpressions.Regex.Split(s, "@@", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                AppID = ls_str[0];
                AppSecret = ls_str[1];
                Muban = ls_str[2];

                if (((AppID + "CS") != "CS") && ((AppSecret + "CS") != "CS")) {
                    // An empty openid from the code exchange is reported as 5.
                    now_openid = wfw.GetWebOpenid(AppID, AppSecret, code);

                    if ((now_openid + "CS") == "CS") {
                        //无法获取到openid
                        temp_flag = 5;
                    }
                }
                else {
                    //公众号app_id或app_secret为空
                    temp_flag = 4;
                }
            }
            else {
                //公众号设置参数为空
                temp_flag = 3;
            }
        }
        else {
            //公众号设置未定义
            temp_flag = 2;
        }

        // 0 success, 2 no settings row, 3 empty setting, 4 empty AppID or AppSecret, 5 no openid
        // returned.
        return temp_flag;
    }

}
