/*
 * Returns the requesting user's memos as a JSON array of objects. Page_Load reads four request
 * values and rejects missing ones. It then checks the page serial through CheckAppPagesn, and only
 * after that calls the two builders: one for up to ten memos with wait_deal '0' and id above
 * max_id, and one for every memo with wait_deal '1'. Both builders share one query-to-JSON loop
 * and trim commas with Left and Right, and Page_Load joins their fragments inside brackets.
 * Failures are written as plain text tokens rather than JSON.
 */
using System;
using System.Data;
using DbConnNameSpace;
using CheckAppPagesnNamespace;

public partial class MIS_app_callback_memo_list : System.Web.UI.Page {
    protected void Page_Load(object sender, System.EventArgs e) {
        #region 定义变量并接收值
        string nowusername = Request["username"];
        string phone_sn = Request["phone_sn"];
        string page_sn = Request["page_sn"];
        string maxid = Request["max_id"];
        #endregion

        #region 验证值合法性
        // Appending "CS" and comparing with "CS" is true for both null and empty strings, so any
        // absent or blank parameter ends with info_error.
        if (nowusername + "CS" == "CS" || phone_sn + "CS" == "CS" || page_sn + "CS" == "CS" || maxid + "CS" == "CS") {
            Response.Write("info_error");
            return;
        }
        #endregion

        #region 验证pagesn值
        CheckAppPagesn cklogin = new CheckAppPagesn();
        // Only a result of 1 counts as a pass; any other value writes check_error.
        int ckresult = cklogin.check_pagesn(nowusername, phone_sn, page_sn);
        if (ckresult == 1) {/*验证通过*/
            string html = "";
            //获取当前人备忘录信息
            string memo_list = get_memo_list(nowusername, maxid);
            string memo_wait_deal_list = get_memo_wait_deal_list(nowusername);
            if (memo_list + "CS" != "CS") {
                html = html + "," + memo_list;
            }
            if (memo_wait_deal_list + "CS" != "CS") {
                html = html + "," + memo_wait_deal_list;
            }
            if (html + "CS" != "CS" && Left(html, 1) == ",") {
                html = Right(html, html.Length - 1);
            }
            if (html + "CS" != "CS" && Right(html, 1) == ",") {
                html = Left(html, html.Length - 1);
            }
            Response.Write("[" + html + "]");            
        } else {
            Response.Write("check_error");
        }
        #endregion
    }

    private string get_memo_wait_deal_list(string nowusername) {
        string html = "";
        DbConn db = new DbConn();
        string str_sqlText = "";
        // Single quotes in the username are doubled before it is placed inside the SQL literal.
        // There is no row limit, and the newest id comes first.
        str_sqlText = "SELECT id, memo_sort,memo_type, title, input_time,wait_deal FROM new_memo where wait_deal='1' and username='" + nowusername.Replace("'", "''") + "' order by id desc ";    

        string sub_JSON = "";
        DataSet ds = db.GetDataSet(str_sqlText, "menuTable");
        DataTable table = ds.Tables["menuTable"];
        // A missing table or zero rows leaves sub_JSON empty, so the method returns "".
        if (table != null && table.Rows.Count > 0) {
            string id = "";
            string title = "";
            string input_time = "";
            string memo_type = "";
            string wait_deal = "";
            string memo_sort = "";
            for (int i = 0; i < table.Rows.Count; i++) {
                sub_JSON = sub_JSON + "{\"sort\":\"memo_info\",";
                sub_JSON = sub_JSON + "\"sub_sort\":\"memo_list\",";
                id = table.Rows[i]["id"].ToString();
                sub_JSON = sub_JSON + "\"id\":\"" + id + "\",";
                // Title and memo_sort are URL-encoded, so quotes in them become %22 in the JSON
                // text, while id, memo_type and wait_deal are inserted as stored.
                title = System.Web.HttpUtility.UrlEncode(table.Rows[i]["title"].ToString());
                sub_JSON = sub_JSON + "\"title\":\"" + title + "\",";
                string temp_input_time = table.Rows[i]["input_time"].ToString();
                // A null column gives an empty string from ToString and falls back to the fixed
                // date. A non-empty value that Convert.ToDateTime cannot parse throws
                // FormatException.
                if (temp_input_time + "CS" != "CS") {
                    input_time = Convert.ToDateTime(temp_input_time).ToString("yyyy-MM-dd");
                } else {
                    input_time = "2010-01-01";
                }
                sub_JSON = sub_JSON + "\"input_time\":\"" + input_time + "\",";
                memo_sort = System.Web.HttpUtility.UrlEncode(table.Rows[i]["memo_sort"].ToString());
                sub_JSON = sub_JSON + "\"memo_sort\":\"" + memo_sort + "\",";
                memo_type = table.Rows[i]["memo_type"].ToString();
                sub_JSON = sub_JSON + "\"memo_type\":\"" + memo_type + "\",";
                wait_deal = table.Rows[i]["wait_deal"].ToString();
                sub_JSON = sub_JSON + "\"wait_deal\":\"" + wait_deal + "\"},";                
            }
        }
        if (sub_JSON + "CS" != "CS" && Left(sub_JSON, 1) == ",") {
            sub_JSON = Right(sub_JSON, sub_JSON.Length - 1);
        }
        if (sub_JSON + "CS" != "CS" && Right(sub_JSON, 1) == ",") {
            sub_JSON = Left(sub_JSON, sub_JSON.Length - 1);
        }
        if (sub_JSON + "CS" != "CS") {
            html = sub_JSON;
        }
        return html;
    }

    private string get_memo_list(string nowusername, string maxid) {//当前人备忘录信息
        string html = "";
        long maxid_value;
        // A max_id that does not parse as a long returns "", so the response then holds only the
        // wait_deal '1' memos. The parsed number is what goes into the SQL text.
        if (!long.TryParse(maxid, out maxid_value)) {
            return html;
        }
        DbConn db = new DbConn();
        string str_sqlText = "";
        // "top 10" with "order by id desc" picks the ten highest ids above maxid. For example,
        // max_id 0 with ids 1 to 25 yields 25 down to 16.
        str_sqlText = "SELECT top 10 id, memo_sort,memo_type, title, input_time,wait_deal FROM new_memo where wait_deal='0' and id>" + maxid_value + " and username='" + nowusername.Replace("'", "''") + "' order by id desc ";    

        string sub_JSON = "";
        DataSet ds = db.GetDataSet(str_sqlText, "menuTable");
        DataTable table = ds.Tables["menuTable"];
        if (table != null && table.Rows.Count > 0) {
            string id = "";
            string title = "";
            string input_time = "";
            string memo_type = "";
            string wait_deal = "";
            string memo_sort = "";
            for (int i = 0; i < table.Rows.Count; i++) {
                // Same record shape as get_memo_wait_deal_list, including sub_sort "memo_list", so
                // only the wait_deal value tells the two sets apart.
                sub_JSON = sub_JSON + "{\"sort\":\"memo_info\",";
                sub_JSON = sub_JSON + "\"sub_sort\":\"memo_list\",";
                id = table.Rows[i]["id"].ToString();
                sub_JSON = sub_JSON + "\"id\":\"" + id + "\",";
                title = System.Web.HttpUtility.UrlEncode(table.Rows[i]["title"].ToString());
                sub_JSON = sub_JSON + "\"title\":\"" + title + "\",";
                string temp_input_time = table.Rows[i]["input_time"].ToString();
                if (temp_input_time + "CS" != "CS") {
                    input_time = Convert.ToDateTime(temp_input_time).ToString("yyyy-MM-dd");
                } else {
                    input_time = "2010-01-01";
                }
                sub_JSON = sub_JSON + "\"input_time\":\"" + input_time + "\",";
                memo_sort = System.Web.HttpUtility.UrlEncode(table.Rows[i]["memo_sort"].ToString());
                sub_JSON = sub_JSON + "\"memo_sort\":\"" + memo_sort + "\",";
                memo_type = table.Rows[i]["memo_type"].ToString();
                sub_JSON = sub_JSON + "\"memo_type\":\"" + memo_type + "\",";
                wait_deal = table.Rows[i]["wait_deal"].ToString();
                sub_JSON = sub_JSON + "\"wait_deal\":\"" + wait_deal + "\"},";                
            }
        }
        if (sub_JSON + "CS" != "CS" && Left(sub_JSON, 1) == ",") {
            sub_JSON = Right(sub_JSON, sub_JSON.Length - 1);
        }
        if (sub_JSON + "CS" != "CS" && Right(sub_JSON, 1) == ",") {
            sub_JSON = Left(sub_JSON, sub_JSON.Length - 1);
        }
        if (sub_JSON + "CS" != "CS") {
            html = sub_JSON;
        }
        return html;
    }
    #region 字符串截取
    private string Left(string param, int length) {
        // Substring throws ArgumentOutOfRangeException when length exceeds the string. Callers
        // only pass 1 or Length minus 1 on non-empty strings.
        string result = param.Substring(0, length);
        return result;
    }
    private string Right(string param, int length) {
        // Takes the last length characters; for example, Right("abc", 2) gives "bc".
        string result = param.Substring(param.Length - length, length);
        return result;
    }
    #endregion
}
