// Plain stand-in for the outside services the site calls: WeChat, WeChat Work (and WeChat's OAuth page),
// DingTalk, the Getui and JPush push services, the SMS centre, the business-card OCR service, the vendor's update-page,
// IP look-up and car-number services. These are sign-in, messaging and vendor services that can't be had here;
// this is not any of them. It listens on 127.0.0.1 at the ports of the Web.config settings (WeixinApiUrl,
// QiyeWeixinApiUrl, WeixinOpenUrl, DingTalkApiUrl, GetuiPushUrl, JPushApiUrl, SmsCenterUrl, BusinessCardRecognitionUrl,
// UpdatePageUrl, IpLookupUrl, PmsSaveCarNumberUrl) and gives the plain answers the code reads: a token, a
// ticket, an openid or user id for a code, "ok" for a send; the OAuth page sends the browser straight back to
// redirect_uri with a code. Each request is appended to the log file given as the first argument.
// Run: dotnet stubs/outside/bin/Release/net10.0/OutsideStandIn.dll <log file>   (./start does this)
using System.Net;
using System.Text;

var log = args.Length > 0 ? args[0] : "outside.log";
var listener = new HttpListener();
foreach (var port in new[] { 17091, 17092, 17093, 17094, 17095, 17096, 17097, 17098 })
    listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine("outside stand-in: listening on 127.0.0.1:17091-17098");
while (true)
{
    var c = listener.GetContext();
    try { Serve(c); } catch (Exception e) { Console.WriteLine(e.Message); }
}

void Serve(HttpListenerContext c)
{
    var q = c.Request.QueryString;
    string path = c.Request.Url.AbsolutePath, body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
    lock (log) File.AppendAllText(log, $"{DateTime.Now:s} {c.Request.HttpMethod} {c.Request.Url.PathAndQuery}\n{body}\n");
    c.Response.KeepAlive = false;
    if (path.EndsWith("/connect/oauth2/authorize"))
    {
        // the user agrees at once; the code names the appid, so the code exchange gives a stable openid
        string back = q["redirect_uri"] ?? "/";
        c.Response.Redirect(back + (back.Contains('?') ? "&" : "?") + "code=code-" + q["appid"] + "&state=" + Uri.EscapeDataString(q["state"] ?? ""));
        c.Response.Close();
        return;
    }
    string answer =
        path.EndsWith("/token") || path.EndsWith("/gettoken") ? "{\"errcode\":0,\"access_token\":\"token-" + Guid.NewGuid().ToString("N") + "\",\"expires_in\":7200}"
        : path.EndsWith("ticket") ? "{\"errcode\":0,\"ticket\":\"ticket-" + Guid.NewGuid().ToString("N") + "\",\"expires_in\":7200}"
        : path.EndsWith("/oauth2/access_token") ? "{\"access_token\":\"web-token\",\"expires_in\":7200,\"openid\":\"openid-" + q["code"] + "\",\"scope\":\"snsapi_base\"}"
        : path.EndsWith("/getuserinfo") ? "{\"errcode\":0,\"errmsg\":\"ok\",\"UserId\":\"user-" + q["code"] + "\",\"userid\":\"user-" + q["code"] + "\"}"
        : path.StartsWith("/getui/") ? "{\"code\":0,\"msg\":\"success\"}"
        : path.StartsWith("/jpush/") ? "{\"sendno\":\"0\",\"msg_id\":\"" + DateTime.Now.Ticks + "\"}"
        : path.StartsWith("/get") ? "{\"ret\":\"ok\",\"ip\":\"" + q["ip"] + "\",\"data\":[\"\",\"\",\"\"]}"
        : path.StartsWith("/files/") ? ""
        : "{\"errcode\":0,\"errmsg\":\"ok\"}";
    var bytes = Encoding.UTF8.GetBytes(answer);
    c.Response.ContentType = "application/json; charset=utf-8";
    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
    c.Response.Close();
}
