/*
 * Returns one CRM contact to an app client as a bracketed JSON array, once all four request values
 * are present and the page serial check passes. When the user lacks the permission code,
 * get_user_info first loads the user's position codes into page fields, and the query adds an
 * access filter that reads those fields as parameters. Each row becomes a JSON object with a
 * trailing comma, and Left and Right trim the stray commas before the string is returned.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class MIS_app_callback_get_crm_contact_view : System.Web.UI.Page
{
    protected string username = "";
    
    protected string user_name="";
    protected string user_dept="";
    /// <summary>
    /// Default position codes. get_user_info overwrites them with the stored codes and puts this
    /// value back when a stored code is empty, so an empty code never reaches the LIKE patterns.
    /// </summary>
    protected string user_assist_position_all_code="jalnevik2015";
    protected string user_position_all_code="jalnevik2015";
    
    protected void Page_Load(object sender, EventArgs e)
    {
        username = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];//获取请求页面序列号
        string client_contact_id = Request["client_contact_id"];
        // x+"CS"=="CS" is true only when x is null or empty, since null concatenates as an empty
        // string, so any missing value ends the request with "info_error".
        if(username+"CS"=="CS" || phone_sn+"CS"=="CS" || page_sn+"CS"=="CS" || client_contact_id+"CS"=="CS")
        {
            Response.Write("info_error");
            return;
        }
        CheckAppPagesnNamespace.CheckAppPagesn check_pagesn_bll = new CheckAppPagesnNamespace.CheckAppPagesn();
        // Only a result of 1 lets the contact lookup run; any other value returns "check_error".
        int pagesn_result = check_pagesn_bll.check_pagesn(username, phone_sn, page_sn);
        if(pagesn_result==1)
        {
            string atn_template = get_contact_view(username, client_contact_id);
            // The brackets turn the comma-joined objects into a JSON array, so a request that
            // matches no row gets "[]".
            Response.Write("[" + atn_template + "]");//向客户端返回数据
        }
        else
        {
            Response.Write("check_error");
            return;
        }
    }

    private string get_contact_view(string username,string client_contact_id)
    {
        string result = "";
        UserPopedomNameSpace.UserPopedom power = new UserPopedomNameSpace.UserPopedom();
        DbConnNameSpace.DbConn miconn = new DbConnNameSpace.DbConn();
        string db_select = "";

        db_select = "";
        db_select = "select id,belong_client_flow_id,belong_client_name,contact_name,contact_nick_name,contact_tel,";
        db_select = db_select + " contact_position,contact_fax,contact_mobile,contact_email,";
        db_select = db_select + " contact_qq,contact_weixin";
        db_select = db_select + " from priverio_client_contact_inf";
        // Single quotes are doubled so the id stays inside one SQL string literal.
        db_select = db_select + " where id='" + client_contact_id.Replace("'", "''") + "'";
        // The user's info is loaded and the access filter added only when this permission call
        // returns less than 1.
        if (power.AppGet_userpopedom(username, "19.101724") < 1)
        {
            get_user_info(username);
            // A contact passes only if its client is unprotected ('0'), or protected ('1') and
            // owned by the user, or the user or a position code appears in the comma-wrapped
            // edit/check lists (e.g. ",u1,u2,"), or the owner's position code extends the user's
            // code by at least one character. For example, "0102" matches an owner code of
            // "010203" but not "0102" itself.
            db_select = db_select + " and belong_client_flow_id in (SELECT CRM_client.c_flow_id FROM mis_position RIGHT OUTER JOIN userinf ON mis_position.inner_id = userinf.position_inner_id RIGHT OUTER JOIN CRM_client ON userinf.username = CRM_client.cUsername where (CRM_client.client_protect_status='0' or (CRM_client.client_protect_status='1' and CRM_client.cUsername=@username) or CRM_client.edit_username like '%,'+@username+',%' or CRM_client.edit_position_code like '%,'+@position+',%' or CRM_client.edit_position_code like '%,'+@assist_position+',%' or CRM_client.check_username like '%,'+@username+',%' or CRM_client.check_position_code like '%,'+@position+',%' or CRM_client.check_position_code like '%,'+@assist_position+',%' or mis_position.position_all_code like @position+'_%' or mis_position.position_all_code like @assist_position+'_%'))";
        }

        string json_outstr = "";
        // The three parameters are always passed; without the filter nothing uses them and they
        // keep their defaults.
        DataSet miconn_m_set = miconn.GetDataSet(db_select, "menuTable", new string[,] { { "username", username }, { "position", user_position_all_code }, { "assist_position", user_assist_position_all_code } });
        DataTable miconn_m_menu = miconn_m_set.Tables["menuTable"];
        if (miconn_m_menu != null)
        {
            for (int i = 0; i < miconn_m_menu.Rows.Count; i++)
            {
                // ToString turns a DBNull column into "", so empty fields come out as empty JSON
                // strings.
                string c_id = miconn_m_menu.Rows[i]["id"].ToString();//编号
                string belong_client_flow_id = miconn_m_menu.Rows[i]["belong_client_flow_id"].ToString();//所属客户编号
                string belong_client_name = miconn_m_menu.Rows[i]["belong_client_name"].ToString();//所属客户名称
                string contact_name = miconn_m_menu.Rows[i]["contact_name"].ToString();//联系人名称
                string contact_nick_name = miconn_m_menu.Rows[i]["contact_nick_name"].ToString();//联系人昵称
                string contact_position = miconn_m_menu.Rows[i]["contact_position"].ToString();//客户职位
                string contact_tel = miconn_m_menu.Rows[i]["contact_tel"].ToString();//联系人固话
                string contact_fax = miconn_m_menu.Rows[i]["contact_fax"].ToString();//客户传真
                string contact_mobile = miconn_m_menu.Rows[i]["contact_mobile"].ToString();//客户手机
                string contact_email = miconn_m_menu.Rows[i]["contact_email"].ToString();//客户邮箱
                string contact_qq = miconn_m_menu.Rows[i]["contact_qq"].ToString();//客户QQ
                string contact_weixin = miconn_m_menu.Rows[i]["contact_weixin"].ToString();//客户微信

                // id and belong_client_flow_id are written raw, while the text fields are
                // URL-encoded, so the client must decode them (a space arrives as '+'). Every
                // object ends with a comma: two rows give "{...},{...},".
                json_outstr = json_outstr + "{\"id\":\"" + c_id + "\",";
                json_outstr = json_outstr + "\"belong_client_flow_id\":\"" + belong_client_flow_id + "\",";
                json_outstr = json_outstr + "\"belong_client_name\":\"" + HttpUtility.UrlEncode(belong_client_name) + "\",";
                json_outstr = json_outstr + "\"contact_name\":\"" + HttpUtility.UrlEncode(contact_name) + "\",";
                json_outstr = json_outstr + "\"contact_nick_name\":\"" + HttpUtility.UrlEncode(contact_nick_name) + "\",";
                json_outstr = json_outstr + "\"contact_position\":\"" + HttpUtility.UrlEncode(contact_position) + "\",";
                json_outstr = json_outstr + "\"contact_tel\":\"" + HttpUtility.UrlEncode(contact_tel) + "\",";
                json_outstr = json_outstr + "\"contact_fax\":\"" + HttpUtility.UrlEncode(contact_fax) + "\",";
                json_outstr = json_outstr + "\"contact_mobile\":\"" + HttpUtility.UrlEncode(contact_mobile) + "\",";
                json_outstr = json_outstr + "\"contact_email\":\"" + HttpUtility.UrlEncode(contact_email) + "\",";
                json_outstr = json_outstr + "\"contact_qq\":\"" + HttpUtility.UrlEncode(contact_qq) + "\",";
                json_outstr = json_outstr + "\"contact_weixin\":\"" + HttpUtility.UrlEncode(contact_weixin) + "\"},";
            }
        }

        //以上形成JSON字符串

        //判断只有","时，清除字符串
        if (json_outstr + "CS" != "CS" && Left(json_outstr, 1) == ",")
        {
            // Drops one leading character, so Right is asked for Length-1 characters.
            json_outstr = Right(json_outstr, json_outstr.Length - 1);
        }

        //去掉结尾多余的符号
        if ((json_outstr + "CS") != "CS" && Right(json_outstr, 1) == ",")
        {
            // For "{a},{b}," of length 8, Left(…, 7) gives "{a},{b}", which is ready to be wrapped
            // in brackets.
            json_outstr = Left(json_outstr, json_outstr.Length - 1);//去掉最后字符串里的逗号
        }

        //如果存在JSON字符串，则返回
        if (json_outstr + "CS" != "CS")
        {
            result = json_outstr;
        }

        //返回最后的字符串
        return result;
    }

    /// <summary>
    /// Returns the first length characters. An empty param returns "" without calling Substring; a
    /// length larger than param throws ArgumentOutOfRangeException.
    /// </summary>
    private string Left(string param, int length)
    {
        string result = "";
        if (param.Length > 0)
        {
            result = param.Substring(0, length);
        }
        return result;
    }

    /// <summary>
    /// Returns the last length characters by starting at Length-length; an empty param returns "".
    /// </summary>
    private string Right(string param, int length)
	{
	    string result="";
	    if(param.Length>0)
	    {
	        result=param.Substring(param.Length-length,length);
	    }
	    return result;
    }
    
    private void get_user_info(string username)
    {
        // A null username is queried as an empty string instead of throwing on Replace.
        string user_info_sql="select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + (username ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn miconn = new DbConnNameSpace.DbConn();
        DataSet miconn_set = miconn.GetDataSet(user_info_sql, "menuTable");
        DataTable re_table = miconn_set.Tables["menuTable"];
        if (re_table != null)
        {
            // With no matching row, all four fields keep their earlier values, so the position
            // codes stay at the defaults.
            if (re_table.Rows.Count > 0)//存在记录
            {
                user_name = re_table.Rows[0]["name"].ToString();
                user_dept = re_table.Rows[0]["userdept"].ToString();
                user_position_all_code = re_table.Rows[0]["position_all_code"].ToString();
                if (user_position_all_code + "CS" == "CS")
                {
                    user_position_all_code = "jalnevik2015";
                }
                user_assist_position_all_code = re_table.Rows[0]["assist_position_all_code"].ToString();
                if (user_assist_position_all_code + "CS" == "CS")
                {
                    user_assist_position_all_code = "jalnevik2015";
                }
            }
        }
    }
}
