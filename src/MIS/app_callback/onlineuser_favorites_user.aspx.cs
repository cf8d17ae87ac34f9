/*
 * Returns, as a JSON array, the users whom the requesting user has saved as favorites, each with
 * an online icon and a status label. Page_Load first requires all three request values and a
 * passing page check, then get_onlineuser_favorites builds one JSON object per favorite. For each
 * row it works out whether the user counts as offline, visible, or invisible-online by combining
 * the user's last-online time, a minutes threshold, hide_login and the priority numbers of both
 * users. Unparsable dates or numbers throw rather than being defaulted.
 */
using System;
using System.Data;
using System.Web.UI;
using DbConnNameSpace;
using AllAroundinfoNameSpace;
using CheckAppPagesnNamespace;

public partial class MIS_app_callback_onlineuser_favorites_user : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        // Appending "CS" and comparing to "CS" is true when the value is either null or empty, so
        // a missing parameter is rejected the same as a blank one.
        if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
        {
            Response.Write("info_error");
            return;
        }
        //实例化CheckAppPagesn类
        CheckAppPagesn checkappsn = new CheckAppPagesn();
        // Only a result of exactly 1 lets the list be built; any other value answers
        // "check_error".
        int chk_result = checkappsn.check_pagesn(username, phone_sn, page_sn);
        if (chk_result == 1)
        {
            string onlineuser_favorites_str = get_onlineuser_favorites(username);
            // An empty favorites list still yields the valid JSON "[]".
            Response.Write("[" + onlineuser_favorites_str + "]");
            return;
        }
        else
        {
            Response.Write("check_error");
            return;
        }        
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, and turns null
    /// into an empty string.
    /// </summary>
    private string SqlEscape(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    private string get_onlineuser_favorites_no(string username)
    {
        string onlineuser_favorites_no = "0";
        string returnValue = "";
        string sqlS1 = "SELECT count(id) as onlineuser_favorites_no FROM Onlineuser_Favorites where myname='" + SqlEscape(username) + "'";
        DbConn MyConn = new DbConn();
        DataSet objDataSet1 = MyConn.GetDataSet(sqlS1, "onlineuser_favorites_noTable");
        DataTable objDataTable1 = objDataSet1.Tables["onlineuser_favorites_noTable"];
        if (objDataTable1 != null && objDataTable1.Rows.Count > 0)
        {
            onlineuser_favorites_no = objDataTable1.Rows[0]["onlineuser_favorites_no"].ToString();
            returnValue = returnValue + "\"onlineuser_favorites_no\":\"" + onlineuser_favorites_no + "\",";
        }
        return returnValue;
    }    

    private string get_onlineuser_favorites(string username)
    {
        string returnValue = "";
        string sqlS1 = "SELECT Onlineuser_Favorites.myname, Onlineuser_Favorites.id, Onlineuser_Favorites.username, Onlineuser_Favorites.add_time, "; 
        sqlS1=sqlS1 + "userinf.name, userinf.userdept, userinf.online_time, userinf.user_status, mis_position.pri, userinf.hide_login, mis_position.userlevel ";
        // The right outer joins keep every favorites row even when no matching userinf or
        // mis_position row exists. Such rows come back with empty name, online_time and pri, and
        // later fall into the defaults below.
        sqlS1 = sqlS1 + "FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id ";
        sqlS1 = sqlS1 + "RIGHT OUTER JOIN Onlineuser_Favorites ON userinf.username = Onlineuser_Favorites.username ";
        sqlS1 = sqlS1 + "where Onlineuser_Favorites.myname='" + SqlEscape(username) + "' order by Onlineuser_Favorites.username asc";
        DbConn MyConn1 = new DbConn();
        DataSet objDataSet2 = MyConn1.GetDataSet(sqlS1, "onlineuser_favoritesTable");
        DataTable objDataTable2 = objDataSet2.Tables["onlineuser_favoritesTable"];
        if (objDataTable2 != null && objDataTable2.Rows.Count > 0)
        {
            int tr_i = 0;
            int user_offline_i = 0;
            string online_pic_i = "";
            string user_status_i = "";
            for (int i = 0; i < objDataTable2.Rows.Count; i++)
            {
                string hide_login = objDataTable2.Rows[i]["hide_login"].ToString();
                string user_pri = objDataTable2.Rows[i]["pri"].ToString();
                // A missing priority is treated as 12, the same default get_oabusyuser_pri uses
                // for the viewer.
                if (user_pri + "CS" == "CS") { user_pri = "12"; }
                tr_i = tr_i + 1;
                user_offline_i = 0;
                string online_time_str = "";
                string online_time = objDataTable2.Rows[i]["online_time"].ToString();
                if (online_time + "CS" != "CS")
                {
                    DateTime onlinetime1 = Convert.ToDateTime(online_time);
                    online_time_str = onlinetime1.ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    // A user who has never been online gets a date far in the past, so the
                    // threshold test at 103 normally marks them offline.
                    online_time_str = "2010-01-01";
                }                
                DateTime t1 = Convert.ToDateTime(online_time_str);
                TimeSpan t2 = System.DateTime.Now - t1;
                double t2_1 = t2.TotalMinutes;
                double get_info_content_0_i = Convert.ToDouble(get_info_content_0()); //超过get_info_content_0分钟不在线
                AllAroundinfo allAroundGet = new AllAroundinfo();
                string get_pri_s = allAroundGet.Get_allaroundinfo(100074, 2);
                // A null or empty setting falls back to 3.
                int get_pri_i = Convert.ToInt32(get_pri_s + "" == "" ? "3" : get_pri_s); //允许隐藏上线的人数权限
                int oabusyuser_pri_i = Convert.ToInt32(get_oabusyuser_pri(username));
                string username_1 = objDataTable2.Rows[i]["name"].ToString();
                string user_status = "<font color=blue>" + username_1 + "</font>"; //username
                // Example: last online 10 minutes ago with a threshold of 3 gives 10 - 3 > 0, so
                // the user is offline. Otherwise, with get_pri_i 3, user_pri 2 and viewer priority
                // 5, both differences are positive and hide_login "y" also shows the user as
                // offline.
                if (t2_1 - get_info_content_0_i > 0 || (get_pri_i - Convert.ToInt32(user_pri) > 0 && hide_login == "y" && oabusyuser_pri_i - Convert.ToInt32(user_pri) > 0)) 
                //如果最后一次上线时间超过get_info_content_0分钟以上
                //或比较等级较高，但隐身上线的用户，且操作者权限较低
                {
                    online_pic_i = "offline_user.png";
                    user_status_i = "<font color=gray>（离线）</font>";
                    user_status = "<font color=gray>" + username_1 + "</font>"; //username
                    user_offline_i = 1;
                }                
                // Only users not already forced offline get their stored status mapped to an icon.
                if (user_offline_i == 0 )
                {
                    user_status_i = objDataTable2.Rows[i]["user_status"].ToString();
                    if (user_status_i == "在线" || user_status_i == "离线")
                    {
                        online_pic_i = "online_user.png";
                    }
                    else if (user_status_i == "忙碌" || user_status_i == "接听电话" || user_status_i == "开会中")
                    {
                        online_pic_i = "online_busy.png";
                    }
                    else
                    {
                        online_pic_i = "online_leave.png";
                    }
                    // Full-width parentheses wrap the raw status text for display.
                    user_status_i = "（" + user_status_i + "）";

                    // This is the counterpart of 103. When get_pri_i is at least user_pri and the
                    // viewer's priority is not above user_pri, a hidden user is shown as
                    // invisible-online with the busy icon. Example: user_pri 2, viewer 1,
                    // get_pri_i 3.
                    if (get_pri_i - Convert.ToInt32(user_pri) >= 0 && hide_login == "y" && oabusyuser_pri_i - Convert.ToInt32(user_pri) <= 0)
                    {
                        online_pic_i = "online_busy.png";
                        user_status_i = "（<font color=gray>隐身</font>在线）";
                    }                    
                }
                // Catches both the forced-offline label and a raw offline status, so every offline
                // case ends with the same icon, label and grey name.
                if (user_status_i.IndexOf("离线") > -1) //状态为离线时的处理
                {
                    online_pic_i = "offline_user.png";
                    user_status_i = "<font color=gray>（离线）</font>";
                    user_offline_i = 1;
                    user_status = "<font color=gray>" + username_1 + "</font>"; //username
                }

                // tr_i is a 1-based row counter, so the first favorite gets "1".
                returnValue = returnValue + "{\"tr_i\":\"" + tr_i + "\",";
                returnValue = returnValue + "\"online_pic_i\":\"" + online_pic_i + "\",";
                // UrlEncode turns quotes and other special characters in the HTML markup into %
                // escapes. This keeps them from breaking the hand-built JSON string; the client
                // must decode them.
                returnValue = returnValue + "\"name_i\":\"" + System.Web.HttpUtility.UrlEncode(user_status) + "\",";
                returnValue = returnValue + "\"user_status_i\":\"" + System.Web.HttpUtility.UrlEncode(user_status_i) + "\"},";
            }
            if (returnValue+"CS" != "CS" && Left(returnValue, 1) == ",")
            {
                returnValue = Right(returnValue, returnValue.Length - 1);
            }
            // Every object is written with a trailing comma, so the last one is removed to leave a
            // comma-separated list for Page_Load to wrap in brackets.
            if (returnValue + "CS" != "CS" && Right(returnValue, 1) == ",")
            {
                returnValue = Left(returnValue, returnValue.Length - 1);
            }            
        }
        return returnValue;
    }

    /// <summary>
    /// Looks up the requesting user's position priority, returning "12" when no row is found or pri
    /// is empty.
    /// </summary>
    private string get_oabusyuser_pri(string username)
    {
        string pri11 = "12";
        string sqlS1 = "SELECT mis_position.pri FROM userinf LEFT OUTER JOIN  mis_position ON userinf.position_inner_id = mis_position.inner_id where userinf.username='" + SqlEscape(username) + "'";
        DbConn MyConn = new DbConn();
        DataSet objDataSet1 = MyConn.GetDataSet(sqlS1, "oabusyuser_priTable");
        DataTable objDataTable1 = objDataSet1.Tables["oabusyuser_priTable"];
        if (objDataTable1 != null && objDataTable1.Rows.Count > 0)
        {
            pri11 = objDataTable1.Rows[0]["pri"].ToString();
            if (pri11 + "CS" == "CS") { pri11 = "12"; }
        }
        return pri11;
    }

    private string get_info_content_0()
    {
        string info_content_0 = "3";
        string sqlS1 = "SELECT info_content_0 FROM all_around_information WHERE interid=100087";
        DbConn MyConn = new DbConn();
        DataSet objDataSet1 = MyConn.GetDataSet(sqlS1, "info_content_0Table");
        DataTable objDataTable1 = objDataSet1.Tables["info_content_0Table"];
        if (objDataTable1 != null && objDataTable1.Rows.Count > 0)
        {
            info_content_0 = objDataTable1.Rows[0]["info_content_0"].ToString();
        }
        return info_content_0;
    }

    private string Left(string param, int length)
    {
        // Substring throws if length exceeds the string's length; callers check for a non-empty
        // string first.
        return param.Substring(0, length);
    }

    private string Right(string param, int length)
    {
        // Takes the last length characters.
        return param.Substring(param.Length - length, length);
    }
}
