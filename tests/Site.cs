using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Starts the site once per run (../start, with a fresh database) and gives the tests HTTP and SQL helpers.
public class SiteFixture
{
    public const string Url = "http://127.0.0.1:8080";
    public const string ConnString = "Data Source=127.0.0.1,14330;Initial Catalog=oa;User ID=sa;Password=oa";
    public static readonly string Repo = FindRepo();

    public SiteFixture()
    {
        var psi = new ProcessStartInfo("bash", "\"" + Path.Combine(Repo, "start") + "\"") { UseShellExecute = false };
        psi.EnvironmentVariables["RESET_DB"] = "1";
        psi.EnvironmentVariables["OUTSIDE_STANDIN"] = "0"; // the tests answer the outside services themselves
        using (var p = Process.Start(psi))
        {
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception("start failed: " + p.ExitCode);
        }
    }

    static string FindRepo()
    {
        var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (d != null && !File.Exists(Path.Combine(d.FullName, "Site.csproj"))) d = d.Parent;
        return d.FullName;
    }
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }

public static class Db
{
    public static int Exec(string sql)
    {
        using (var c = new SqlConnection(SiteFixture.ConnString))
        {
            c.Open();
            return new SqlCommand(sql, c).ExecuteNonQuery();
        }
    }

    public static object Scalar(string sql)
    {
        using (var c = new SqlConnection(SiteFixture.ConnString))
        {
            c.Open();
            return new SqlCommand(sql, c).ExecuteScalar();
        }
    }
}

// Hex SHA1 of a string's UTF-8 bytes, as the site's hourly tokens and page_sn are made.
public static class Hashes
{
    public static string Sha1(string s, bool lower = true)
    {
        using (var sha = System.Security.Cryptography.SHA1.Create())
        {
            string h = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "");
            return lower ? h.ToLower() : h;
        }
    }
}

public class Http
{
    public readonly CookieContainer Cookies = new CookieContainer();

    public string Get(string path) { return Send("GET", path, null, null); }

    public string Post(string path, string form) { return Send("POST", path, form, "application/x-www-form-urlencoded"); }

    public string Send(string method, string path, string body, string contentType)
    {
        var req = (HttpWebRequest)WebRequest.Create(SiteFixture.Url + path);
        req.Method = method;
        req.CookieContainer = Cookies;
        req.AllowAutoRedirect = false;
        if (body != null)
        {
            req.ContentType = contentType;
            var bytes = Encoding.UTF8.GetBytes(body);
            using (var s = req.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
        }
        HttpWebResponse resp;
        try { resp = (HttpWebResponse)req.GetResponse(); }
        catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
        using (resp)
        using (var r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
        {
            Status = (int)resp.StatusCode;
            Location = resp.Headers["Location"];
            ContentType = resp.ContentType;
            return r.ReadToEnd();
        }
    }

    // GETs the page at path and posts its form back to the form's action: the page's own inputs (__VIEWSTATE and
    // the other hidden ones included) with the given fields ("name=value&...", values unescaped) typed into its inputs.
    public string PostForm(string path, string fields)
    {
        string page = Get(path);
        var form = Regex.Match(page, "<form[^>]*action=\"([^\"]*)\"[\\s\\S]*?</form>");
        if (!form.Success) throw new Exception("no form at " + path + ": " + page);
        var values = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(form.Value, "<input[^>]*>"))
        {
            string name = Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value;
            if (name != "") values[name] = WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
        }
        foreach (string f in fields.Split('&'))
        {
            string name = f.Substring(0, f.IndexOf('='));
            if (!values.ContainsKey(name)) throw new Exception("no input " + name + " in the form at " + path);
            values[name] = f.Substring(f.IndexOf('=') + 1);
        }
        var body = new List<string>();
        foreach (var kv in values) body.Add(kv.Key + "=" + Uri.EscapeDataString(kv.Value));
        return Post(new Uri(new Uri(SiteFixture.Url + path), WebUtility.HtmlDecode(form.Groups[1].Value)).PathAndQuery, string.Join("&", body));
    }

    public int Status;
    public string Location;
    public string ContentType;
}

// Logs a test user in the way each client does, so that UserEfficacy accepts the calls; creates the user rows
// it needs (userinf, forbid='no'). Usernames must be unique per test.
public static class Login
{
    // PC / web pages (UserEfficacy.GetUserEfficacy): the desktop client asks /MIS/pc_desk/get_temp_code.aspx for a
    // one-time code with its bound hardware code and opens the site with cookies oabusyusername + oabusyusertoken.
    public static void Web(Http http, string username)
    {
        User(username);
        Db.Exec("update userinf set hardware_code='hw-" + username + "' where username='" + username + "'");
        string code = http.Get("/MIS/pc_desk/get_temp_code.aspx?username=" + username + "&hardware_code=hw-" + username);
        if (code == "jalnevik" || http.Status != 200) throw new Exception("get_temp_code refused " + username + ": " + code);
        Cookie(http, "oabusyusername", username);
        Cookie(http, "oabusyusertoken", code);
    }

    // WeChat / WeChat Work / DingTalk pages (wx_GetUserEfficacy): cookies oabusyusername + oabusywxopenid of a
    // binding in userinf_weixin, made by the WeChat login: the login form (Quavovex_login_client), read from the page, hands username, password (CSHash of "pw")
    // and openid "openid-<username>" to login_check_user, which binds the openid and sets the cookies.
    public static void Wx(Http http, string username)
    {
        User(username);
        Db.Exec("update userinf set password='" + Hashes.Sha1("pw") + "' where username='" + username + "'");
        http.PostForm("/MIS/weixin_oa/Quavovex_login_client.aspx?openid=openid-" + username + "&state=1&curpg=index_newmsg", "username=" + username + "&password=pw&allaroundcode=c");
        string to = http.Location ?? "";
        http.Get("/MIS/weixin_oa/" + to.Substring(to.LastIndexOf('/') + 1));
        if (http.Status != 302 || !(http.Location ?? "").EndsWith("/MIS/weixin_oa/index_newmsg.aspx")) throw new Exception("WeChat login refused " + username + ": " + to);
    }

    // Pages inside the app (AppXxt_GetUserEfficacy): cookies oabusyusername + oabusyappverifycode of a
    // mis_white_list row (ip_type 2); made here, as no page writes it.
    public static void App(Http http, string username)
    {
        User(username);
        Db.Exec("insert into mis_white_list (ip_site,ip_type,tmpvc,inputor) values ('phone-" + username + "',2,'vc-" + username + "','" + username + "')");
        Cookie(http, "oabusyusername", username);
        Cookie(http, "oabusyappverifycode", "vc-" + username);
    }

    // App callbacks (check_pagesn / check_pagesn_db): the app sends username, phone_sn and
    // page_sn = lower SHA1(username + phone_sn + yyyyMMddHH); returns that query string.
    public static string AppQuery(string username)
    {
        User(username);
        string phone = "phone-" + username;
        Db.Exec("if not exists (select id from userinf_app where username='" + username + "') insert into userinf_app (username,phone_sn,app_status) values ('" + username + "','" + phone + "',1)");
        return "username=" + username + "&phone_sn=" + phone + "&page_sn=" + Hashes.Sha1(username + phone + DateTime.Now.ToString("yyyyMMddHH"));
    }

    public static void User(string username)
    {
        Db.Exec("if not exists (select id from userinf where username='" + username + "') insert into userinf (username,name,password,forbid) values ('" + username + "','" + username + "','pw','no')");
    }

    static void Cookie(Http http, string name, string value)
    {
        http.Cookies.Add(new Uri(SiteFixture.Url), new Cookie(name, value));
    }
}

// A global setting (the all_around_information row of one interid) set for the length of a test and put back after:
// using (new TempSetting(100204, "info_content_0", "127.0.0.1:8080")) { ... }; catalog "oa_priverio" is the vendor
// database that DbconnPriverio reads.
public sealed class TempSetting : IDisposable
{
    readonly string conn, where;
    readonly System.Data.DataTable old = new System.Data.DataTable();

    public TempSetting(int interid, string column, string value, string catalog = "oa")
    {
        conn = SiteFixture.ConnString.Replace("Initial Catalog=oa;", "Initial Catalog=" + catalog + ";");
        where = " from all_around_information where interid=" + interid;
        using (var c = new SqlConnection(conn))
        {
            c.Open();
            new SqlDataAdapter("select *" + where, c).Fill(old);
            new SqlCommand("delete" + where + ";insert into all_around_information (interid," + column + ") values (" + interid + ",N'" + value.Replace("'", "''") + "')", c).ExecuteNonQuery();
        }
    }

    public void Dispose()
    {
        using (var c = new SqlConnection(conn))
        {
            c.Open();
            new SqlCommand("delete" + where, c).ExecuteNonQuery();
            foreach (System.Data.DataRow r in old.Rows)
            {
                var cmd = new SqlCommand("", c);
                var cols = new List<string>();
                foreach (System.Data.DataColumn col in old.Columns)
                    if (col.ColumnName.ToLower() != "id" && r[col] != DBNull.Value)
                    {
                        cols.Add(col.ColumnName);
                        cmd.Parameters.AddWithValue("@" + col.ColumnName, r[col]);
                    }
                cmd.CommandText = "insert into all_around_information (" + string.Join(",", cols) + ") values (@" + string.Join(",@", cols) + ")";
                cmd.ExecuteNonQuery();
            }
        }
    }
}
