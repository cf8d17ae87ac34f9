/*
 * Creates a multi-person group meeting from a posted member list, or, when sub is "yes", removes
 * the listed members and posts a notice. Page_Load reads meeting_id and username from the request,
 * then checkCookie overwrites username with the cookie value and can end the response.
 * get_user_info then fills user_name and user_dept, which create_chat_group writes into the
 * organizer row and the notice text. Only a request with save equal to "yes" reaches
 * create_chat_group, and the response ends right after it, so the client gets only its plain-text
 * result.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class MIS_weixin_oa_chat_group_add : System.Web.UI.Page
{
    /// <summary>
    /// Starts as the query value but is replaced by the cookie value in checkCookie, so every later
    /// query uses the cookie user.
    /// </summary>
    protected string username = "";
    protected string meeting_id = "";
    /// <summary>
    /// Stay empty when get_user_info finds no row, and are then stored as empty strings.
    /// </summary>
    protected string user_name = "";
    protected string user_dept = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        meeting_id = Request["meeting_id"] == null ? "" : Request["meeting_id"];
        username = Request["username"] == null ? "" : Request["username"];

        this.checkCookie();

        // checkCookie has already run, so this looks up the cookie user rather than the query
        // parameter.
        get_user_info(username); //获取当前用户姓名

        // Appending "CS" to both sides makes a missing parameter compare as "CS" instead of
        // throwing; only save=yes matches.
        if (Request["save"] + "CS" == "yesCS")
        {
            create_chat_group();
            // Stops normal page rendering so only the text written by create_chat_group is
            // returned.
            Response.End();
        }
    }

    private int checkCookie()
    {
        int isLogin = 1;
        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();
        // Any nonzero flag is treated as an expired login.
        int blockFlag = ue.wx_GetUserEfficacy();

        username = Common.GetCookie("oabusyusername");

        DDCommon ddc = new DDCommon();
        string reLoginUrl = ddc.getReLoginIndex();

        if (blockFlag != 0)
        {
            isLogin = 0;
            // The alert script redirects the browser to the re-login page, and ending the response
            // stops the rest of Page_Load, including any save.
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reLoginUrl + "'</script>");
            try
            {
                Response.End();
            }
            catch (Exception)
            {
            }
        }


        return isLogin;
    }

    /// <summary>
    /// 新建群会议
    /// </summary>
    private void create_chat_group()
    {
        string subFlag = Request["sub"] == null ? "" : Request["sub"];
        int maxPeopleNum = 0;//企业微信用户数限制
        // The member limit comes from the first matching row's N_value; int.Parse throws if that
        // value is not an integer.
        string tbPeopleSql = "select * from all_personal_value where info_code='N100291'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataTable dtTbPeople = conn.GetDataSet(tbPeopleSql, "dt2").Tables["dt2"];
        if (dtTbPeople != null && dtTbPeople.Rows.Count > 0)
        {
            maxPeopleNum = int.Parse(dtTbPeople.Rows[0]["N_value"].ToString());
        }
        else
        {
            // When no row exists, one with value 100 is created, so later requests read 100 from
            // the table.
            string insertSql = "insert into all_personal_value(info_code,username,N_value)values('N100291','jalnevik',100)";
            conn.ExecSQL(insertSql);
            maxPeopleNum = 100;
        }

        
        // Values are URL-decoded, then HTML-decoded, then single quotes are doubled so they can
        // sit inside quoted SQL literals.
        string userList = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Request["mtjoiner"] == null ? "" : Request["mtjoiner"])).Replace("'", "''");
        string mtname = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Request["mtname"] == null ? "" : Request["mtname"])).Replace("'", "''");
        string safeUserName = (username ?? "").Replace("'", "''");
        // The new id is the username plus a timestamp to the second, so two creations by one user
        // within the same second get the same id.
        string newMeetingId = safeUserName + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
        
        string brower_time_flag = Request["brower_time_flag"] == null ? "" : Request["brower_time_flag"];
        string newUserName = "";
        string msg = "";
        int browerTimeFlagValue;
        // An empty or non-integer value becomes the literal '' in the SQL; an integer such as "30"
        // is inserted unquoted.
        if (brower_time_flag + "CS" == "CS")
        {
            brower_time_flag = "''";
        }
        else if (!int.TryParse(brower_time_flag, out browerTimeFlagValue))
        {
            brower_time_flag = "''";
        }
        string safeName = (user_name ?? "").Replace("'", "''");
        string safeDept = (user_dept ?? "").Replace("'", "''");
        
        
        //多人会议成员列表
        
        if (userList + "CS" != "CS")
        {
            // Each comma-separated entry is read as dept:name:username (indexes 0, 1, 2); an entry
            // with fewer than three parts throws at uArr[2].
            userList = userList.Replace(" ", "");//去除字符串中的空格
            // selUserCount stays 0, so the check compares only the entry count with the limit;
            // with a limit of 100, 101 entries are refused unless sub is "yes", which skips the
            // limit.
            int selUserCount = 0;
            string[] uLArr = userList.Split(',');
            /**********************************************************/
            /* 以下限制参会人数会造成群会议参与人数数量限制 */
            /**********************************************************/
            if (selUserCount + uLArr.Length <= maxPeopleNum || subFlag + "CS" == "yesCS")
            {
                //创建会议（创建人插入会议，标志为0）；
                msg = "Insert Into multi_meeting (meeting_id,meeting_subject,username,name,userdept,brower_time_flag,user_flag) Values( ";
                // The organizer row, with user_flag 0, is inserted under the new id in both add
                // and removal modes.
                msg = msg + "'" + newMeetingId + "', ";
                msg = msg + "'" + mtname + "', ";
                msg = msg + "'" + safeUserName + "', ";
                msg = msg + "'" + safeName + "', ";
                msg = msg + "'" + safeDept + "', ";
                msg = msg + brower_time_flag + ", ";
                msg = msg + "0)";//会议成员插入
                conn.ExecSQL(msg);
                // From here on, meeting_id holds the new id, so the request's meeting_id is not
                // used in the queries below.
                meeting_id = newMeetingId;
                //循环会议参与人员，参与人员（插入会议，标志为1）；
                for (int uIndex = 0; uIndex < uLArr.Length; uIndex++)
                {
                    if (uLArr[uIndex] != "")
                    {
                        string[] uArr = uLArr[uIndex].Split(':');
                        if (subFlag + "CS" == "yesCS")
                        {
                            // Removal deletes that user's row for the meeting id set above.
                            msg = "delete from multi_meeting where username='" + uArr[2] + "' and meeting_id='" + meeting_id + "'";
                            conn.ExecSQL(msg);
                        }
                        else
                        {
                            //如果此人已在会中则更新（当前用户除外），否则新增成员
                            msg = "SELECT * FROM multi_meeting where meeting_id='" + meeting_id + "' and username='" + uArr[2] + "'";
                            // An existing row is reactivated rather than duplicated; otherwise a
                            // member row with user_flag 1 is inserted.
                            DataSet ds = conn.GetDataSet(msg, "dt1");
                            DataTable dt = ds.Tables["dt1"];
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                // The organizer's own row is left untouched.
                                if (uArr[2] != username)
                                {
                                    msg = "update multi_meeting set enter_flag=0,brower_time_flag=" + brower_time_flag + ",start_time=getdate() where username='" + uArr[2] + "' and meeting_id='" + meeting_id + "'";
                                    conn.ExecSQL(msg);
                                }
                            }
                            else
                            {
                                msg = "Insert Into multi_meeting (meeting_id,username,name,userdept,brower_time_flag,user_flag) Values( ";
                                msg = msg + "'" + newMeetingId + "', ";
                                msg = msg + "'" + uArr[2] + "', ";
                                msg = msg + "'" + uArr[1] + "', ";
                                msg = msg + "'" + uArr[0] + "', ";
                                msg = msg + "" + brower_time_flag + ", ";
                                msg = msg + "1)";//会议成员插入
                                conn.ExecSQL(msg);
                            }

                        }
                        // Names are built with a leading "、" and HTML-encoded because they are
                        // placed inside the notice HTML; entries for A and B give "、A、B".
                        newUserName = newUserName + "、" + HttpUtility.HtmlEncode(uArr[1].Replace("''", "'"));
                    }

                }
                if (subFlag + "CS" != "yesCS")
                {
                    //生成新成员通知
                    msg = "insert into Msg (Send,Receive,meeting_id,Content) values('" + safeUserName + "','organizer_username','" + meeting_id + "','<b><font color=blue>与会人员更新通知：</font></b>主持人" + safeName + "已将“<font color=red>" + Common.Right(newUserName, newUserName.Length - 1) + "</font>”加入到本次多人会议中！')";
                    conn.ExecSQL(msg);

                    //更新人与会议关联中提醒信息，enter_flag以供未入会通知（更新成员看到此标记未入会，将会看到状态提示）
                    msg = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + meeting_id + "'";
                    conn.ExecSQL(msg);
                }
                else
                {
                    //生成新成员通知
                    msg = "insert into Msg (Send,Receive,meeting_id,Content) values('" + safeUserName + "','organizer_username','" + meeting_id + "','<b><font color=blue>与会人员更新通知：</font></b>主持人" + safeName + "已将“<font color=red>" + Common.Right(newUserName, newUserName.Length - 1) + "</font>”彻底移出本次多人会议！')";
                    conn.ExecSQL(msg);

                    //更新人与会议关联中提醒信息，enter_flag以供未入会通知（更新成员看到此标记未入会，将会看到状态提示）
                    msg = "update multi_meeting set add_user_flag=0,read_flag=0 where enter_flag=0 and meeting_id='" + meeting_id + "'";
                    conn.ExecSQL(msg);
                }
                // "save_ok" is the success token the client checks for.
                Response.Write("save_ok");
            }
            else
            {
                // Over the limit, no multi_meeting or Msg rows are written.
                Response.Write("操作失败！群会议人数上限为" + maxPeopleNum + "，请调整。");
            }

        }

    }

    private void get_user_info(string str1)
    {
        // Quotes in the username are doubled before it is embedded; only the first matching row is
        // used.
        string msg = "select name,userdept from userinf_view where username='" + (str1 ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataSet ds = conn.GetDataSet(msg, "menuTable");
        DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_name = dt.Rows[0]["name"].ToString();
            user_dept = dt.Rows[0]["userdept"].ToString();
        }
    }
}
