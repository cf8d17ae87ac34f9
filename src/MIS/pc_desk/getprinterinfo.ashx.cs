/*
 * Authenticates a user with a token that changes every hour, then either checks whether a printer
 * site name is already taken or syncs one computer's printer list into cloud_printer_list. The
 * token is the lowercase SHA1 hex of the stored password followed by the UTC date and hour, and
 * the previous, current and next hour are all accepted. For "checkmul" the handler looks for other
 * rows that hold the same site. For "update" it sets the computer's rows to update_flag 0, updates
 * or inserts up to five submitted printers with flag 1, deletes leftover rows still at 0, and
 * writes each change to mis_action_log. Each reply written is a short plain string that starts
 * with an error or success code.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Data;
using System.Data.SqlClient;
using DbConnNameSpace;
using System.Text;

public class getPrinterInfo : IHttpHandler
{

    /// <summary>
    /// These fields carry request values between the steps of ProcessRequest, and IsReusable
    /// returns false, so an instance never holds values from an earlier request.
    /// </summary>
    protected string act = "";
    protected string computerSN = "";
    protected string UserName = "";
    protected string Token = "";
    protected string PrinterName = "";
    protected string PrinterSite = "";
    protected string PrinterStat = "";
    protected string[,] PrinterList = new string[6, 3];

    public void ProcessRequest(HttpContext pageContext)
    {

        DbConn myDbConn = new DbConn();

        // filterWord removes quotes, percent, hash, semicolon and spaces, so the name looked up
        // can differ from the raw parameter.
        UserName = filterWord(pageContext.Request["UserName"]);
        Token = filterWord(pageContext.Request["Token"]);
        // The check below appends "CS" so that null acts like an empty string: the user name must
        // be 1 to 24 characters and the token exactly 40, the length of SHA1 hex. A non-empty
        // errString ends the request.
        string errString = "";
        //对用户Token进行验证
        if (UserName + "CS" != "CS" && (UserName + "CS").Length < 27 && (Token + "CS").Length == 42)
        {
            string pwdstr = "";

            string mySqlStr = "SELECT password FROM userinf WHERE username='" + UserName + "'";
            DataSet passwordDataSet = myDbConn.GetDataSet(mySqlStr, "userPasswordTable");
            DataTable passwordTable = passwordDataSet.Tables["userPasswordTable"];

            if (passwordTable != null && passwordTable.Rows.Count > 0)
            {
                // Only the first matching row's password is used to build the expected tokens.
                pwdstr = passwordTable.Rows[0]["password"].ToString();


                //根据密码动态生成数据
                string nowDateStr, nowDateHourStr, nowDateHourOwnStr, nowDateHourUpStr, nowDateHourDownStr, nextHourMd5Str, ownHourMd5Str, prevHourMd5Str;

                DateTime dtime = new DateTime();

                // The date part always comes from the current hour. At UTC hour 14 the suffixes
                // are date+13, date+14 and date+15, while at hour 00 the "previous" suffix is the
                // same date plus 23.
                dtime = DateTime.UtcNow;
                nowDateStr = dtime.ToString("yyyyMMdd");
                nowDateHourDownStr = nowDateStr + dtime.AddHours(-1).ToString("HH");
                nowDateHourOwnStr = nowDateStr + dtime.ToString("HH");
                nowDateHourUpStr = nowDateStr + dtime.AddHours(1).ToString("HH");


                // The hash is SHA1 despite the Md5 names, and it is lowercased to compare with the
                // token.
                prevHourMd5Str = FormsAuthentication.HashPasswordForStoringInConfigFile(pwdstr + nowDateHourDownStr, "SHA1").ToLower();
                ownHourMd5Str = FormsAuthentication.HashPasswordForStoringInConfigFile(pwdstr + nowDateHourOwnStr, "SHA1").ToLower();
                nextHourMd5Str = FormsAuthentication.HashPasswordForStoringInConfigFile(pwdstr + nowDateHourUpStr, "SHA1").ToLower();

                // A token built for any of the three hours passes, which allows for about one hour
                // of clock drift either way.
                if (Token != prevHourMd5Str && Token != ownHourMd5Str && Token != nextHourMd5Str)
                {
                    errString = "error1:password_error.";
                }
            }
            else
            {
                errString = "error2:username_error.";
            }
        }
        else
        {
            errString = "error3:username_or_password_format_error.";
        }



        // Authentication errors stop here, before any printer data is read.
        if (errString != "")
        {
            pageContext.Response.ContentType = "text/html";
            pageContext.Response.Write(errString);
            return;
        }


        act = pageContext.Request["act"];
        // act is only compared, never put into SQL, so it is not filtered. Comparing (act +
        // "CS").ToLower() makes the match case-insensitive and null-safe.
        computerSN = filterWord(pageContext.Request["computerSN"]);

        //以下是判断当前打印机是否已经存在
        if ((act + "CS").ToLower() == "checkmulcs" && computerSN != "")
        {
            PrinterName = pageContext.Request["PrinterName"];
            PrinterSite = pageContext.Request["PrinterSite"];

            // Both values must be non-empty, and each raw value must be at most 499 characters
            // before decoding.
            if (PrinterName + "CS" != "CS" && PrinterSite + "CS" != "CS" && (PrinterName + "CS").Length < 502 && (PrinterSite + "CS").Length < 502)
            {
                // Clients send '$' in place of '%' in URL escapes. For example, "A$20B" decodes to
                // "A B", and filterWord then strips the space to give "AB".
                PrinterName = filterWord(HttpUtility.UrlDecode(PrinterName.Replace("$", "%"), System.Text.Encoding.UTF8));
                PrinterSite = filterWord(HttpUtility.UrlDecode(PrinterSite.Replace("$", "%"), System.Text.Encoding.UTF8));

                // Matches any row with this site except the row for the same computer and printer
                // name, so a printer keeping its own site is not a conflict.
                string mySqlStr = "SELECT id FROM cloud_printer_list WHERE not (computerSN='" + computerSN + "' and PrinterName='" + PrinterName + "') and PrinterSite='" + PrinterSite + "'";
                DataSet printerinfDataSet = myDbConn.GetDataSet(mySqlStr, "PrinterListTable");
                DataTable printerinfTable = printerinfDataSet.Tables["PrinterListTable"];

                if (printerinfTable != null && printerinfTable.Rows.Count > 0)
                {
                    pageContext.Response.ContentType = "text/html";
                    pageContext.Response.Write("error4:PrinterSite_already_exist.");
                    return;
                }

                pageContext.Response.ContentType = "text/html";
                pageContext.Response.Write("success:PrinterSite_not_exist.");
                return;
            }


            // Reached when the name or site is missing or too long.
            pageContext.Response.ContentType = "text/html";
            pageContext.Response.Write("error5:PrinterName_PrinterSite_format_error.");
            return;

        }
        //以上是判断当前打印机是否已经存在

        //以下是上传数据到数据库
        if ((act + "CS").ToLower() == "updatecs")
        {

            string logIPstr = "";
            // REMOTE_ADDR is preferred. The proxy headers are consulted only when it is null.
            if (pageContext.Request.ServerVariables["REMOTE_ADDR"] != null)
            {
                logIPstr = pageContext.Request.ServerVariables["REMOTE_ADDR"].ToString();
            }
            else if (pageContext.Request.ServerVariables["HTTP_VIA"] != null)
            {
                if (pageContext.Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
                    logIPstr = filterWord(pageContext.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString());
                else
                    logIPstr = pageContext.Request.UserHostAddress;
            }
            else
                logIPstr = pageContext.Request.UserHostAddress;


            // Every row of this computer is set to flag 0 first. Rows resent below go back to 1,
            // and any left at 0 are removed at the end.
            myDbConn.ExecSQL("update cloud_printer_list set update_flag=0 WHERE computerSN='" + computerSN + "';");

            // Holds the computer's stored names as "|P1|P2|", so membership is tested by searching
            // for "|name|".
            string printerNamesString = "|";

            string mySqlStr = "SELECT PrinterName FROM cloud_printer_list WHERE computerSN='" + computerSN + "'";
            DataSet printerNamesDataSet = myDbConn.GetDataSet(mySqlStr, "PrinterListTable");
            DataTable printerNamesTable = printerNamesDataSet.Tables["PrinterListTable"];

            if (printerNamesTable != null && printerNamesTable.Rows.Count > 0)
            {
                for (int i = 0; i < printerNamesTable.Rows.Count; i++)
                {
                    printerNamesString += printerNamesTable.Rows[i]["PrinterName"].ToString() + "|";
                }
            }


            // Reads slots PrinterName1 to PrinterName5. A slot with a missing or overlong name or
            // site is skipped.
            for (int i = 1; i < 6; i++)
            {
                PrinterName = pageContext.Request["PrinterName" + i];
                PrinterSite = pageContext.Request["PrinterSite" + i];
                PrinterStat = pageContext.Request["PrinterStat" + i];

                if (PrinterName + "CS" != "CS" && PrinterSite + "CS" != "CS" && (PrinterName + "CS").Length < 502 && (PrinterSite + "CS").Length < 502)
                {
                    PrinterName = filterWord(HttpUtility.UrlDecode(PrinterName.Replace("$", "%"), System.Text.Encoding.UTF8));
                    PrinterSite = filterWord(HttpUtility.UrlDecode(PrinterSite.Replace("$", "%"), System.Text.Encoding.UTF8));
                    PrinterStat = filterWord(HttpUtility.UrlDecode(PrinterStat.Replace("$", "%"), System.Text.Encoding.UTF8));

                    // A matched name is cut from the list, so after the loop the list holds only
                    // stored names that were not resent.
                    if (printerNamesString.IndexOf("|" + PrinterName + "|") > -1)
                    {
                        printerNamesString = printerNamesString.Replace("|" + PrinterName + "|", "|");
                        // The row update and its log entry run in one batch. The update restores
                        // update_flag to 1.
                        myDbConn.ExecSQL("update cloud_printer_list set PrinterSite='" + PrinterSite + "',PrinterStat='" + PrinterStat + "',input_IP='" + logIPstr + "',inputor='" + UserName + "',update_time=getdate(),update_flag=1 WHERE computerSN='" + computerSN + "' and PrinterName='" + PrinterName + "';insert mis_action_log (source_sort,source_id,inputor,input_time,user_IP,description) Values ('系统维护设置','','" + UserName + "',getdate(),'" + logIPstr + "','更新云打印机列表：" + PrinterSite + "(" + PrinterName + ")');");
                    }
                    else
                    {
                        // A name the computer did not have is inserted with flag 1 and logged.
                        myDbConn.ExecSQL("insert into cloud_printer_list (computerSN,PrinterName,PrinterSite,PrinterStat,update_time,update_flag,input_IP,inputor,input_time) values ('" + computerSN + "','" + PrinterName + "','" + PrinterSite + "','" + PrinterStat + "',getdate(),1,'" + logIPstr + "','" + UserName + "',getdate());insert mis_action_log (source_sort,source_id,inputor,input_time,user_IP,description) Values ('系统维护设置','','" + UserName + "',getdate(),'" + logIPstr + "','新增云打印机列表：" + PrinterSite + "(" + PrinterName + ")');");
                    }

                }


            }


            // The bare list "|" has length 1. "|ab|" (length 4) passes, but a single one-character
            // leftover such as "|a|" (length 3) does not trigger the cleanup.
            if (printerNamesString.Length > 3)
            {
                string oldPrinterNamesString = "|";
                // Selects the rows that no slot refreshed, which are still at flag 0.
                string mySqlStr1 = "SELECT PrinterName,PrinterSite FROM cloud_printer_list WHERE computerSN='" + computerSN + "' and update_flag=0";
                DataSet oldPrinterNamesDataSet = myDbConn.GetDataSet(mySqlStr1, "PrinterSiteListTable");
                DataTable oldPrinterNamesTable = oldPrinterNamesDataSet.Tables["PrinterSiteListTable"];

                if (oldPrinterNamesTable != null && oldPrinterNamesTable.Rows.Count > 0)
                {
                    for (int i = 0; i < oldPrinterNamesTable.Rows.Count; i++)
                    {

                        // Builds the log text as "Site(Name)|" entries for every row about to be
                        // deleted.
                        oldPrinterNamesString += oldPrinterNamesTable.Rows[i]["PrinterSite"].ToString() + "(" + oldPrinterNamesTable.Rows[i]["PrinterName"].ToString() + ")|";
                    }

                    // Deletes the stale rows and logs them in one batch.
                    myDbConn.ExecSQL("delete from cloud_printer_list WHERE computerSN='" + computerSN + "' and update_flag=0;insert mis_action_log (source_sort,source_id,inputor,input_time,user_IP,description) Values ('系统维护设置','','" + UserName + "',getdate(),'" + logIPstr + "','删除云打印机列表：" + oldPrinterNamesString + "');");
                }

            }







            // Success is reported even when no slot held valid data.
            pageContext.Response.ContentType = "text/html";
            pageContext.Response.Write("success:Printer_update_OK.");
        }
        //以上是上传数据到数据库


    }






    private static string Right(string param, int length)
    {
        string result = param;
        if (param.Length > length)
        {
            result = param.Substring(param.Length - length, length);
        }
        return result;
    }

    private string Left(string param, int length)
    {
        string result = param;
        if (param.Length > length)
        {
            result = param.Substring(0, length);
        }
        return result;

    }



    /// <summary>
    /// A null input passes through unchanged because null + "CS" equals "CS". Otherwise the six
    /// characters are removed wherever they appear.
    /// </summary>
    private string filterWord(string tmpStr)
    {
        if (tmpStr + "CS" != "CS")
        {
            tmpStr = tmpStr.Replace("'", "");
            tmpStr = tmpStr.Replace("\"", "");
            tmpStr = tmpStr.Replace("%", "");
            tmpStr = tmpStr.Replace("#", "");
            tmpStr = tmpStr.Replace(";", "");
            tmpStr = tmpStr.Replace(" ", "");
        }
        return tmpStr;
    }





    /// <summary>
    /// Returning false makes ASP.NET create a new handler for each request, which the per-request
    /// fields rely on.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
