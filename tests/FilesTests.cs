using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

// [files] uploads, base64 image saves, the document editor's save callback, remove, the Office->PDF check.
[Collection("site")]
public class FilesTests
{
    static int seq;
    static string U(string p) { return p + DateTime.Now.ToString("HHmmssfff") + (seq++); }
    static readonly string Web = Path.Combine(SiteFixture.Repo, "web");
    // a 2x2 JPEG, as the clients send it (data URL, URL-encoded body)
    const string Jpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAgGBgcGBQgHBwcJCQgKDBQNDAsLDBkSEw8UHRofHh0aHBwgJC4nICIsIxwcKDcpLDAxNDQ0Hyc5PTgyPC4zNDL/2wBDAQkJCQwLDBgNDRgyIRwhMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjL/wAARCAACAAIDASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwD5/ooooA//2Q==";

    static string Sha1(string s, bool lower)
    {
        using (var sha = SHA1.Create())
        {
            string h = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "");
            return lower ? h.ToLower() : h;
        }
    }

    static string Multipart(Http http, string path, string fileName, string content)
    {
        string b = "----b" + Guid.NewGuid().ToString("N");
        string body = "--" + b + "\r\nContent-Disposition: form-data; name=\"file1\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n" + content + "\r\n--" + b + "--\r\n";
        return http.Send("POST", path, body, "multipart/form-data; boundary=" + b);
    }

    static string WebFile(string src)
    {
        return Path.Combine(Web, WebUtility.UrlDecode(src).Replace('\\', '/').TrimStart('/'));
    }

    [Fact]
    public void FilesTests_SaveCompressB64Img_SavesTheImageUnderAttmgn()
    {
        string u = U("b64");
        var http = new Http();
        Login.Wx(http, u);
        string body = http.Send("POST", "/MIS/app_callback/save_compress_b64img.aspx?imgid=i1", Uri.EscapeDataString("data:image/jpeg;base64," + Jpeg), "text/plain");
        Assert.Contains("\"save_sucess\":\"1\"", body);
        string src = body.Split(new[] { "\"file_src\":\"" }, StringSplitOptions.None)[1].Split('"')[0];
        Assert.Contains(u, WebUtility.UrlDecode(src));
        Assert.True(File.Exists(WebFile(src)), src);
        Assert.Equal("info_error", new Http().Send("POST", "/MIS/app_callback/save_compress_b64img.aspx", "x", "text/plain"));
    }

    [Fact]
    public void FilesTests_SaveHeadB64Img_SavesTheAvatarByInnerId()
    {
        string u = U("head");
        var http = new Http();
        Login.Wx(http, u);
        Db.Exec("update userinf set inner_id='I" + u + "' where username='" + u + "'");
        string body = http.Send("POST", "/MIS/weixin_oa/save_head_b64img.aspx", Uri.EscapeDataString("data:image/jpeg;base64," + Jpeg), "text/plain");
        Assert.Contains("\"save_sucess\":\"1\"", body);
        Assert.True(File.Exists(Path.Combine(Web, "files/user_pic/I" + u + "_nEO_img.jpg")));
    }

    [Fact]
    public void FilesTests_SaveUploadfile_SavesAllowedTypesOnly()
    {
        string u = U("upl");
        var http = new Http();
        Login.Wx(http, u);
        string body = Multipart(http, "/MIS/mb_app/save_uploadfile.aspx", "note.txt", "hello " + u);
        Assert.Contains("\"save_sucess\":\"1\"", body);
        string src = body.Split(new[] { "\"file_src\":\"" }, StringSplitOptions.None)[1].Split('"')[0];
        Assert.Equal("hello " + u, File.ReadAllText(WebFile(src)));
        Assert.Contains("不允许上传的类型 aspx", Multipart(http, "/MIS/mb_app/save_uploadfile.aspx", "x.aspx", "<%@ Page %>"));
        Assert.Equal("info_error", Multipart(new Http(), "/MIS/mb_app/save_uploadfile.aspx", "a.txt", "x"));
    }

    [Fact]
    public void FilesTests_UploadImg_SavesAppAvatarAndFlagsUser()
    {
        string u = U("avat");
        string q = Login.AppQuery(u);
        Multipart(new Http(), "/MIS/app_callback/uploadimg.aspx?" + q, "me.jpg", "jpegbytes");
        Assert.Equal("jpegbytes", File.ReadAllText(Path.Combine(Web, "Files/user_pic/" + u + ".jpg")));
        Assert.Equal("1", Convert.ToString(Db.Scalar("select pic_state from userinf_app where username='" + u + "'")));
    }

    [Fact]
    public void FilesTests_OnlyOfficeCallback_StoresTheEditedFileWithHistory()
    {
        string u = U("oo");
        string visitcode = "vc" + u + "xxxxxxxxxxxx";
        Directory.CreateDirectory(Path.Combine(Web, "files/uploader"));
        string local = Path.Combine(Web, "files/uploader/" + u + ".docx");
        File.WriteAllText(local, "old text");
        Db.Exec("insert into mis_uploader_fileinf(file_name,file_hash_name,file_ext,file_physical_path,visitcode) values('a.docx','" + u + ".docx','.docx','D:\\oa\\files\\uploader\\" + u + ".docx','" + visitcode + "')");
        int port = 18000 + new Random().Next(1000);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var served = new Thread(() =>
        {
            var ctx = listener.GetContext();
            var bytes = Encoding.UTF8.GetBytes("new text");
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        });
        served.Start();
        try
        {
            string tk = Sha1("jalnevik" + visitcode, false);
            string body = new Http().Send("POST", "/MIS/uploader/onlyoffice/cb.aspx?visitcode=" + visitcode + "&tk=" + tk + "&oauser=" + u,
                "{\"key\":\"k1\",\"status\":2,\"url\":\"http://127.0.0.1:" + port + "/f.docx\"}", "application/json");
            Assert.Equal("{\"error\":0}", body);
            Assert.Equal("new text", File.ReadAllText(local));
            Assert.Equal("2", Convert.ToString(Db.Scalar("select count(*) from mis_uploader_file_history where visitcode='" + visitcode + "'")));
            Assert.Equal("1", Convert.ToString(Db.Scalar("select count(*) from mis_uploader_file_history where visitcode='" + visitcode + "' and origin_flag=1")));
            Assert.Contains("illegal invasion", new Http().Send("POST", "/MIS/uploader/onlyoffice/cb.aspx?visitcode=" + visitcode + "&tk=bad", "{}", "application/json"));
        }
        finally
        {
            served.Join(5000);
            listener.Stop();
        }
    }

    [Fact]
    public void FilesTests_Remove_DeletesTheUploadedFileWithTheHourToken()
    {
        string u = U("rm");
        Directory.CreateDirectory(Path.Combine(Web, "files/uploader"));
        string local = Path.Combine(Web, "files/uploader/" + u + ".txt");
        File.WriteAllText(local, "x");
        string id = Convert.ToString(Db.Scalar("insert into mis_uploader_fileinf(file_name,file_physical_path) values('a.txt','\\files\\uploader\\" + u + ".txt'); select @@IDENTITY"));
        Assert.Equal("验证失败，请稍后重试", new Http().Get("/MIS/uploader/remove.ashx?sn=bad&fileinf_id=" + id));
        Assert.True(File.Exists(local));
        string sn = Sha1("jalnevik" + DateTime.Now.ToString("yyyyMMddHH"), true);
        Assert.Equal("save_ok", new Http().Get("/MIS/uploader/remove.ashx?sn=" + sn + "&fileinf_id=" + id));
        Assert.False(File.Exists(local));
        Assert.Equal("不存在该文件记录", new Http().Get("/MIS/uploader/remove.ashx?sn=" + sn + "&fileinf_id=0"));
    }

    [Fact]
    public void FilesTests_CheckOfficePdf_AnswersSaveokWhenThePdfIsBeside()
    {
        string u = U("pdf");
        var http = new Http();
        Login.Wx(http, u);
        string dir = Path.Combine(Web, "files/webfile/" + u);
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "a.docx"), "doc");
        File.WriteAllText(Path.Combine(dir, "a.pdf"), "pdf");
        string c = Uri.EscapeDataString(("/" + u + "/a.docx").Replace("%", "@"));
        Assert.Equal("saveok", http.Get("/MIS/uploader/check_office_pdf_oldver.ashx?sort=personal_file&c=" + c));
        Assert.Equal("文件不存在", http.Get("/MIS/uploader/check_office_pdf_oldver.ashx?sort=personal_file&c=" + Uri.EscapeDataString("/" + u + "/none.docx")));
        Assert.Contains("非法入侵", new Http().Get("/MIS/uploader/check_office_pdf_oldver.ashx?sort=personal_file&c=" + c));
    }

    [Fact]
    public void FilesTests_ErrorAshx_ReportsTheEnvironmentAndSeedsN100357()
    {
        Assert.Contains("Congratulation", new Http().Get("/MIS/app_callback/Error.ashx"));
        Assert.NotEqual("0", Convert.ToString(Db.Scalar("select count(*) from all_personal_value where info_code='N100357'")));
    }

    [Fact]
    public void FilesTests_GetAppFileEditInfo_LogsTheNoticeDownload()
    {
        string u = U("fei");
        string q = Login.AppQuery(u);
        string body = new Http().Get("/MIS/app_callback/get_app_file_edit_info.aspx?" + q + "&file_info=notice_info/notice_list/77" + seq + "/2");
        Assert.Contains("\"file_id\":\"77", body);
        Assert.Equal("1", Convert.ToString(Db.Scalar("select count(*) from file_brower_log where file_sort='notice' and username='" + u + "'")));
    }

    [Fact]
    public void FilesTests_DingTalkCompanyCheck_AnswersTheNextLoginUrl()
    {
        string body = new Http().Post("/MIS/dingding_oa/client_login_check_company.aspx?username=zhang&password=pw", "userid=d1&state=s&allaroundcode=a1");
        Assert.StartsWith("pass{CS}dd_login_check_user.aspx", WebUtility.UrlDecode(body));
        Assert.Contains("请将表单补充完整", new Http().Post("/MIS/dingding_oa/client_login_check_company.aspx?username=zhang", "userid=d1"));
    }

    [Fact]
    public void FilesTests_RetiredPages_PrintTheirNotice()
    {
        foreach (var p in new[] { "file_mgn_show_content", "file_mgn_list", "file_mgn_show", "file_mgn_list_ajax", "attachment_page", "file_upload" })
            Assert.Contains("latest version of APP", new Http().Get("/MIS/app_msg/" + p + ".aspx"));
    }
}
