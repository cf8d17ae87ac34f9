/*
 * Resets a cloud printer's print task status to 0 once a request proves it knows a user's password
 * through a time-based token. ProcessRequest cleans the three request values with filterWord,
 * checks their lengths, reads the user's stored password, and compares the token with SHA1 hashes
 * of that password plus an hour stamp. The update runs only after a match, and every outcome is
 * written back as a plain text code.
 */
using System;
using System.Web.Security;
using System.Data;
using System.Web;
using DbConnNameSpace;

public class cloudPrinterReset : IHttpHandler {
    /// <summary>
    /// These fields are overwritten on each request; IsReusable returns false, so the handler is
    /// not reused across requests.
    /// </summary>
    protected string computerSN = "";
    protected string UserName = "";//账号
    protected string Token = "";//SHA1

    public void ProcessRequest(HttpContext pageContext) {
        DbConnNameSpace.DbConn Db = new DbConnNameSpace.DbConn();

        string RetValue = "error0:no_data.";

        computerSN = filterWord(pageContext.Request["computerSN"]);
        UserName = filterWord(pageContext.Request["UserName"]);
        Token = filterWord(pageContext.Request["Token"]);

        int isValidLogin = 0;
        // Appending "CS" makes a null value count as empty, so the serial and token must be
        // exactly 40 characters and the username 1 to 24.
        if ((computerSN + "CS").Length == 42 && (UserName + "CS" != "CS") && (UserName + "CS").Length < 27 && (Token + "CS").Length == 42) {
            string password = "";
            string sql = "SELECT password FROM userinf WHERE username='" + UserName + "'";
            DataSet ds = Db.GetDataSet(sql, "userPasswordTable");
            DataTable dt = ds.Tables["userPasswordTable"];
            if (dt != null && (dt.Rows.Count > 0)) {
                password = dt.Rows[0]["password"].ToString();

                DateTime dtNoew = new DateTime();
                dtNoew = DateTime.UtcNow;
                string YMD = dtNoew.ToString("yyyyMMdd");
                // At 14:xx UTC the accepted suffixes are today's date followed by 13, 14 and 15,
                // allowing about an hour of clock drift either way.
                string prevTimeparam = YMD + dtNoew.AddHours(-1).ToString("HH");
                string nowTimeparam = YMD + dtNoew.ToString("HH");
                string nextTimeparam = YMD + dtNoew.AddHours(1).ToString("HH");

                // 比为小写
                string md5valuePreH = FormsAuthentication.HashPasswordForStoringInConfigFile(password + prevTimeparam, "SHA1").ToLower();
                string md5valueNowH = FormsAuthentication.HashPasswordForStoringInConfigFile(password + nowTimeparam, "SHA1").ToLower();
                string md5valueNextH = FormsAuthentication.HashPasswordForStoringInConfigFile(password + nextTimeparam, "SHA1").ToLower();

                // The hashes were lowercased, so a token sent in uppercase hex never matches.
                if (Token == md5valuePreH || Token == md5valueNowH || Token == md5valueNextH) {
                    isValidLogin = 1;
                }
                else {
                    RetValue = "error1:password_error.";
                }
            }
            else {
                RetValue = "error2:username_error.";
            }

        }
        else {
            RetValue = "error3:username_or_password_format_error.";
        }

        if (isValidLogin == 1) {

            // Success is reported whether or not any row has this serial.
            Db.ExecSQL("update cloud_printer_list set PrintTaskStatus=0 WHERE  computerSN='" + computerSN + "';");
            RetValue = "success:already_modify_print_status.";
        }


        pageContext.Response.ContentType = "text/html";
        pageContext.Response.Write(RetValue);
    }

    private string filterWord(string tmpStr) {
        // Null is returned unchanged; removing characters can shorten a value so it fails the
        // later length checks.
        if (tmpStr + "CS" != "CS") {
            // 去除参数中特殊符号，防止sql注入
            tmpStr = tmpStr.Replace("'", "");   // 不能要单引号
            tmpStr = tmpStr.Replace("\"", ""); //不能要双引号
            tmpStr = tmpStr.Replace("%", "");   // 不能要
            tmpStr = tmpStr.Replace("#", "");   // 不能要
            tmpStr = tmpStr.Replace(";", "");   // 不能要
            tmpStr = tmpStr.Replace(" ", "");   // 不能要
        }
        return tmpStr;
    }

    public bool IsReusable {
        get {
            return false;
        }
    }

}
