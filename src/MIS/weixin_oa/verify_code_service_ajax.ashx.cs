/*
 * Issues and checks six-digit verification codes per openid, kept in the
 * weixin_verify_code_service table. Every request first purges rows older than sqlInterval
 * seconds. With getdata=yes it returns a new or still-recent code as HTML digit boxes. Otherwise
 * it matches the submitted code, deletes the matching rows and answers save_ok or an error text.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

public class verify_code_service_ajax : IHttpHandler {
  protected string openid = "";
  protected string rdnumber = "";
  public void ProcessRequest(HttpContext context) {
    //用来生成随机数，同一浏览器转移页面时，显示相同的随机数
    openid = Common.FilterWord(context.Request["openid"] ?? "");  //openid
    if (string.IsNullOrEmpty(openid)) {
      context.Response.End();
    }
    string getdata = Common.FilterWord(context.Request["getdata"] ?? "");
    int sqlInterval = 60; //数据表记录保留时长，单位秒。
    bool newCode = false;
    DbconnPriverioNameSpace.DbconnPriverio dbconn = new DbconnPriverioNameSpace.DbconnPriverio();
    // Runs before both branches, so rows older than 60 seconds can neither be reused nor accepted.
    dbconn.ExecSQL("delete from weixin_verify_code_service where datediff(s,input_time,getdate())>" + sqlInterval);
    if (getdata == "yes") {
      // The result falls in 1..999998 because getRandomNum excludes maxValue; 42 is padded to
      // "000042".
      int n = getRandomNum(1, 999999);
      rdnumber = n.ToString();
      rdnumber = rdnumber.PadLeft(6, '0');
      string query = "select verify_code,input_time from weixin_verify_code_service where openid='" + SqlEscape(openid) + "'";
      DataTable tbl = dbconn.GetDataSet(query, "dt").Tables["dt"];
      DateTime savetime;
      if (tbl != null && tbl.Rows.Count > 0) {
        savetime = Convert.ToDateTime(tbl.Rows[0]["input_time"].ToString());
        // Adds half the retention time (30 of 60 seconds); the gap from now then picks a new code
        // or the stored one.
        savetime = savetime.AddSeconds(sqlInterval / 2);   //间隔时长未到，刷新停顿一会。
        TimeSpan ts = DateTime.Now - savetime;
        if (ts.Seconds > 0) {
          newCode = true;
        } else {
          rdnumber = tbl.Rows[0]["verify_code"].ToString(); //间隔时长未到，使用原验证码。
        }
      } else {
        newCode = true;
      }
      if (newCode) {
        // Removing the old row first leaves one row per openid for the lookup above.
        dbconn.ExecSQL("delete from weixin_verify_code_service where openid='" + SqlEscape(openid) + "'");
        dbconn.ExecSQL("insert into weixin_verify_code_service(openid,verify_code)" + "values('" + SqlEscape(openid) + "','" + SqlEscape(rdnumber) + "')");
      }
      string s = "";
      // Each digit gets its own div, so the response is six boxes of markup, not plain text.
      foreach (char ch in rdnumber.ToArray())
        s = s + "<div class=\"border\">" + ch + "</div>";
      rdnumber = s;
      context.Response.Write(rdnumber);
    } else {  //提交验证码
      string flag = "save_ok";
      string code = Common.FilterWord(context.Request["code"] ?? "");
      string sqlDetele = "select id from weixin_verify_code_service where openid='" + SqlEscape(openid) + "' and verify_code='" + SqlEscape(code) + "'";
      DataTable tbl = dbconn.GetDataSet(sqlDetele, "dt").Tables["dt"];
      if (tbl != null && tbl.Rows.Count > 0) {
        string strid = "";
        for (int i = 0; i < tbl.Rows.Count; i++) {
          strid = strid + "," + tbl.Rows[i]["id"].ToString();
        }
        // Turns ",3,7" into "3,7" for the IN list; deleting the rows makes a code usable once.
        strid = strid.Trim(',');
        dbconn.ExecSQL("delete from weixin_verify_code_service where id in (" + strid + ");");
      } else {
        flag = "验证码无效。";
      }
      context.Response.ContentEncoding = System.Text.Encoding.UTF8;
      context.Response.ContentType = "text/plain";
      context.Response.Write(flag);
    }
  }
  private static string SqlEscape(string value) {
    return value == null ? null : value.Replace("'", "''");
  }
  private int getRandomNum(int minValue, int maxValue) {
    if (maxValue <= minValue) {
      return minValue;
    }
    byte[] bytes = new byte[4];
    using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
      rng.GetBytes(bytes);
    }
    // The modulo gives 0..range-1, so minValue is reachable but maxValue is not.
    uint range = (uint)(maxValue - minValue);
    return minValue + (int)(BitConverter.ToUInt32(bytes, 0) % range);
  }
  /// <summary>
  /// False gives each request its own instance, which the per-request fields openid and rdnumber
  /// rely on.
  /// </summary>
  public bool IsReusable {
    get {
      return false;
    }
  }
}
