/*
 * Scans a configured table column for HTML that holds inline base64 images, writes each image to a
 * dated folder under the site's files\attmgn directory, and stores the text back with the inline
 * data replaced by the file's URL. ProcessRequest checks the login and reads the table and column
 * from the T100604 setting. It selects the matching rows and passes each cell to dealImg, which
 * decodes images through GetImageFromBase64 and names files with GenerateUniqueText.
 * IsDirectFileOf checks each built path before saving, and progress is written to the response as
 * HTML.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web;
using System.Data;
using System.Text.RegularExpressions; //引入命名空间

using UserEfficacyNameSpace;
using DbConnNameSpace;

public class convert_string_to_img : IHttpHandler
{
    protected HttpRequest Request;
    protected HttpResponse Response;
    protected HttpServerUtility Server;
    /// <summary>
    /// Read from a cookie in ProcessRequest and placed in front of every saved file name and URL by
    /// dealImg.
    /// </summary>
    protected string username = "";
    protected bool dealrsflag = true;

    public void ProcessRequest(HttpContext context)
    {
        Request = context.Request;
        Response = context.Response;
        Server = context.Server;

        // A positive result counts as a failed identity check and stops the request before any
        // database access.
        int myglb_flag = new UserEfficacy().mbapp_GetUserEfficacy();
        if (myglb_flag > 0)
        {
            Response.Write("身份校验失败，请登录。");
            return;
        }


        username = Common.GetCookie("oabusyusername");

        string tablename = "";
        string columnname = "";
        string ziduan_info = "";
        string info_code1 = "";

        DbConn dao = new DbConn();

        // The setting value must have the form table|column; a value with no '|' makes the [1]
        // index throw.
        DataTable dtp = dao.GetDataSet("select T_value from all_personal_value" + " where info_code='T100604'", "dtp").Tables["dtp"];
        if (dtp != null && dtp.Rows.Count > 0)
        {
            ziduan_info = dtp.Rows[0]["T_value"].ToString();
            tablename = ziduan_info.Split('|')[0];
            columnname = ziduan_info.Split('|')[1];
        }
        else
        {
            Response.Write("未设置要处理的表和字段。");
            return;
        }

        if (tablename == "" || columnname == "")
        {
            Response.Write("非法入侵。");
            return;
        }

        // Both names go straight into SQL text below, so each is limited to 25 word characters.
        // For example, "news|content" passes, while "news;drop" fails the \w+ check.
        if (tablename.Length > 25 || columnname.Length > 25 || info_code1.Length > 10
            || !Regex.IsMatch(tablename, @"^\w+$") || !Regex.IsMatch(columnname, @"^\w+$"))
        {
            Response.Write("非法入侵。");
            return;
        }
        Response.Write("处理表" + tablename + " 字段" + columnname + " 的base64图片<br>");

        string sqlString = "";
        // LIKE '%data:image%' narrows the rows to those that may hold inline images; dealImg
        // decides per img tag.
        sqlString = "select id," + columnname + " from " + tablename + " where " + columnname + " like '%data:image%'";

        DataTable dt = dao.GetDataSet(sqlString, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            Response.Write("找到 " + dt.Rows.Count + " 行<br>");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string iddata = dt.Rows[i]["id"].ToString();
                Response.Write("<br>id:" + iddata);

                string data1 = dealImg(dt.Rows[i][columnname].ToString());

                // dealImg returns "" only for empty input, so any non-empty cell is written back,
                // even when no image in it was converted.
                if (data1 != "")
                {
                    string sqlString2 = "";
                    sqlString2 = "update " + tablename + " set "
                    + columnname + "='" + data1.Replace("'", "''") + "' where id=" + iddata;

                    dao.ExecSQL(sqlString2);
                }

            }
        }
        else
        {
            Response.Write("没有符合条件的记录<br>");
        }
        return;

    }

    /// <summary>
    /// Rewrites each img src that decodes as a base64 image into a saved file's URL, and writes one
    /// JSON-like result per attempted image to the response.
    /// </summary>
    private string dealImg(string fdata)
    {
        if (fdata == "")
        {
            return "";
        }

        dealrsflag = true;
        fdata = Common.TextToHtml(fdata);
        // Declared outside the loop, so an image whose format matched none of the five prefixes
        // keeps the previous image's extension, or "jpg" if there was none.
        string extension = "";
        string src = "";
        string Result = "";

        // Group 1 captures the double-quoted src value of each img tag in the converted text.
        Regex reg = new Regex("<img[^>]+src=\"([^\"]*)\"[^>]*>");
        int iptacurnum = 0;
        MatchCollection mcs = reg.Matches(fdata);
        foreach (Match mc in mcs)
        {
            iptacurnum++;
            string fsrc = mc.Groups[1].Value;
            // Padding keeps Substring(0, 11) from throwing on short values. For example, "a.png"
            // becomes "a.pngCSCSCS", which does not match the 11-character "data:image/".
            if ((fsrc + "CSCSCSCSCSC").Substring(0, 11) == "data:image/")
            {
                fsrc = fsrc.Trim();
                string dataformatjpeg = "data:image/jpeg;base64,";
                string dataformatpng = "data:image/png;base64,";
                string dataformatgif = "data:image/gif;base64,";
                string dataformatbmp = "data:image/bmp;base64,";
                string dataformatjpg = "data:image/jpg;base64,";
                int iformat1 = fsrc.IndexOf(dataformatjpeg);
                int iformat2 = fsrc.IndexOf(dataformatpng);
                int iformat3 = fsrc.IndexOf(dataformatgif);
                int iformat4 = fsrc.IndexOf(dataformatbmp);
                int iformat5 = fsrc.IndexOf(dataformatjpg);
                if (iformat1 > -1)
                {
                    extension = "jpeg";
                    fsrc = fsrc.Remove(fsrc.IndexOf(dataformatjpeg), dataformatjpeg.Length);
                }
                else if (iformat2 > -1)
                {
                    extension = "png";
                    fsrc = fsrc.Remove(fsrc.IndexOf(dataformatpng), dataformatpng.Length);
                }
                else if (iformat3 > -1)
                {
                    extension = "gif";
                    fsrc = fsrc.Remove(fsrc.IndexOf(dataformatgif), dataformatgif.Length);
                }
                else if (iformat4 > -1)
                {
                    extension = "bmp";
                    fsrc = fsrc.Remove(fsrc.IndexOf(dataformatbmp), dataformatbmp.Length);
                }
                else if (iformat5 > -1)
                {
                    extension = "jpg";
                    fsrc = fsrc.Remove(fsrc.IndexOf(dataformatjpg), dataformatjpg.Length);
                }
            }
            // True whenever fsrc is non-empty. A plain URL src also gets here, fails base64
            // decoding, and is reported through the catch block.
            if ((fsrc + "CS") != "CS")
            {
                try
                {
                    Image image = GetImageFromBase64(fsrc);
                    if (!image.Size.IsEmpty)
                    {
                        if (extension == "")
                        {
                            extension = "jpg";
                        }
                        DateTime tdNow = System.DateTime.Now;
                        string gname = tdNow.ToString("yyyyMMddHHmmssfff") + GenerateUniqueText(8); // one random part for the file and its URL (each called GenerateUniqueText itself, so the URL named no file)
                        // The file name joins username, timestamp, random text and the match's
                        // position, so two images in one cell get different names.
                        string fileurl = Server.MapPath("~") + "files\\attmgn\\"
                            + tdNow.Year.ToString() + "\\"
                            + tdNow.Month.ToString() + "\\" + username
                            + gname + iptacurnum + "." + extension;
                        string fpath = Server.MapPath("~") + "files\\attmgn\\"
                            + tdNow.Year.ToString() + "\\"
                            + tdNow.Month.ToString() + "\\";
                        // Rejects the path if the file would not sit directly in fpath, for
                        // example when the username contains path separators.
                        if (!IsDirectFileOf(fileurl, fpath))
                        {
                            throw new InvalidOperationException("文件路径无效。");
                        }
                        if (!Directory.Exists(fpath))
                        {
                            Directory.CreateDirectory(fpath);
                        }
                        src = "/files/attmgn/"
                            + tdNow.Year.ToString() + "/"
                            + tdNow.Month.ToString() + "/" + username
                            + gname + iptacurnum + "." + extension;
                        string furlfinal = src;
                        image.Save(Path.GetFullPath(fileurl)); // GetFullPath: libgdiplus (Mono) writes a path as given, backslashes included
                        // Replace changes every occurrence of this src value, so identical images
                        // in one cell all point to this first file.
                        fdata = fdata.Replace(mc.Groups[1].Value, furlfinal);
                        Result += "{\"save_state\":\"1\",";
                        Result += "\"file_src\":\"" + src + "\"}";
                    }
                    else
                    {
                        Result += "{\"save_state\":\"0\",";
                        Result += "\"file_src\":\"" + src + "\"}";
                        dealrsflag = false;
                    }
                }
                catch (Exception e)
                {
                    Result += "{\"save_state\":\"0\",";
                    Result += "\"file_src\":\"" + src + "\",";
                    Result += "\"err_message\":\"" + e.Message + "\"}";
                    dealrsflag = false;
                }
            }
            else
            {
                dealrsflag = false;
            }
        }
        // The results of all images in the cell are concatenated inside one pair of brackets.
        Response.Write("<br>[" + Result + "]");
        return fdata;
    }


    /// <summary>
    /// Compares the file's full parent directory with the folder, ignoring case and trailing
    /// separators, so "X\5\" and "X\5" count as equal.
    /// </summary>
    private static bool IsDirectFileOf(string filePath, string folderPath)
    {
        string fileDir = Path.GetDirectoryName(Path.GetFullPath(filePath));
        string baseDir = Path.GetFullPath(folderPath);
        if (fileDir == null)
        {
            return false;
        }
        return string.Equals(fileDir.TrimEnd('\\', '/'), baseDir.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Builds num characters from one GUID. Character i uses bytes i and num+i, so num must not
    /// exceed 8 for the 16-byte array. For example, bytes 200 and 100 give 300 % 35 = 20, which is
    /// 'K'.
    /// </summary>
    private string GenerateUniqueText(int num)
    {
        string Result = string.Empty;
        //动态随机数的序列
        string SortSting = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        char[] newRandom = new char[num];
        Guid Code = Guid.NewGuid();
        byte[] RandomID = Code.ToByteArray();

        for (int i = 0; i < num; i++)
            newRandom[i] = SortSting[(RandomID[i] + RandomID[num + i]) % 35];

        foreach (char c in newRandom)
            Result += c;
        return Result;
    }

    private Bitmap GetImageFromBase64(string base64string)
    {

        // Throws FormatException on text that is not base64; dealImg catches it and records the
        // message.
        byte[] buffer = Convert.FromBase64String(base64string);
        MemoryStream ms = new MemoryStream(buffer);
        // GDI+ reads a Bitmap from its stream on demand, so ms is left open rather than disposed
        // here.
        return new Bitmap(ms);

    }


    /// <summary>
    /// Each request gets its own handler, because the fields hold that request's context and
    /// username.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
