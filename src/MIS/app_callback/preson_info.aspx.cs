/*
 * Answers a mobile app callback with one user's contact details as a JSON array. Page_Load reads
 * username, phone_sn and page_sn from the request. If any is empty it writes "info_error".
 * Otherwise it asks CheckAppPagesn.check_pagesn to validate the three values and writes
 * "check_error" unless the result is 1. On success it loads the user's profile into page fields,
 * queries stafaddressinf for that username and writes the rows as "[...]". The typesn flag carries
 * the failure state, so each later stage runs only while it is still 0.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;




    public class MIS_app_callback_preson_info : System.Web.UI.Page
    {
  
        /// <summary>
        /// Page_Load sets this from the request before any query runs, and get_preson_inf filters
        /// on it, so it must be assigned first.
        /// </summary>
        protected string user_username = "";
        protected string user_name = "";
        protected string user_dept = "";
        /// <summary>
        /// get_user_info restores this fixed fallback value when the database column is empty.
        /// </summary>
        protected string user_assist_position_all_code = "jalnevik2015";
        protected string user_position_all_code = "";
       
        protected void Page_Load(object sender, EventArgs e)
        {

            string username = Request["username"];
            user_username = username;



            string phone_sn = Request["phone_sn"];
            string page_sn = Request["page_sn"];


            int typesn = 0;
            // Appending "" turns a null request value into "", so missing and empty parameters are
            // both rejected.
            if (username + "" == "" || phone_sn + "" == "" || page_sn + "" == "")
            {
                Response.Write("info_error");
                typesn = 1;
                Response.End();
            }


            if (typesn == 0)
            {
                CheckAppPagesnNamespace.CheckAppPagesn CheckAppPagesn_vb = new CheckAppPagesnNamespace.CheckAppPagesn();
                int CheckResult = CheckAppPagesn_vb.check_pagesn(username, phone_sn, page_sn);


                // Any result other than exactly 1 counts as a failed check.
                if (CheckResult != 1)//如果没有通过
                {
                    Response.Write("check_error");
                    typesn = 1;
                    Response.End();
                }

            }



            if (typesn == 0)
            {
                get_user_info(username);//获取当前用户的信息，保存到几个系统变量


                // When no rows match this returns "", so the response is then "[]".
                string all_inf = get_preson_inf();


                Response.Write("[" + all_inf + "]");
            }

   
        }


        /// <summary>
        /// Builds one JSON object per row and joins them with commas; for example, two rows give
        /// "{...},{...}" once the trailing comma is removed.
        /// </summary>
        private string get_preson_inf()
        {

            string all_inf = "";
            //连接数据库()
            DbConnNameSpace.DbConn DBConn_vb = new DbConnNameSpace.DbConn();



            string str1 = "";

            // Doubling single quotes keeps a name such as O'Neil inside the SQL string literal.
            str1 = "select ID ,companytel,sub_companytel,fax,sex,handset,sub_handset,QQ,callset from stafaddressinf where username='" + (user_username + "").Replace("'", "''") + "'";



            string json_string = "";
            ClearHtmlNamespace.ClearHtml HtmlClear = new ClearHtmlNamespace.ClearHtml();

            HtmlToNtextNameSpace.HtmlToNtext HtmlToN_vb = new HtmlToNtextNameSpace.HtmlToNtext();

            System.Data.DataSet HelperDS1 = DBConn_vb.GetDataSet(str1, "menuTable");
            System.Data.DataTable mytable = HelperDS1.Tables["menuTable"];

            if (mytable != null && mytable.Rows.Count > 0)
            {
                for (int i = 0; i < mytable.Rows.Count; i++)
                {
                    string ID = mytable.Rows[i]["ID"].ToString();
                    string companytel = mytable.Rows[i]["companytel"].ToString();
                    string sub_companytel = mytable.Rows[i]["sub_companytel"].ToString();
                    string fax = mytable.Rows[i]["fax"].ToString();
                    string sex = mytable.Rows[i]["sex"].ToString();
                    string handset = mytable.Rows[i]["handset"].ToString();
                    string sub_handset = mytable.Rows[i]["sub_handset"].ToString();
                    string QQ = mytable.Rows[i]["QQ"].ToString();
                    string callset = mytable.Rows[i]["callset"].ToString();


                    // ID is written as it is, while every other value is URL-encoded, so quotes or
                    // backslashes appear as %22 or %5C and the client must URL-decode each value.
                    json_string = json_string + "{\"id\":\"" + ID + "\",";
                    json_string = json_string + "\"companytel\":\"" + HttpUtility.UrlEncode(companytel) + "\",";
                    json_string = json_string + "\"sub_companytel\":\"" + HttpUtility.UrlEncode(sub_companytel) + "\",";
                    json_string = json_string + "\"fax\":\"" + HttpUtility.UrlEncode(fax) + "\",";
                    json_string = json_string + "\"sex\":\"" + HttpUtility.UrlEncode(sex) + "\",";
                    json_string = json_string + "\"handset\":\"" + HttpUtility.UrlEncode(handset) + "\",";
                    json_string = json_string + "\"sub_handset\":\"" + HttpUtility.UrlEncode(sub_handset) + "\",";
                    json_string = json_string + "\"QQ\":\"" + HttpUtility.UrlEncode(QQ) + "\",";
                    json_string = json_string + "\"callset\":\"" + HttpUtility.UrlEncode(callset) + "\"},";


                }
            }

            #region 自动去除","符号-----------start
            if (json_string + "" != "" && Left(json_string, 1) == ",")
            {
                json_string = Right(json_string, json_string.Length - 1);
            }

            // Every object ends with ",", so this removes the last one by keeping Length - 1
            // characters.
            if (json_string + "" != "" && Right(json_string, 1) == ",")
            {
                json_string = Left(json_string, json_string.Length - 1);
            }

            if (json_string + "" != "")
            {
                all_inf = json_string;
            }

           

            #endregion


            return all_inf;
        }


        //取得字符串左侧几位
        private string Left(string param, int length)
        {
            string result = "";
            // An empty string returns "" without calling Substring; a length greater than
            // param.Length still makes Substring throw.
            if (param.Length > 0)
            {
                result = param.Substring(0, length);
            }
            return result;
        }

        //取得字符串右侧几位
        private string Right(string param, int length)
        {

            string result = "";
            if (param.Length > 0)
            {
                // Starts at Length - length; for example, Right("abc,", 1) starts at index 3 and
                // returns ",".
                result = param.Substring(param.Length - length, length);
            }
            return result;

        }






        private void get_user_info(string username)
        {

            // Only the first matching row of userinf_view is read; if none match, the fields keep
            // their initial values.
            string strSQL = "select name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + (username + "").Replace("'", "''") + "'";

            DbConnNameSpace.DbConn DBConn_vb = new DbConnNameSpace.DbConn();
            System.Data.DataSet HelperDS1 = DBConn_vb.GetDataSet(strSQL, "menuTable");
            System.Data.DataTable mytable = HelperDS1.Tables["menuTable"];

            if (mytable != null && mytable.Rows.Count > 0)
            {
                user_name = mytable.Rows[0]["name"].ToString();
                user_dept = mytable.Rows[0]["userdept"].ToString();
                user_position_all_code = mytable.Rows[0]["position_all_code"].ToString();
                user_assist_position_all_code = mytable.Rows[0]["assist_position_all_code"].ToString();

                // An empty assist code is replaced with the same fixed value the field starts
                // with, so it is never left empty after a match.
                if (user_assist_position_all_code + "" == "")
                {
                    user_assist_position_all_code = "jalnevik2015";
                }

            }

        }//获取当前用户的信息，保存到几个系统变量



    }//MIS_app_callback_preson_info
