/*
 * Answers a mobile-app request made while adding a CRM client, writing a JSON-like text reply. It
 * first requires username, phone_sn and page_sn, and passes them to check_pagesn. If that check
 * passes, the reply depends on getnearly. With "yes", it returns up to five company names that
 * contain a typed fragment. Otherwise it returns five objects built from separate database
 * queries: the user's display name, the industry list and three option lists. Blank parameters
 * produce "info_error" and a failed check produces "check_error".
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;

public class MIS_app_callback_get_crm_client_add : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string username = Request["username"] ?? "";
            string phone_sn = Request["phone_sn"] ?? "";
            string page_sn = Request["page_sn"] ?? "";
            // Appending "CS" and comparing with "CS" is true only for an empty or null string, so
            // one blank parameter stops the request before the check runs.
            if (username + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS")
            {  //如果没有关键参数
                Response.Write("info_error"); return;
            }
            CheckAppPagesnNamespace.CheckAppPagesn Check = new CheckAppPagesnNamespace.CheckAppPagesn();
            // Only a return of 1 counts as passing; every other value falls through to the
            // check_error reply.
            int check_result = Check.check_pagesn(username, phone_sn, page_sn);
            if (check_result == 1)//校验成功
            {
                string r_str = "";
                // A missing getnearly gives "CS", so only the exact value "yes" selects the name
                // search; anything else returns the form lists.
                if (Request["getnearly"] + "CS" == "yesCS")//获取最相近的客户名称
                {
                    string cname = Common.getReqValue("cname", "text", 255, 0);
                    r_str = get_client_name(cname);
                }
                else
                {
                    string cUsername = get_cUsername(username);
                    string cTrade = get_cTrade();
                    string client_size = get_client_size();
                    string client_operation = get_client_operation();
                    string client_finances = get_client_finances();
                    // The five objects are joined in a fixed order: user name, industries, size,
                    // operation, finances. When no user row matches, the first slot is empty and
                    // the text starts with a comma.
                    r_str = cUsername + "," + cTrade + "," + client_size + "," + client_operation + "," + client_finances;
                }
                // The search branch with no matches or rejected input writes "[]".
                Response.Write("[" + r_str + "]");
            }
            else//校验失败
            {
                Response.Write("check_error");
            }

        }

        /// <summary>
        /// 获取最相近的客户名称
        /// </summary>
        private string get_client_name(string cname)
        {
            // Returns up to five {"name":...} objects for companies whose name contains cname, or
            // an empty string when the input is blank, shorter than two characters or one of the
            // four listed words.
            string userlist_str = "";
            if (cname + "CS" == "CS")//如果没有关键参数
            {
                return "";
            }
            // Clients send percent escapes with "_||_" in place of "%", so "a_||_20b" becomes
            // "a%20b" and decodes as UTF-8 to "a b". The length test below runs on the decoded
            // text.
            cname = HttpUtility.UrlDecode(cname.Replace("_||_", "%"), System.Text.Encoding.UTF8);
            if (cname.Length < 2)
            {
                return "";
            }
            else if (cname == "公司" || cname == "有限" || cname == "集团" || cname == "股份")
            {
                return userlist_str;
            }
            DbConnNameSpace.DbConn sd = new DbConnNameSpace.DbConn();
            // Single quotes are doubled so the name stays inside the SQL literal. top 5 caps the
            // rows, and with no order by the database picks which five.
            DataTable dt = sd.GetDataSet("select top 5 cCompany from CRM_client where cCompany like '%" + cname.Replace("'", "''") + "%'", "dt").Tables["dt"];

            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    userlist_str += "{\"name\":\"" + dt.Rows[i]["cCompany"].ToString() + "\"},";
                }

            }
            // Trim drops the comma after the last object, giving for example
            // {"name":"A"},{"name":"B"}.
            return userlist_str.Trim(',');
        }

        private string get_cTrade()
        {
            // Builds one object whose single value is the URL-encoded industry list: entries
            // name$code$level, sorted by code and separated by ",,".
            string ret_str = "";
            DbConnNameSpace.DbConn gqo = new DbConnNameSpace.DbConn();
            string get_client_name = "";
            get_client_name = "select industry_all_code,industry_short_name,industry_level from crm_industry order by industry_all_code asc";
            string client_list_s = "";//返回的字符串
            string cTrade_name = "";
            DataSet ds = gqo.GetDataSet(get_client_name, "menuTable");
            DataTable dt = ds.Tables["menuTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string industry_short_name = dt.Rows[i]["industry_short_name"].ToString();
                    string industry_all_code = dt.Rows[i]["industry_all_code"].ToString();
                    string industry_level = dt.Rows[i]["industry_level"].ToString();
                    // Each entry is prefixed with ",,", so rows (A,01,1) and (B,0101,2) give
                    // ",,A$01$1,,B$0101$2", and the next line removes the leading pair.
                    cTrade_name = cTrade_name + ",," + industry_short_name + "$" + industry_all_code + "$" + industry_level;
                }
            }
            if (cTrade_name + "CS" != "CS" && Left(cTrade_name, 2) == ",,") { cTrade_name = Right(cTrade_name, cTrade_name.Length - 2); }
            // The trailing strip fires only if the joined text ends in ",,", which requires a last
            // entry ending that way.
            if (cTrade_name + "CS" != "CS" && Right(cTrade_name, 2) == ",,") { cTrade_name = Left(cTrade_name, cTrade_name.Length - 2); }
            // URL-encoding turns the commas, $ signs and any quotes into escapes, so the value
            // holds none of them raw.
            client_list_s = client_list_s + "{\"cTrade_name\":\"" + HttpUtility.UrlEncode(cTrade_name) + "\"}";
            // client_list_s is never empty here, so with no rows the result is still
            // {"cTrade_name":""}.
            if (client_list_s + "CS" != "CS") { ret_str = client_list_s; }
            return ret_str;
        }

        private string get_client_size()
        {
            // Same join-and-strip pattern as get_cTrade, but each entry is only sort_content_name
            // from priverio_base_inf rows with sort_id '1014', under the key client_size_name.
            string ret_str = "";
            DbConnNameSpace.DbConn gqo = new DbConnNameSpace.DbConn();
            string get_client_name = "";
            get_client_name = "select id,sort_content_name from priverio_base_inf where sort_id='1014'";
            string client_list_s = "";//返回的字符串
            string cTrade_name = "";
            DataSet ds = gqo.GetDataSet(get_client_name, "menuTable");
            DataTable dt = ds.Tables["menuTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string id = dt.Rows[i]["id"].ToString();
                    string sort_content_name = dt.Rows[i]["sort_content_name"].ToString();
                    // An empty name in the last row makes the text end in ",,". For names "A" and
                    // "", ",,A,," becomes "A,," and then "A", so that final empty option is
                    // dropped.
                    cTrade_name = cTrade_name + ",," + sort_content_name;
                }
            }
            if (cTrade_name + "CS" != "CS" && Left(cTrade_name, 2) == ",,") { cTrade_name = Right(cTrade_name, cTrade_name.Length - 2); }
            if (cTrade_name + "CS" != "CS" && Right(cTrade_name, 2) == ",,") { cTrade_name = Left(cTrade_name, cTrade_name.Length - 2); }
            client_list_s = client_list_s + "{\"client_size_name\":\"" + HttpUtility.UrlEncode(cTrade_name) + "\"}";
            if (client_list_s + "CS" != "CS") { ret_str = client_list_s; }
            return ret_str;
        }

        private string get_client_operation()
        {
            // Same pattern as get_client_size for sort_id '1015', keyed client_operation_name;
            // with no rows it still returns an object with an empty value.
            string ret_str = "";
            DbConnNameSpace.DbConn gqo = new DbConnNameSpace.DbConn();
            string get_client_name = "";
            get_client_name = "select id,sort_content_name from priverio_base_inf where sort_id='1015'";
            string client_list_s = "";//返回的字符串
            string cTrade_name = "";
            DataSet ds = gqo.GetDataSet(get_client_name, "menuTable");
            DataTable dt = ds.Tables["menuTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string id = dt.Rows[i]["id"].ToString();
                    string sort_content_name = dt.Rows[i]["sort_content_name"].ToString();
                    cTrade_name = cTrade_name + ",," + sort_content_name;
                }
            }
            if (cTrade_name + "CS" != "CS" && Left(cTrade_name, 2) == ",,") { cTrade_name = Right(cTrade_name, cTrade_name.Length - 2); }
            if (cTrade_name + "CS" != "CS" && Right(cTrade_name, 2) == ",,") { cTrade_name = Left(cTrade_name, cTrade_name.Length - 2); }
            client_list_s = client_list_s + "{\"client_operation_name\":\"" + HttpUtility.UrlEncode(cTrade_name) + "\"}";
            if (client_list_s + "CS" != "CS") { ret_str = client_list_s; }
            return ret_str;
        }

        private string get_client_finances()
        {
            // Same pattern as get_client_size for sort_id '1016', keyed client_finances_name.
            string ret_str = "";
            DbConnNameSpace.DbConn gqo = new DbConnNameSpace.DbConn();
            string get_client_name = "";
            get_client_name = "select id,sort_content_name from priverio_base_inf where sort_id='1016'";
            string client_list_s = "";//返回的字符串
            string cTrade_name = "";
            DataSet ds = gqo.GetDataSet(get_client_name, "menuTable");
            DataTable dt = ds.Tables["menuTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string id = dt.Rows[i]["id"].ToString();
                    string sort_content_name = dt.Rows[i]["sort_content_name"].ToString();
                    cTrade_name = cTrade_name + ",," + sort_content_name;
                }
            }
            if (cTrade_name + "CS" != "CS" && Left(cTrade_name, 2) == ",,") { cTrade_name = Right(cTrade_name, cTrade_name.Length - 2); }
            if (cTrade_name + "CS" != "CS" && Right(cTrade_name, 2) == ",,") { cTrade_name = Left(cTrade_name, cTrade_name.Length - 2); }
            client_list_s = client_list_s + "{\"client_finances_name\":\"" + HttpUtility.UrlEncode(cTrade_name) + "\"}";
            if (client_list_s + "CS" != "CS") { ret_str = client_list_s; }
            return ret_str;

        }

        private string get_cUsername(string username)
        {
            // Looks up the display name for the login name. Each matching row becomes {"name":...}
            // with a URL-encoded value, and the objects are comma-separated.
            string ret_str = "";
            DbConnNameSpace.DbConn gqo = new DbConnNameSpace.DbConn();
            string get_client_name = "";
            get_client_name = "select name from userinf where username='" + username.Replace("'", "''") + "'";
            string client_list_s = "";//返回的字符串

            DataSet ds = gqo.GetDataSet(get_client_name, "menuTable");
            DataTable dt = ds.Tables["menuTable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string user_name = dt.Rows[i]["name"].ToString();
                    client_list_s = client_list_s + "{\"name\":\"" + HttpUtility.UrlEncode(user_name) + "\"},";
                }
            }
            // Every object starts with "{", so the leading-comma strip never changes anything. The
            // trailing strip removes the comma after the last object, and with no rows the result
            // is an empty string.
            if (client_list_s + "CS" != "CS" && Left(client_list_s, 1) == ",") { client_list_s = Right(client_list_s, client_list_s.Length - 1); }
            if (client_list_s + "CS" != "CS" && Right(client_list_s, 1) == ",") { client_list_s = Left(client_list_s, client_list_s.Length - 1); }
            if (client_list_s + "CS" != "CS")
            {
                ret_str = client_list_s;
            }
            return ret_str;
        }


        /// <summary>
        /// Returns the first length characters, or an empty string when param is empty or shorter
        /// than length; for example Left("ab,,",2) is "ab".
        /// </summary>
        private string Left(string param, int length)
        {
            string result = "";
            if (param.Length > 0 && param.Length >= length)
            {
                result = param.Substring(0, length);
            }
            return result;
        }

        /// <summary>
        /// Returns the last length characters under the same empty rule. Callers pass Length - 2 to
        /// drop the first two characters, so Right(",,A",1) is "A".
        /// </summary>
        private string Right(string param, int length)
        {
            String result = "";
            if (param.Length > 0 && param.Length >= length)
            {
                result = param.Substring(
                    param.Length - length,
                    length
                );
            }
            return result;
        }
    }
