/*
 * Takes a business-card photo posted from the mobile app, saves it under files/business_card and
 * returns JSON that wraps the recognition service's reply. It identifies the user, reads the
 * posted body and finds the base64 JPEG data-URL line, which it decodes and saves as an image. It
 * then posts that image's public URL, with a company code read from the database, to the
 * recognition service. ProcessRequest drives the flow, rest sends the outbound POST and
 * getCompanySn supplies the code. The hc field carries the request context between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Drawing;
using System.IO;
using System.Text;
using System.Net;

 
public class business_card_recognition : IHttpHandler
{

    protected HttpContext hc;
    // the vendor's card-recognition (OCR) centre is reached at the address of appSettings BusinessCardRecognitionUrl (Web.config)
    private static string RecognitionUrl
    {
        get { return System.Configuration.ConfigurationManager.AppSettings["BusinessCardRecognitionUrl"]; }
    }
    public void ProcessRequest(HttpContext context)
    {
          hc = context;
          string username = "";
          // The username comes from the request parameter and falls back to a cookie. If both are
          // empty, a plain-text refusal is written instead of JSON.
          username = Common.FilterWord(hc.Request["username"] ?? "");
          if (username + "" == "")
          {
              username = Common.GetCookie("oabusyusername") ?? "";
          }

          if (username + "" == "")
          {
              hc.Response.Write("参数遗失，禁止访问。");
              return;
          }

          UserEfficacyNameSpace.UserEfficacy ua = new UserEfficacyNameSpace.UserEfficacy();
          // Any positive result from the efficacy check ends the request with a JSON error.
          int iret = ua.mbapp_GetUserEfficacy();
          if (iret > 0)
          {
              hc.Response.Write("{\"error\":\"非法入侵！\"}");
              return;
          }


          string msg = "";
          

          string SourceFile = "";
          Stream stream = HttpContext.Current.Request.InputStream;//获取文件
          // The limit is 4 * 1024 * 1024 = 4,194,304 bytes of raw body.
          if (stream.Length > 4 * 1024 * 1024)
          {
              hc.Response.Write("{\"error\":\"文件大小超过4M，请调整后再试。\"}");
              return;
          }
          byte[] barrImg = new byte[stream.Length];
          stream.Read(barrImg, 0, (int)stream.Length);
          // The body is turned into text with the system default encoding, then URL-decoded and
          // HTML-decoded, so a form-encoded data URL becomes plain text.
          string str = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Encoding.Default.GetString(barrImg)));

          string[] q = (str).Split(new string[] { "\r\n" },StringSplitOptions.None);


          // Only the first line that is longer than six characters and starts with "data" is used.
          // Its "data:image/jpeg;base64," prefix is cut out, leaving bare base64.
          for (int i = 0; i < q.Length; i++)
          {
              if ((q[i] + "").Length > 6 && q[i].Substring(0, 4) + "" == "data")
              {
                  SourceFile = q[i];
                  SourceFile = SourceFile.Trim();
                  string qz = "data:image/jpeg;base64,";
                  SourceFile = SourceFile.Remove(SourceFile.IndexOf(qz), qz.Length);
                  break;
              }
          }
        if (SourceFile  + "" != "")
        {
        byte[] imgg = Convert.FromBase64String(SourceFile);
        using (MemoryStream mStream = new MemoryStream(imgg))
        {
            Image oImage = new Bitmap(mStream);

            string strOfficePhotoServerPath = "";
            if (!oImage.Size.IsEmpty)
            {
                string extPhoto = "jpg";
                DateTime mtn = DateTime.Now;
                string myPhotoName = mtn.ToString("yyyyMMddHHmmss");
                // The file name is the username followed by a 14-digit yyyyMMddHHmmss timestamp
                // and ".jpg".
                strOfficePhotoServerPath = hc.Server.MapPath("~") + "files/business_card/" + username + myPhotoName + "." + extPhoto;

                string MapPathPublicFileDir = hc.Server.MapPath("~") + "files/business_card/";
                string fullPublicFileDir = Path.GetFullPath(MapPathPublicFileDir);
                string fullPhotoPath = Path.GetFullPath(strOfficePhotoServerPath);
                // Both paths are resolved before the prefix test, so a username whose path
                // segments lead outside the business_card folder is rejected before anything is
                // written.
                if (!fullPhotoPath.StartsWith(fullPublicFileDir, StringComparison.OrdinalIgnoreCase))
                {
                    hc.Response.Write("{\"error\":\"参数错误。\"}");
                    return;
                }
                if (!Directory.Exists(MapPathPublicFileDir))
                {
                    Directory.CreateDirectory(MapPathPublicFileDir);
                }

                oImage.Save(strOfficePhotoServerPath);
                 
                // The absolute URL, built from the request's host header, goes to the service. The
                // site-relative path is what the client gets back.
                string imgurl = "http://"+hc.Request.ServerVariables["http_host"] + "/files/business_card/" + username + myPhotoName + "." + extPhoto;
                string imgfilepath = "/files/business_card/" + username + myPhotoName + "." + extPhoto; 
                
                string companysn = getCompanySn() ;
                string zz = rest(RecognitionUrl, "company_sn=" + companysn + "&imgurl=" + hc.Server.UrlEncode(imgurl));
                msg += "{\"save_sucess\":\"1\",";
                msg += "\"imgurl\":\"" + hc.Server.UrlEncode(imgfilepath) + "\",";
                // The service reply is inserted as is, so the response is valid JSON only if that
                // reply is JSON itself.
                msg += "\"cardinf\":" + zz + "}";
            }
            else
                {
                    msg += "{\"save_sucess\":\"0\",";
                    msg += "\"cardinf\":\"\"}";
                }
            
            hc.Response.Write(msg);
        }
        
        }
    }
    private string rest(string url, string str)
    {
        Uri httpURL = new Uri(url);
        string responseStr = "";

        System.Net.HttpWebRequest re = WebRequest.Create(httpURL) as System.Net.HttpWebRequest;
        re.Method = "POST";
        re.ContentType = "application/json; charset=utf-8";
        // 1800 * 100 = 180,000 ms, a three-minute timeout.
        re.Timeout = 1800 * 100;
        StringBuilder builder = new StringBuilder();
        if (str != "")
        {
            builder.Append(str);
        }
        byte[] data = UTF8Encoding.UTF8.GetBytes(builder.ToString());
        re.ContentLength = data.Length;

        using (System.IO.Stream stream = re.GetRequestStream())
        {
            stream.Write(data, 0, data.Length);

        }
        try
        {
            using (System.Net.HttpWebResponse hrs = re.GetResponse() as System.Net.HttpWebResponse)
            {

                System.IO.StreamReader sr = new System.IO.StreamReader(hrs.GetResponseStream());
                responseStr = sr.ReadToEnd();

            }
            return responseStr;
        }
        catch (System.Net.WebException ex)
        {
            // When the service answers with an error status, its error body is returned like a
            // normal result and ends up in cardinf.
            using (StreamReader sr = new StreamReader(ex.Response.GetResponseStream()))
            {
                string logdat = sr.ReadToEnd();
              
                 
                return logdat;
            }
        }
    }

    //获取用户编码
    private string getCompanySn()
    {
        string rr = "";
        DbConnNameSpace.DbConn db = new DbConnNameSpace.DbConn();
        string strSql = "select info_content_1 from all_around_information where interid=100024";
        System.Data.DataTable data_table = db.GetDataSet(strSql, "dt").Tables["dt"];
        // With no matching row, an empty company code is sent.
        if (data_table != null && data_table.Rows.Count > 0)
        {
            rr = data_table.Rows[0]["info_content_1"].ToString();

        }

        return rr;
    }
 
    public bool IsReusable
    {
        get
        {
            // Returning false gives each request its own handler instance, which the per-request
            // hc field relies on.
            return false;
        }
    }
}
