using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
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
            return r.ReadToEnd();
        }
    }

    public int Status;
    public string Location;
}
