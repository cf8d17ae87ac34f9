/*
 * Lets a print client machine, identified by a serial number, fetch its queued print tasks. It
 * first checks that the machine has a printer row that is idle or has been busy for more than ten
 * minutes. It then authenticates the user by comparing a token with SHA1 hashes of the stored
 * password plus the previous, current or next UTC hour. On success it purges tasks older than an
 * hour and returns the remaining tasks as pipe-delimited records. Every failure writes a short
 * "errorN:" or "printing:" text instead.
 */
using System;
using System.Data;
using DbConnNameSpace;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;

// getprinterinfo.ashx declares the same class name; this one lives in its own namespace so both build into Site.dll
namespace getprinttasklist {
public class getPrinterInfo : IHttpHandler
{
    /// <summary>
    /// Request values are kept in instance fields, which is why IsReusable returns false.
    /// </summary>
    protected string MaxID = "0";
    protected string computerSN = "";
    protected string UserName = "";
    protected string Token = "";

    protected string PrinterName = "";
    protected string PrinterSite = "";
    protected string print_sort = "";
    protected string inputor = "";
    protected string input_time = "";
    protected string tmpValue = "";

    public void ProcessRequest(HttpContext pageContext)
    {
        DbConn myConnMy = new DbConn();
        int returnValue = 0;
        string strReturn = "error0:no_data.";

        computerSN = filterWord(pageContext.Request["computerSN"]);
        // The filtered serial must be exactly 40 characters. Appending "CS" keeps a missing
        // parameter from throwing, since null + "CS" is "CS", of length 2.
        if ((computerSN + "CS").Length == 42)
        {
            //先检查是否存在这台计算机连接过
            string mySql = "SELECT top 1 id FROM cloud_printer_list WHERE computerSN='" + computerSN + "' and (PrintTaskStatus=0 or (PrintTaskStatus=1 and PrintTaskUpdateTime<'" + DateTime.Now.AddMinutes(-10) + "'))";
            // The query matches an idle printer (status 0) or a busy one (status 1) whose last
            // update is over ten minutes old, so a stalled job does not block the machine
            // indefinitely.
            DataSet myData = myConnMy.GetDataSet(mySql, "PrintingListTable");
            DataTable myTable = myData.Tables["PrintingListTable"];
            if (myTable != null && myTable.Rows.Count > 0)
            {
                returnValue = 1;
            }
            else
            {
                strReturn = "printing:not_get_data.";
            }
        }

        if (returnValue == 1)
        {
            //匹配用户名和密码,加入CS是因为,如果没有传用户名，将会报错
            UserName = filterWord(pageContext.Request["UserName"]);
            Token = filterWord(pageContext.Request["Token"]);
            int TokenState = 0;

            // UserName must be non-empty and at most 24 characters. Token must be exactly 40
            // characters, the length of a hex SHA1 digest.
            if (UserName + "CS" != "CS" && (UserName + "CS").Length < 27
                && (Token + "CS").Length == 42)
            {
                string password = "";
                string mySql3 = "SELECT password FROM userinf WHERE username='" + UserName + "'";
                DataSet myData3 = myConnMy.GetDataSet(mySql3, "userPasswordTable");
                DataTable myTable3 = myData3.Tables["userPasswordTable"];
                if (myTable3 != null && myTable3.Rows.Count > 0)
                {
                    password = myTable3.Rows[0]["password"].ToString();

                    DateTime dt = new DateTime();
                    dt = DateTime.UtcNow;
                    string strDate;
                    string strH9;
                    string strH10;
                    string strH11;
                    strDate = dt.ToString("yyyyMMdd");
                    // Three hour stamps are accepted, so a token built in an adjacent hour still
                    // matches. For example, at 13:xx UTC the stamps end in 12, 13 and 14, and
                    // AddHours carries the stamp across midnight into the neighbouring day.
                    strH9 = dt.AddHours(-1).ToString("yyyyMMddHH");
                    strH10 = strDate + dt.ToString("HH"); //当前时间
                    strH11 = dt.AddHours(1).ToString("yyyyMMddHH");

                    // HashPasswordForStoringInConfigFile returns uppercase hex, so the result is
                    // lowercased to compare with the token as sent.
                    string password_change_h9 = FormsAuthentication.HashPasswordForStoringInConfigFile(password + strH9, "SHA1").ToLower();
                    string password_change_h10 = FormsAuthentication.HashPasswordForStoringInConfigFile(password + strH10, "SHA1").ToLower();
                    string password_change_h11 = FormsAuthentication.HashPasswordForStoringInConfigFile(password + strH11, "SHA1").ToLower();

                    //通过token匹配密码
                    if (Token == password_change_h9 || Token == password_change_h10 || Token == password_change_h11)
                    {
                        TokenState = 1;
                    }
                    else
                    {
                        strReturn = "error1:password_error.";
                    }

                }
                else
                {
                    strReturn = "error2:username_error.";
                }
            }
            else
            {
                strReturn = "error3:username_or_password_format_error.";
            }

            // The purge runs before the select, so tasks more than an hour old are not returned.
            if (TokenState == 1)
            {
                //顺便删除超过1小时的打印任务
                myConnMy.ExecSQL("delete from cloud_print_task_list WHERE input_time<'" + System.DateTime.Now.AddMinutes(-60) + "';");

                string mySql2 = "";
                string strReturnValue2 = "|";
                string strReturnValue = "|";
                mySql2 = "SELECT cloud_print_task_list.id, cloud_print_task_list.PrinterName, cloud_print_task_list.print_sort, cloud_print_task_list.inputor, cloud_print_task_list.input_time FROM cloud_print_task_list LEFT OUTER JOIN cloud_printer_list ON cloud_print_task_list.printer_id = cloud_printer_list.id WHERE cloud_printer_list.PrinterStat='在线' and cloud_print_task_list.computerSN='" + computerSN + "' order by cloud_print_task_list.id asc";
                // The query returns only tasks for this computerSN whose printer row is marked
                // online ('在线'), oldest id first.
                DataSet myData2 = myConnMy.GetDataSet(mySql2, "PrintTaskListTable");
                DataTable myTable2 = myData2.Tables["PrintTaskListTable"];
                if (myTable2 != null && myTable2.Rows.Count > 0)
                {
                    for (int k = 0; k < myTable2.Rows.Count; k++)
                    {
                        MaxID = myTable2.Rows[k]["id"].ToString();
                        strReturnValue2 = strReturnValue2 + MaxID + "|";

                        print_sort = myTable2.Rows[k]["print_sort"].ToString();
                        PrinterName = myTable2.Rows[k]["PrinterName"].ToString();
                        input_time = myTable2.Rows[k]["input_time"].ToString();
                        inputor = myTable2.Rows[k]["inputor"].ToString();

                        // Each record is id, sort, printer, time and inputor joined by commas,
                        // then URL-encoded as UTF-8. Commas or pipes inside values therefore
                        // become %2C or %7C and cannot break the delimiters. Two tasks give
                        // "success:|rec1|rec2|".
                        tmpValue = HttpUtility.UrlEncode(MaxID + "," + print_sort + "," + PrinterName + "," + input_time + "," + inputor, System.Text.Encoding.UTF8);
                        strReturnValue = strReturnValue + tmpValue + "|";
                    }
                }
                // With no matching rows the response is "success:no_task".
                if (strReturnValue == "|") { strReturnValue = "no_task"; }
                strReturn = "success:" + strReturnValue;
            }
        }
        pageContext.Response.ContentType = "text/html";
        pageContext.Response.Write(strReturn);
    }

    private string filterWord(string tmpStr)
    {
        // A null value is returned unchanged. Otherwise single and double quotes, percent signs,
        // hashes, semicolons and spaces are removed, so "a b;c" becomes "abc".
        if (tmpStr + "CS" != "CS")
        {
            tmpStr = tmpStr.Replace("'", "");
            tmpStr = tmpStr.Replace("\"", "");
            tmpStr = tmpStr.Replace("%", "");
            tmpStr = tmpStr.Replace("#", "");
            tmpStr = tmpStr.Replace(";", "");
            tmpStr = tmpStr.Replace(" ", ""); //去除空格
        }
        return tmpStr;
    }

    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

}
}
