/*
 * Accepts a base64 data-URI image posted in the request body, saves it as a file under
 * files\attmgn\<year>\<month>\ and answers with a one-element JSON array holding a success flag,
 * the optional imgid and the URL-encoded file path. Page_Load first authenticates the caller
 * through one of three login channels and checks that the user from the oabusyusername cookie has
 * a userinf row. It then decodes the body, takes the first CRLF-separated line that starts with
 * "data:image/" and strips a known MIME prefix. GetImageFromBase64 builds the bitmap and records
 * the decoded byte count in attmgn_filesize, which the upload backup list insert then uses, so it
 * must run before that insert.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.IO;
using UserEfficacyNameSpace;
using DbconnPriverioNameSpace;
using DbConnNameSpace;

public partial class MIS_app_callback_save_compress_b64img : System.Web.UI.Page
{
    /// <summary>
    /// Extension taken from the data-URI prefix; it is also used as the saved file's extension.
    /// </summary>
    protected String extname = "";
    protected String username = "";
    protected String return_pathname = "";
    /// <summary>
    /// Accumulates the JSON object text that is written wrapped in square brackets.
    /// </summary>
    protected String sql_result = "";
    protected String imgid = "";

     /*--文件上传用到-----start-------------*/
    protected String attmgn_year = "";
    protected String attmgn_month = "";
    protected String attmgn_filename = "";
    /// <summary>
    /// Decoded image size in bytes as text, filled in by GetImageFromBase64.
    /// </summary>
    protected String attmgn_filesize = "";
    /*--文件上传用到-----end---------------*/

    /*验证是否登录 start*/
    protected String lguserid = "";
    protected String lgpwd = "";
    protected String lgname = "";
    /*验证是否登录 end*/

    /*论坛身份验证用到 start*/
    protected String now_username = "";
    protected String user_dept = "";
    protected String user_name = "";
    /*论坛身份验证用到 end*/
    protected void Page_Load(object sender, EventArgs e)
    {
        // Appending "CS" and comparing with "CS" is true only when the value is null or empty,
        // since null + "CS" is "CS". Channels are tried in order: WeChat openid cookie, then app
        // verify cookie, then the fsc request value; without any of them the request is refused.
        if (Common.GetCookie("oabusywxopenid") + "CS" != "CS")
        {//微信端
            UserEfficacy UserEfficacy_1 = new UserEfficacy();
            int ret_userefficacy = UserEfficacy_1.wx_GetUserEfficacy();
            // A positive result from the validator means the check failed, and the request ends
            // with that channel's error token.
            if (ret_userefficacy > 0)
            {
                Response.Write("info_error_wxoa");
                return;
            }
        }
        else
        {
            if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS")
            {
                UserEfficacy UserEfficacy_1 = new UserEfficacy();
                int ret_userefficacy = UserEfficacy_1.AppXxt_GetUserEfficacy();
                if (ret_userefficacy > 0)
                {
                    Response.Write("info_error_app_dqxxt");
                    return;
                }
            }
            else
            {
                if (Request["fsc"] + "CS" != "CS")
                {
                    UserEfficacy UserEfficacy_1 = new UserEfficacy();
                    int ret_userefficacy = UserEfficacy_1.mbapp_GetUserEfficacy();
                    if (ret_userefficacy > 0)
                    {
                        Response.Write("info_error_oa");
                        return;
                    }
                }
                else
                {
                    Response.Write("info_error");
                    return;
                }
            }
        }
        // The field starts empty, so at this point the name is read from the cookie and must exist
        // in userinf.
        if (username + "CS" == "CS")
        {
            username = Common.GetCookie("oabusyusername");
            if (!checkHasUserinf(username))
            {
                Response.Write("info_error2");//无用户信息
                return;

            }
        }
        String data = "";
        imgid = Common.FilterWord(Request["imgid"] ?? "");
        Stream strRequestStream = HttpContext.Current.Request.InputStream;
        // An empty body produces no response text at all.
        if (strRequestStream.Length > 0)
        {
            Byte[] bArr = new Byte[strRequestStream.Length];
            strRequestStream.Read(bArr, 0, (Int32)strRequestStream.Length);
            // The body is URL-decoded first and then HTML-entity-decoded before the lines are
            // split.
            String b64img_str = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(System.Text.Encoding.Default.GetString(bArr)));
            string ao = b64img_str;
            String[] b64img_ary = ao.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            for (int i = 0; i < b64img_ary.Length; i++)
            {
                // Padding to at least 11 characters keeps Substring from throwing on short lines;
                // 11 is the length of "data:image/".
                if ((b64img_ary[i] + "CSCSCSCSCSC").Substring(0, 11) == "data:image/")
                {
                    data = b64img_ary[i];
                    data = data.Trim();
                    String jpeg_str = "data:image/jpeg;base64,";
                    String png_str = "data:image/png;base64,";
                    String gif_str = "data:image/gif;base64,";
                    String bmp_str = "data:image/bmp;base64,";
                    String jpg_str = "data:image/jpg;base64,";
                    // Only five prefixes are recognised. If a line matches "data:image/" but none
                    // of them, data keeps its prefix, and Convert.FromBase64String then throws on
                    // the ':' and ';' characters, so the catch branch reports failure.
                    int jpeg_len = data.IndexOf(jpeg_str);
                    int png_len = data.IndexOf(png_str);
                    int gif_len = data.IndexOf(gif_str);
                    int bmp_len = data.IndexOf(bmp_str);
                    int jpg_len = data.IndexOf(jpg_str);
                    // The first matching prefix wins and break leaves the for loop, so later image
                    // lines are ignored.
                    if (jpeg_len > -1)
                    {
                        extname = "jpeg";
                        data = data.Remove(data.IndexOf(jpeg_str), jpeg_str.Length);
                        break;
                    }
                    if (png_len > -1)
                    {
                        extname = "png";
                        data = data.Remove(data.IndexOf(png_str), png_str.Length);
                        break;
                    }
                    if (gif_len > -1)
                    {
                        extname = "gif";
                        data = data.Remove(data.IndexOf(gif_str), gif_str.Length);
                        break;
                    }
                    if (bmp_len > -1)
                    {
                        extname = "bmp";
                        data = data.Remove(data.IndexOf(bmp_str), bmp_str.Length);
                        break;
                    }
                    if (jpg_len > -1)
                    {
                        extname = "jpg";
                        data = data.Remove(data.IndexOf(jpg_str), jpg_str.Length);
                        break;
                    }
                    break;
                }
            }
            // If no image line was found, nothing is written.
            if (data + "CS" != "CS")
            {
                try
                {
                    System.Drawing.Image img = GetImageFromBase64(data);
                    // Size.IsEmpty is true only when width and height are both zero.
                    if (!img.Size.IsEmpty)
                    {
                        // Falls back to jpg when no prefix set an extension.
                        if (extname == "")
                        {
                            extname = "jpg";
                        }
                        DateTime datetime_now = System.DateTime.Now;
                        string now_str = datetime_now.ToString("yyyyMMddHHmmssfff");
                        // The file name is username plus a 17-digit timestamp down to
                        // milliseconds; the month is not zero-padded, so month 3 gives folder "3",
                        // not "03".
                        string iname = Server.MapPath("~") + "files\\attmgn\\" + datetime_now.Year + "\\" + datetime_now.Month + "\\" + username + now_str + "." + extname;
                        string path = Server.MapPath("~") + "files\\attmgn\\" + datetime_now.Year + "\\" + datetime_now.Month + "\\";
                        // Throws when the username's characters move the resolved file out of the
                        // month folder, so a name containing a path separator never gets written;
                        // the exception lands in the catch below and yields the error JSON.
                        if (!String.Equals(Path.GetDirectoryName(Path.GetFullPath(iname)), Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                        {
                            throw new ArgumentException("username");
                        }
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        /*更新到uploadfilenamelist表中 start*/
                        attmgn_year = datetime_now.Year.ToString();
                        attmgn_month = datetime_now.Month.ToString();
                        attmgn_filename = username + now_str + "." + extname;
                        return_pathname = "/files/attmgn/" + datetime_now.Year + "/" + datetime_now.Month + "/" + username + now_str + "." + extname;
                        // Slashes become %2f in the returned value, so clients must URL-decode
                        // file_src.
                        return_pathname = Server.UrlEncode(return_pathname);
                        img.Save(Path.GetFullPath(iname)); // GetFullPath: libgdiplus (Mono) writes a path as given, backslashes included
                        // Both values were just set from the current time, so the insert always
                        // runs after a successful save.
                        if (attmgn_year != "" && attmgn_month != "")
                        {
                            Common.InsertUploadFileBackupList(attmgn_year, attmgn_month, attmgn_filename, attmgn_filesize);
                        }
                        /*更新到uploadfilenamelist表中 end*/
                        sql_result = sql_result + "{\"save_sucess\":\"1\",";
                        if(imgid + "CS" !="CS")
                        {
                             sql_result = sql_result + "\"imgid\":\"" + Server.UrlEncode(imgid) + "\",";
                        }
                        sql_result = sql_result + "\"file_src\":\"" + return_pathname + "\"}";

                    }
                    else
                    {
                        // A zero-size image gets the same reply shape but save_sucess 0 and the
                        // error image path.
                        return_pathname = "/mis/images/error.gif";
                        return_pathname = Server.UrlEncode(return_pathname);
                            sql_result = sql_result + "{\"save_sucess\":\"0\",";
                        if(imgid + "CS" !="CS")
                        {
                             sql_result = sql_result + "\"imgid\":\"" + Server.UrlEncode(imgid) + "\",";
                        }
                        sql_result = sql_result + "\"file_src\":\"" + return_pathname + "\"}";

                    }
                }
                catch (Exception)
                {
                    // Any failure in decoding, the path check, directory creation or saving ends
                    // here with the error image path.
                    return_pathname = "/mis/images/error.gif";
                    return_pathname = Server.UrlEncode(return_pathname);
                        sql_result = sql_result + "{\"save_sucess\":\"0\",";
                        if(imgid + "CS" !="CS")
                        {
                             sql_result = sql_result + "\"imgid\":\"" + Server.UrlEncode(imgid) + "\",";
                        }
                        sql_result = sql_result + "\"file_src\":\"" + return_pathname + "\"}";

                }
                // Written only when an image line was found, in success and failure alike.
                Response.Write("[" + sql_result + "]");
            }
        }
    }

    /// <summary>
    /// 把Bsae64String 转换成图片
    /// </summary>
    /// <param name="base64string">Bsae64String</param>
    /// <returns>返回Bitmap</returns>
    private Bitmap GetImageFromBase64(String base64string)
    {
        //Base64String 转换成 byte[]
        Byte[] bytes = Convert.FromBase64String(base64string);
        /*计算文件大小start*/
        attmgn_filesize = bytes.Length.ToString();
        /*计算文件大小end*/
        //byte[] 转换成 Stream
        System.IO.MemoryStream streamBitmap = new System.IO.MemoryStream(bytes);
        //Stream 转换成 Bitmap
        return new Bitmap((Stream)streamBitmap);
    }

    /// <summary>
    /// 获得论坛身份验证登录信息
    /// </summary>
    private void get_BBS_user_info()
    {
        // Fills now_username, user_dept and user_name, querying the user table only when the
        // connection string contains "priverio_log"; otherwise, or on any exception, the three
        // values come from cookies.
        try
        { 
            // Single quotes are doubled in each value and null is treated as empty; deleted users
            // are excluded by del<>'True'.
            string sqlstr = "select top 1 name from [user] where name='" + (lgname ?? "").Replace("'", "''") + "' and password='" + (lgpwd ?? "").Replace("'", "''") + "' and userid='" + (lguserid ?? "").Replace("'", "''") + "' and del<>'True'";

            DbconnPriverio dbconn = new DbconnPriverio();
            string connstr = dbconn.GetConnection().ConnectionString;
            if (connstr.ToLower().Contains("priverio_log"))
            {
                DataTable dt = dbconn.GetDataSet(sqlstr, "menuTable").Tables["menuTable"];
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        now_username = dt.Rows[0]["name"].ToString();
                        // In the database branch the department and display name are both set to
                        // the matched name.
                        user_dept = now_username;
                        user_name = now_username;
                    }

                }
            }
            else
            {
                now_username = Common.GetCookie("oabusyusername");
                user_dept = Common.GetCookie("oabusyuserdept");
                user_name = Common.GetCookie("oabusyname");
            }
        }
        catch (Exception)
        {
            now_username = Common.GetCookie("oabusyusername");
            user_dept = Common.GetCookie("oabusyuserdept");
            user_name = Common.GetCookie("oabusyname");
        }

    }

    /// <summary>
    /// True when at least one userinf row has this username; null is treated as an empty name.
    /// </summary>
    private Boolean checkHasUserinf(String username)
    {
        Boolean result = false;
        String sqlstr = "select id from userinf where username='" + (username ?? "").Replace("'", "''") + "'";
        DbConn DBConn = new DbConn();
        // The result table is looked up by the same name passed to GetDataSet, and a missing table
        // counts as no user.
        DataSet ds_seqnum = DBConn.GetDataSet(sqlstr, "menuTable");
        DataTable sdt = ds_seqnum.Tables["menuTable"];
        if (sdt != null)
        {
            if (sdt.Rows.Count > 0)
            {
                result = true;
            }
        }
        return result;
    }
  
}
