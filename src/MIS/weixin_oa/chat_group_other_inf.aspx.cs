/*
 * Serves a group-chat info page for one meeting. It reads meeting_id from the request and stops if
 * it is empty, then checks the login and sets username from a cookie. With that username it loads
 * the user's profile, the meeting's members, subject and description, and whether the user is the
 * presenter. Every result goes into protected fields that the page markup reads. The call order
 * matters because each query after checkCookie filters on username.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Linq;
using System.Collections.Generic;
using DbConnNameSpace;
using System.Web.SessionState;

public partial class MIS_weixin_oa_chat_group_other_inf : System.Web.UI.Page, IRequiresSessionState
{
    protected string username = "";
    protected string all_popedom = "";
    protected string page_content = "";
    protected string page_ttl = "";

    protected string user_id = "";
    protected string user_name = "";
    protected string user_dept = "";
    protected string user_position_all_code = "";
    protected string user_assist_position_all_code = "";
    protected string user_level = "";
    protected string jsonstr = "";
    protected string select_typename = "";
    protected string img_collection = "";
    protected string search_date = "";
    protected string meeting_joiner = "";
    protected string mt_jname = "";
    protected string mt_jmenber_id = "";
    protected string meeting_id = "";
    protected string meeting_name = "";
    protected string meeting_description = "";
    protected string ispresenter = "";
    /// <summary>
    /// These three lists stay empty unless the current user is one of the meeting's entered
    /// members.
    /// </summary>
    protected List<string> meeting_participant = new List<string>();
    protected List<string> meeting_participant_name=new List<string>();
    protected List<string> mp_menber_id=new List<string>();

    protected void Page_Load(object sender, EventArgs e)
    {

        

            meeting_id = Request["meeting_id"] ?? "";
            // Appending "CS" and comparing tests for an empty id, since null was already turned
            // into "" above; Response.End then stops the rest of Page_Load.
            if (meeting_id+"CS"=="CS")
            {
                Response.End();
            }
            // The return value is ignored here; on failure checkCookie itself writes a redirect
            // script and ends the response.
            checkCookie();
           
            get_user_info(username);    //获取 用户的基本信息

            get_chat_meeting_joiner(meeting_id);

            isPresenter(meeting_id);
            
    }

    private int checkCookie()
    {
        int err = 1;        //是否已登录标志 1 已登录  0 未登录             
        UserEfficacyNameSpace.UserEfficacy Efficacy = new UserEfficacyNameSpace.UserEfficacy();
        int check_flag = Efficacy.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");  

        DDCommon ddcomm = new DDCommon();     //钉钉公共函数
          
        string redirect_url = ddcomm.getReLoginIndex();
       

        // Any nonzero result from wx_GetUserEfficacy is treated as an expired session.
        if (check_flag != 0)
        {

            err = 0;
            // The alert and redirect script is written before ending, so the browser still
            // receives it.
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + redirect_url + "'</script>");
            try
            {
              Response.End();
            }
            catch (Exception)
            {
            }
            
        }
       

        return err;
    }
    /// <summary>
    /// 判断人是否为主持人
    /// </summary>
    /// <param name="mtid"></param>
    private void isPresenter(string mtid)
    {
        // Single quotes are doubled so the id and username stay inside their SQL literals; a row
        // with user_flag=0 for this user marks the presenter, otherwise ispresenter stays "".
        string sql = "SELECT username,over_flag FROM multi_meeting where meeting_id='"+ (mtid ?? "").Replace("'", "''") +"' and user_flag=0 and username='"+ (username ?? "").Replace("'", "''") +"'";
        DbConn MyConn = new DbConn();
        DataSet dscustomer = MyConn.GetDataSet(sql, "menuTable");
        DataTable onemenu = dscustomer.Tables["menuTable"];
        if (onemenu != null && onemenu.Rows.Count > 0)
        {
            ispresenter = "1";
        }
        
    }
    /// <summary>
    /// 获取群聊人员
    /// </summary>
    /// <param name="mtid"></param>
    private void get_chat_meeting_joiner(string mtid)
    {
        // An empty id leaves all member fields empty.
        if (mtid=="")
        {
            return;
        }
        // The right outer join keeps meeting rows that have no matching userinf row, and inner_id
        // then reads as an empty string; only rows with enter_flag=0 are returned.
        string sql = "SELECT multi_meeting.username,multi_meeting.name,meeting_subject,description,menber_id,userinf.inner_id FROM userinf RIGHT OUTER JOIN multi_meeting ON userinf.username = multi_meeting.username where meeting_id='" + (mtid ?? "").Replace("'", "''") +"' and enter_flag=0";
       
       DbConn MyConn = new DbConn();
       DataSet dscustomer = MyConn.GetDataSet(sql, "menuTable");
       DataTable onemenu = dscustomer.Tables["menuTable"];
       if (onemenu!=null && onemenu.Rows.Count>0)
       {
           // Unless the current user's username appears among the rows, the method returns and
           // exposes nothing about the group.
           bool is_member = false;
           foreach (DataRow row in onemenu.Rows)
           {
               if (row["username"].ToString() == username) { is_member = true; }
           }
           if (!is_member)
           {
               return;
           }
           for (int i = 0; i < onemenu.Rows.Count;i++ )
           {
               // Each value is wrapped in delimiters and the doubles are collapsed below; for rows
               // a and b, "@a@@b@" becomes "@a@b@", and trimming the ends gives "a@b".
               meeting_joiner += "@" + onemenu.Rows[i]["username"].ToString() + "@";
               mt_jname += "@" + onemenu.Rows[i]["name"].ToString() + "@";
               mt_jmenber_id += "," + onemenu.Rows[i]["inner_id"].ToString() + ",";
               // If several rows carry a subject or description, the last non-empty one wins.
               if (onemenu.Rows[i]["meeting_subject"].ToString()!="")
               {
                   meeting_name = onemenu.Rows[i]["meeting_subject"].ToString();
               }
               if (onemenu.Rows[i]["description"].ToString() != "")
               {
                   meeting_description = onemenu.Rows[i]["description"].ToString();
               }
           }
           meeting_joiner = meeting_joiner.Replace("@@", "@");
           mt_jname = mt_jname.Replace("@@", "@");
           mt_jmenber_id = mt_jmenber_id.Replace(",,", ",");

           // Drop the outer delimiter at each end so that Split yields no empty first or last
           // entry.
           if (Common.Left(meeting_joiner,1)=="@")
           {
                meeting_joiner = Common.Right(meeting_joiner,meeting_joiner.Length-1);
           }

           if (Common.Right(meeting_joiner, 1) == "@")
           {
               meeting_joiner = Common.Left(meeting_joiner, meeting_joiner.Length - 1);
           }
           if (Common.Left(mt_jname, 1) == "@")
           {
               mt_jname = Common.Right(mt_jname, mt_jname.Length - 1);
           }

           if (Common.Right(mt_jname, 1) == "@")
           {
               mt_jname = Common.Left(mt_jname, mt_jname.Length - 1);
           }

           if (Common.Left(mt_jmenber_id, 1) == ",")
           {
               mt_jmenber_id = Common.Right(mt_jmenber_id, mt_jmenber_id.Length - 1);
           }

           if (Common.Right(mt_jmenber_id, 1) == ",")
           {
               mt_jmenber_id = Common.Left(mt_jmenber_id, mt_jmenber_id.Length - 1);
           }
           

           // All three lists come from the same row order.
           meeting_participant = meeting_joiner.Split('@').ToList();
           meeting_participant_name = mt_jname.Split('@').ToList();
           mp_menber_id = mt_jmenber_id.Split(',').ToList();

               // Two fixed marker entries are appended to the participant list only, so it holds
               // two more items than the name and id lists.
               meeting_participant.Add("{cs}add{cs}");
               meeting_participant.Add("{cs}sub{cs}");
           
       }
    }
    /// <summary>
    /// 显示用户信息
    /// </summary>
    /// <param name="str1"></param>
    private void get_user_info(string str1)
    {
        string sql = "";

        // Only the first matching row of userinf_view is used; if there is none, every profile
        // field stays "".
        sql = "select ID,name,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + (str1 ?? "").Replace("'", "''") + "'";

        DbConn MyConn = new DbConn();
        DataSet dscustomer = MyConn.GetDataSet(sql, "menuTable");
        DataTable onemenu = dscustomer.Tables["menuTable"];
        if (onemenu != null && onemenu.Rows.Count > 0)
        {
            user_id = onemenu.Rows[0]["ID"].ToString();
            user_name = onemenu.Rows[0]["name"].ToString();
            user_dept = onemenu.Rows[0]["userdept"].ToString();
            user_position_all_code = onemenu.Rows[0]["position_all_code"].ToString();
            user_assist_position_all_code = onemenu.Rows[0]["assist_position_all_code"].ToString();
            // An empty assist position code is replaced with a fixed non-empty placeholder, so
            // this field is never empty after a row is found.
            if (user_assist_position_all_code + "CS" == "CS") { user_assist_position_all_code = "jalnevik2015"; }
            user_level = onemenu.Rows[0]["userlevel"].ToString();
        }
    }

   
}
