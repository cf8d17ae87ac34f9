/*
 * Records that a file sent peer-to-peer was received, as a chat message from the token user to the
 * named receiver. Page_Load reads the request and filters the names and hardware ID. It
 * URL-decodes the display names and content as GB2312, checks the login, and rejects empty
 * content. It then calls save_msg, which reads the fields Page_Load filled, so it must run after
 * them. The response body is "info_error", "send_error" or save_msg's result.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

using DbConnNameSpace;
using VerifyUserHardwareNamespace;
using FilterWordNameSpace;
/// <summary>
/// 保存聊天信息
/// </summary>
public partial class MIS_pc_desk_save_chat_msg_p2p_file : System.Web.UI.Page
{
    protected string user_username = "";
    protected string user_name = "";
    protected string chat_username = "";
    protected string chat_user_name = "";
    protected string send_msg_content = "";

    protected string unique_code = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        FilterWord an = new FilterWord();
        string sendname = an.GetFilterWord(Request["sendname"] ?? "");
        string tokenusername = an.GetFilterWord(Request["tokenusername"] ?? "");
        string hardware = an.GetFilterWord(Request["hardware"] ?? "");

        unique_code = an.GetFilterWord((Request["unique_code"] ?? ""));

        send_msg_content = Request["send_msg_content"] ?? "";
        user_username = tokenusername;
        chat_username = sendname;
        user_name = Request["user_name"] ?? "";
        chat_user_name = Request["chat_user_name"] ?? "";
        user_name = System.Web.HttpUtility.UrlDecode(user_name, System.Text.Encoding.GetEncoding("GB2312"));
        chat_user_name = System.Web.HttpUtility.UrlDecode(chat_user_name, System.Text.Encoding.GetEncoding("GB2312"));

        //验证该用户是否有登录
        int verify_suc = 0;
        // Appending "CS" and comparing with "CS" is true only for a non-empty string; if either
        // value is empty or the username exceeds 25 characters, verify_suc stays 0 and the request
        // ends with info_error.
        if ((tokenusername + "CS" != "CS") && (hardware + "CS") != "CS" && tokenusername.Length <= 25)
        {
            VerifyUserHardware vuh = new VerifyUserHardware();
            verify_suc = vuh.GetVerifyUserHardware(tokenusername, hardware);
        }
        if (verify_suc != 1)//验证用户登陆失败
        {
            // Response.End stops the request here, so later steps never run for an unverified
            // user.
            Response.Write("info_error"); Response.End();
        }

        if ((send_msg_content + "CS") != "CS")
        {
            send_msg_content = System.Web.HttpUtility.UrlDecode(send_msg_content, System.Text.Encoding.GetEncoding("GB2312"));
        }

        // Content is checked again after decoding, so only non-empty decoded text reaches
        // save_msg.
        if (send_msg_content + "CS" == "CS")
        {
            Response.Write("send_error"); Response.End();
        }

        string save_flag = save_msg();
        Response.Write(save_flag);
    }

    /// <summary>
    /// 保存聊天记录信息
    /// </summary>
    private string save_msg()
    {
        string savemsg_flag = "send_error";

        if ((send_msg_content + "CS") == "CS")//发送内容为空
        {
            savemsg_flag = "send_sucess";
        }
        else
        {
            DbConn Dc = new DbConn();
            // Single quotes are doubled so each value stays inside its quoted SQL literal.
            string safe_user_username = user_username.Replace("'", "''");
            string safe_chat_username = chat_username.Replace("'", "''");
            string safe_send_msg_content = send_msg_content.Replace("'", "''");
            // The stored content is the received text after a fixed prefix; ReadFlag starts at 0
            // and unique_code is saved as empty.
            string sql_insert = "insert into msg (Send,Receive,content,ReadFlag,unique_code) values ('"
                                + safe_user_username + "','" + safe_chat_username + "','已成功接收P2P方式发送的文件：" + safe_send_msg_content + "',0,'');";
            string sql_updateuserinf = "update userinf set new_msg=1,pc_new_msg=1,app_new_msg=1 where username='" + safe_chat_username + "';";
            int result = Dc.ExecSQL(sql_insert + sql_updateuserinf);

            // Success is reported only when ExecSQL returns 0 for the combined insert and update
            // batch.
            if (result == 0)
            {
                savemsg_flag = "send_sucess";
            }
        }
        return savemsg_flag;
    }

}
