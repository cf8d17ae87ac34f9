using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;
using static Hashes;

// [files] uploads, base64 image saves, the document editor's save callback, remove, the Office->PDF check.
[Collection("site")]
public class FilesTests
{
    static int seq;
    static string U(string p) { return p + DateTime.Now.ToString("HHmmssfff") + (seq++); }
    static readonly string Web = Path.Combine(SiteFixture.Repo, "web");
    // a 2x2 JPEG, as the clients send it (data URL, URL-encoded body)
    const string Jpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAgGBgcGBQgHBwcJCQgKDBQNDAsLDBkSEw8UHRofHh0aHBwgJC4nICIsIxwcKDcpLDAxNDQ0Hyc5PTgyPC4zNDL/2wBDAQkJCQwLDBgNDRgyIRwhMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjL/wAARCAACAAIDASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwD5/ooooA//2Q==";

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
    public void FilesTests_SaveUploadfile_OnlineEditSaveKeepsTheOfficeFile()
    {
        string u = U("oed");
        var http = new Http();
        Login.Web(http, u);
        Assert.Equal("OK", Multipart(http, "/MIS/mb_app/save_uploadfile.aspx?oledtoffic=1", "report.docx", "doc " + u));
        Assert.Equal(1, Convert.ToInt32(Db.Scalar("select count(*) from mis_action_log where inputor='" + u + "' and description='在线编辑后保存文件：report.docx'")));
        Assert.Equal("请上传office格式文件", Multipart(http, "/MIS/mb_app/save_uploadfile.aspx?oledtoffic=1", "note.txt", "x"));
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
        // the document server: OnlyOfficeServerUrl in web/Web.config
        int port = 17099;
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        var served = new Thread(() =>
        {
            try
            {
                var ctx = listener.GetContext();
                var bytes = Encoding.UTF8.GetBytes("new text");
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        });
        served.Start();
        try
        {
            string tk = Sha1(Convert.ToString(Db.Scalar("select info_content_0 from all_around_information where interid=100024")) + "jalnevik" + visitcode, false);
            // a file offered from another address is refused before anything is copied
            Assert.Equal("{\"error\":1,\"message\":\"illegal fileurl\"}", new Http().Send("POST", "/MIS/uploader/onlyoffice/cb.aspx?visitcode=" + visitcode + "&tk=" + tk + "&oauser=" + u,
                "{\"key\":\"k1\",\"status\":2,\"url\":\"http://127.0.0.1:" + (port + 1) + "/f.docx\"}", "application/json"));
            Assert.Equal("old text", File.ReadAllText(local));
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

    // no PDF beside it yet: LibreOffice (soffice) writes it there
    [Fact]
    public void FilesTests_CheckOfficePdf_ConvertsADocxBesideIt()
    {
        string u = U("pdc");
        var http = new Http();
        Login.Wx(http, u);
        string dir = Path.Combine(Web, "files/webfile/" + u);
        Directory.CreateDirectory(dir);
        string[] parts = {
            "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>",
            "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"r1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
            "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>" + u + "</w:t></w:r></w:p></w:body></w:document>" };
        using (var zip = new System.IO.Compression.ZipArchive(File.Create(Path.Combine(dir, "b.docx")), System.IO.Compression.ZipArchiveMode.Create))
            for (int i = 0; i < parts.Length; i += 2)
                using (var w = new StreamWriter(zip.CreateEntry(parts[i]).Open())) w.Write(parts[i + 1]);
        Assert.Equal("saveok", http.Get("/MIS/uploader/check_office_pdf_oldver.ashx?sort=personal_file&c=" + Uri.EscapeDataString("/" + u + "/b.docx")));
        Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(dir, "b.pdf")));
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

    static string Str(string sql) { return Convert.ToString(Db.Scalar(sql)); }

    // a physical path as the pages store it (site root + backslash path) -> the file here
    static string Phys(string stored) { return stored.Replace('\\', '/'); }

    static string OldWebFile(string u, string name, string text)
    {
        string dir = Path.Combine(Web, "files/webfile/" + u);
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, name), text);
        return dir;
    }

    [Fact]
    public void FilesTests_ConvertStringToImg_SavesBase64ImagesAsFilesAndRewritesTheColumn()
    {
        string u = U("s2i");
        var http = new Http();
        Login.Wx(http, u);
        Db.Exec("delete from all_personal_value where info_code='T100604'; insert into all_personal_value(info_code,username,T_value) values('T100604','admin','new_memo|content')");
        string id = Str("insert into new_memo(username,title,content) values('" + u + "','img','<p><img src=\"data:image/jpeg;base64," + Jpeg + "\"></p>'); select @@IDENTITY");
        string body = http.Get("/MIS/system_setup/convert_string_to_img.ashx");
        Assert.Contains("\"save_state\":\"1\"", body);
        string content = Str("select content from new_memo where id=" + id);
        Assert.DoesNotContain("data:image", content);
        string src = content.Split(new[] { "src=\"" }, StringSplitOptions.None)[1].Split('"')[0];
        Assert.StartsWith("/files/attmgn/", src);
        Assert.True(File.Exists(Path.Combine(Web, src.TrimStart('/'))), src);
        Assert.Contains("身份校验失败", new Http().Get("/MIS/system_setup/convert_string_to_img.ashx"));
    }

    [Fact]
    public void FilesTests_DeleteTempDirectory_RemovesOldTempFoldersOnly()
    {
        string u = U("tmp");
        string old = Path.Combine(Web, "~temp" + u + "old"), fresh = Path.Combine(Web, "~temp" + u + "new");
        Directory.CreateDirectory(Path.Combine(old, "sub"));
        File.WriteAllText(Path.Combine(old, "sub/f.txt"), "x");
        Directory.SetLastWriteTime(old, DateTime.Now.AddMinutes(-10));
        Directory.CreateDirectory(fresh);
        try
        {
            new Http().Get("/delete_temp_directory.ashx");
            Assert.False(Directory.Exists(old));
            Assert.True(Directory.Exists(fresh));
        }
        finally
        {
            if (Directory.Exists(old)) Directory.Delete(old, true);
            if (Directory.Exists(fresh)) Directory.Delete(fresh, true);
        }
    }

    [Fact]
    public void FilesTests_GetIpSource_ShowsTheCityFromTheRangeTableAndStoresIt()
    {
        string u = U("ip");
        Db.Exec("insert into china_ip_range(address,ips0,ips1,ips2,ips3,ipe0,ipe1,ipe2,ipe3) values('City" + u + "',203,0,113,0,203,0,113,200)");
        string body = new Http().Get("/ralvirix/asset/getipsource.ashx?ip=203.0.113.9&no_i=3");
        Assert.Contains("get_ip_do(\"3\",\"203.0.113.9\",\"City" + u + "\")", body);
        Assert.Equal("City" + u, Str("select IP_Site from mis_black_ip_range_site where IP_Range='203.0.113'"));
        Assert.Equal("1", Str("select count(*) from china_ip_range where address='City" + u + "' and ips3=0 and ipe3=255"));
        Assert.Contains("alert(\"局域网IP地址\")", new Http().Get("/ralvirix/asset/getipsource.ashx?ip=192.168.1.5&no_i=no"));
    }

    [Fact]
    public void FilesTests_CompanyNetdiskMove_CopiesTheOldSharedFilesOnce()
    {
        string u = U("ndc");
        var http = new Http();
        Login.Wx(http, u);
        OldWebFile("share" + u, "doc.txt", "shared " + u);
        Db.Exec("insert into mis_share_file(p_id,document_name,document_type,inputor) values('0','Folder" + u + "','0','" + u + "')");
        Db.Exec("insert into mis_share_file(p_id,document_name,document_type,document_path,file_size,inputor) values('0','doc.txt','1','/files/webfile/share" + u + "','9','" + u + "')");
        Assert.Contains("save_ok", http.Get("/MIS/netdisk_company/old_data_move.ashx?move=yes"));
        Assert.Equal("1", Str("select count(*) from mis_netdisk_company where file_name='Folder" + u + "' and file_type='0'"));
        string vc = Str("select fileinf_visitcode from mis_netdisk_company where inputor='" + u + "' and file_name='doc.txt'");
        Assert.Equal("shared " + u, File.ReadAllText(Phys(Str("select file_physical_path from mis_uploader_fileinf where visitcode='" + vc + "'"))));
        Assert.Equal("already_import", http.Get("/MIS/netdisk_company/old_data_move.ashx?move=yes"));
        Assert.Contains("非法入侵", new Http().Get("/MIS/netdisk_company/old_data_move.ashx?move=yes"));
    }

    [Fact]
    public void FilesTests_PersonalNetdiskMove_CopiesTheUsersOldWebFolderOnce()
    {
        string u = U("ndp");
        var http = new Http();
        Login.Wx(http, u);
        OldWebFile(u, "a.txt", "mine " + u);
        Assert.Contains("save_ok", http.Get("/MIS/netdisk_personal/old_data_move.ashx?move=yes"));
        string vc = Str("select fileinf_visitcode from mis_netdisk_personal where master='" + u + "' and file_name='a.txt' and old_pnd='0'");
        Assert.Equal("mine " + u, File.ReadAllText(Phys(Str("select file_physical_path from mis_uploader_fileinf where visitcode='" + vc + "'"))));
        Assert.Equal("already_import", http.Get("/MIS/netdisk_personal/old_data_move.ashx?move=yes"));
    }

    [Fact]
    public void FilesTests_PersonalNetdiskUpdate_RunsItsFourSteps()
    {
        string u = U("ndu");
        var http = new Http();
        Login.Web(http, u);
        OldWebFile(u, "a.txt", "steps " + u);
        const string P = "/MIS/netdisk_personal/netdisk_personal_update.ashx?move=yes&step=";
        Assert.Contains("step=2", http.Get(P + "1"));
        Assert.Equal("1", Str("select count(*) from mis_netdisk_personal_convertlist where master='" + u + "' and file_name='a.txt'"));
        Assert.Contains("step=3", http.Get(P + "2"));
        string vc = Str("select fileinf_visitcode from mis_netdisk_personal where master='" + u + "' and file_name='a.txt'");
        string hash = Str("select file_hash_name from mis_uploader_fileinf where visitcode='" + vc + "'");
        Assert.Equal("steps " + u, File.ReadAllText(Path.Combine(Web, "files/attmgn/" + DateTime.Now.Year + "/oldnetdisk_personal/" + hash)));
        Assert.Contains("step=4", http.Get(P + "3"));
        Assert.Contains("save_ok", http.Get(P + "4"));
        Assert.Equal("4", Str("select T_value from all_personal_value where info_code='N100425' and username='" + u + "'"));
        Assert.Contains("步骤1已完成", http.Get(P + "1"));
    }

    [Fact]
    public void FilesTests_PreviewOldver_ChecksTheLoginAndTheFilePath()
    {
        string u = U("pov");
        var http = new Http();
        Login.Wx(http, u);
        const string P = "/MIS/uploader/preview_oldver.aspx?code_type=personal_file&code_sub_type=docx&code_id=";
        // an accepted file: the page names it and shows it through the PDF check_office_pdf_oldver makes
        string body = http.Get(P + Uri.EscapeDataString("/" + u + "/a.docx"));
        Assert.Equal(200, http.Status);
        Assert.Contains(">/" + u + "/a.docx</div>", body);
        Assert.Contains("check_office_pdf_oldver.ashx?sort=", body);
        Assert.Contains("文件路径存在特殊字符", http.Get(P + Uri.EscapeDataString("/" + u + "/a b.docx")));
        Assert.Contains("非法入侵", new Http().Get(P + "x"));
    }

    [Fact]
    public void FilesTests_UpdatePageDownload_FetchesThePageFromTheUpdateServer()
    {
        string u = U("upd");
        var http = new Http();
        Login.Web(http, u);
        string site = "/files/webfile/upd" + u + "/p.htm";
        Db.Exec("insert into page_version(page_site,download_flag) values('" + site + "',2)");
        // the update server: UpdatePageUrl in web/Web.config
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:17093/files/update_page/");
        listener.Start();
        string asked = null;
        var served = new Thread(() =>
        {
            try
            {
                var ctx = listener.GetContext();
                asked = ctx.Request.Url.AbsolutePath;
                var bytes = Encoding.UTF8.GetBytes("page " + u);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        });
        served.Start();
        try
        {
            string body = http.Get("/MIS/system_setup/update_page_download.ashx");
            served.Join(5000);
            Assert.Equal("/files/update_page" + site, asked);
            Assert.Equal("page " + u, File.ReadAllText(Path.Combine(Web, site.TrimStart('/'))));
            Assert.Contains("window.self.location='" + site + "'", body);
            Assert.Equal("1", Str("select redirect_back from page_version where page_site='" + site + "'"));
        }
        finally
        {
            listener.Stop();
            served.Join(5000);
        }
    }

    [Fact]
    public void FilesTests_UploadHoneypot_LogsAndBlacklistsTheCaller()
    {
        // the site sees the tests as 127.0.0.1, which the blacklist checks (DbConn.checkBlack, SqlKey) skip;
        // the row is removed again all the same
        Db.Exec("delete from mis_black_list where IP='127.0.0.1'");
        string before = Str("select count(*) from mis_invade_record where invade_ip='127.0.0.1' and invade_qstring like '%upload.ashx黑名单文件%'");
        try
        {
            new Http().Get("/MIS/app_callback/upload.ashx");
            Assert.Equal((int.Parse(before) + 1).ToString(), Str("select count(*) from mis_invade_record where invade_ip='127.0.0.1' and invade_qstring like '%upload.ashx黑名单文件%'"));
            Assert.Equal("本地局域网", Str("select invade_item from mis_black_list where IP='127.0.0.1' and IP_Range='127.0.0'"));
        }
        finally
        {
            Db.Exec("delete from mis_black_list where IP='127.0.0.1'");
        }
    }

    [Fact]
    public void FilesTests_RetiredPages_PrintTheirNotice()
    {
        foreach (var p in new[] { "file_mgn_show_content", "file_mgn_list", "file_mgn_show", "file_mgn_list_ajax", "attachment_page", "file_upload" })
            Assert.Contains("latest version of APP", new Http().Get("/MIS/app_msg/" + p + ".aspx"));
    }

    [Fact]
    public void FilesTests_RepairNetdiskCompany_RelinksMovedFoldersAndRebuildsTheirPaths()
    {
        string u = U("rep");
        Func<string, string, string> row = (name, pnd) => Str("insert into mis_netdisk_company (file_name,parent_node,old_id,old_pnd) values ('" + name + "','0','o" + u + name + "','" + pnd + "'); select SCOPE_IDENTITY()");
        string root = row("r", "0"), a = row("a", "o" + u + "r"), b = row("b", "o" + u + "a");
        string c = row("c", "o" + u + "s"), top = row("s", "0"), d = row("d", "o" + u + "c");   // c's parent is stored after c
        var http = new Http();
        Login.Web(http, u);
        http.Get("/MIS/netdisk_company/repair_netdisk_company_bug.ashx");
        Assert.Equal("0", Str("select parent_node from mis_netdisk_company where id=" + b));   // only with move=yes
        new Http().Get("/MIS/netdisk_company/repair_netdisk_company_bug.ashx?move=yes");
        Assert.Equal("0", Str("select parent_node from mis_netdisk_company where id=" + b));   // only for a signed-in user
        http.Get("/MIS/netdisk_company/repair_netdisk_company_bug.ashx?move=yes");
        Assert.Equal(root + "|0/" + root, Str("select parent_node+'|'+file_node_path from mis_netdisk_company where id=" + a));
        Assert.Equal(a + "|0/" + root + "/" + a, Str("select parent_node+'|'+file_node_path from mis_netdisk_company where id=" + b));
        Assert.Equal(c + "|0/" + top + "/" + c, Str("select parent_node+'|'+file_node_path from mis_netdisk_company where id=" + d));
    }
}
