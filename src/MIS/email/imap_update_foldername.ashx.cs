/*
 * Converts IMAP folder names in hm_imapfolders between their modified UTF-7 form (foldername) and
 * a readable form (folder_decode_name), chosen by the gx request value. With gx "yes" it decodes
 * every folder once. A flag row in all_personal_value is then set to "1", so later calls return
 * early unless reset is "yes". gx "1" re-encodes one folder from its decoded name, and gx "2"
 * decodes the folders of one account. ProcessRequest stores the context in hc before any helper
 * runs, because the helpers read request values through it.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.SessionState;

public class imap_update_foldername : IHttpHandler {
    /// <summary>
    /// Holds the current request's context for the helper methods; an instance serves one request
    /// at a time because IsReusable returns false.
    /// </summary>
    protected HttpContext hc;

    public void ProcessRequest(HttpContext context) {
        hc = context;
        string gx = context.Request["gx"];
        if (gx == "yes") {
            DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();
            // A reset value of yes deletes the flag row, so the bulk decode below runs again even
            // after it has completed.
            string resetstate=(context.Request["reset"] ?? "");
            if (resetstate == "yes")
            {
                dc.ExecSQL("delete from all_personal_value where info_code='N100446' and username='admin'");
            }			
			string statevalue="0";
            string sql0 ="select N_value from all_personal_value where info_code='N100446' and username='admin'";
            DataTable dt = dc.GetDataSet(sql0, "dtd").Tables["dtd"];
            // A flag of 1 means the bulk decode already ran, so the handler returns without
            // output. With no row, one is inserted holding 0, so the final update has a row to
            // set.
            if (dt != null && dt.Rows.Count > 0)
            {
				statevalue=dt.Rows[0]["N_value"].ToString();
                if (statevalue == "1")
                {
                    return;
                }
            }
            else
            {
                dc.ExecSQL("insert into all_personal_value(info_code,N_value,username)values('N100446','0','admin')");
            }
            string sql="select folderid,foldername from hm_imapfolders";
            string upsql="";
            DataTable dt2 =dc.GetDataSet(sql,"dt").Tables["dt"];
            if(dt2!=null && dt2.Rows.Count>0){
                // All updates are joined into one semicolon-separated batch and run in a single
                // ExecSQL call; decoded names also pass through Common.FilterWord before escaping.
                for (int i = 0; i < dt2.Rows.Count; i++){
                    string fid = dt2.Rows[i]["folderid"].ToString();
                    string fname = dt2.Rows[i]["foldername"].ToString();
                    string dename=Common.FilterWord(IMAPDeconde(fname));                    
                    upsql = upsql +"update hm_imapfolders set folder_decode_name='"+SqlEscape(dename)+"' where folderid='"+SqlEscape(fid)+"';";
                }
            }
            if (upsql != "")
            {
                dc.ExecSQL(upsql);
                
            }
			// Marks the bulk decode as done. The page written next carries a hidden state_ok
			// marker and calls functions on window.top inside try blocks, so errors from those
			// calls are ignored.
			dc.ExecSQL("update all_personal_value set N_value='1' where info_code='N100446' and username='admin'");
            hc.Response.Write("<body style=\"width:100%;height:100%;margin:0px;padding:0px;\"><div style=\"font-size:20px;font-weight:bold;margin:90px auto;color:green;text-align:center;\">所有的邮箱目录名称异常问题<br>已处理完毕，请重新进入邮箱</div><div style=\"display:none;\">state_ok</div><script>try{window.top.close_loading();}catch(err){};try{window.top.document.getElementById('top_tab').contentWindow.cwidth_main('hmail/left.asp');}catch(err){}</script></body>");
			
			
        }
        if (gx == "1")
        {
            updateFolderEncodeName();
        }
        if (gx == "2")
        {
            updateMyFolderDecodeName();
        }
    }

    private void updateFolderEncodeName()
    {        
        // Reads folder_decode_name of the folder with id fid and writes its encoded form back into
        // foldername; an unknown id changes nothing.
        string ofid = Common.FilterWord(hc.Request["fid"]);
        DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();
        string sql = "select * from hm_imapfolders where folderid='" + SqlEscape(ofid) + "'";
        DataTable dt = dc.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string fname = dt.Rows[0]["folder_decode_name"].ToString();
            string upsql;
            upsql = "update hm_imapfolders set foldername='" + SqlEscape(IMAPEncode(fname)) + "' where folderid='" + SqlEscape(ofid) + "'";
            dc.ExecSQL(upsql);
        }        
    }

    private void updateMyFolderDecodeName()
    {
        string objuser = Common.FilterWord(hc.Request["us"]);
        DbConnNameSpace.DbConn dc = new DbConnNameSpace.DbConn();
        string curaccountid = "";
        // If no account has this user name, curaccountid stays empty and the folder query below
        // matches folders whose folderaccountid is an empty string.
        string accountsql = "select accountid from hm_accounts where accountusername='" + SqlEscape(objuser) + "'";
        DataTable dtacc = dc.GetDataSet(accountsql, "dtacc").Tables["dtacc"];
        if (dtacc != null && dtacc.Rows.Count > 0)
        {
            curaccountid = dtacc.Rows[0]["accountid"].ToString();
        }
        string sql = "select folderid,foldername from hm_imapfolders where folderaccountid='" + SqlEscape(curaccountid) + "'";
        DataTable dt = dc.GetDataSet(sql, "dt").Tables["dt"];
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string fid = dt.Rows[i]["folderid"].ToString();
                string fname = dt.Rows[i]["foldername"].ToString();
                string upsql;
                // Each folder gets its own statement, unlike the single batch built for gx yes,
                // and the decoded name is not passed through Common.FilterWord here.
                upsql = "update hm_imapfolders set folder_decode_name='" + SqlEscape(IMAPDeconde(fname)) + "' where folderid='" + SqlEscape(fid) + "'";
                dc.ExecSQL(upsql);
            }
        }
    }

    private static string SqlEscape(string value)
    {
        // Null becomes an empty string and each single quote is doubled, e.g. it's becomes it''s,
        // so the value fits inside the quoted SQL literals built above.
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Decodes modified UTF-7 in three cases. Runs without &amp; are copied, and &amp;- becomes
    /// &amp;. An &amp;...- section is base64 with , standing for /; it is padded to a multiple of 4
    /// and read as UTF-16BE. Each pass consumes at least one character, so the loop ends; for
    /// example a&amp;-b gives a&amp;b.
    /// </summary>
    private string IMAPDeconde(string folder)
    {
        string res = "";
        string b64;
        int pos = 0;

        // regular expressions used to break down IMAP folder string
        Regex noChange = new Regex(@"\G([^&]+)");
        Regex toCollapse = new Regex(@"\G\&-");
        Regex toEncode = new Regex(@"\G\&([A-Za-z0-9+,]+)-?");
        Regex pattern = new Regex(@",");
        while (pos < folder.Length)
        {
            Match match = noChange.Match(folder, pos);
            if (match.Success)
            {
                pos += match.Length;
                res += match.Value;
                continue;
            }
            match = toCollapse.Match(folder, pos);
            if (match.Success)
            {
                pos += match.Length;
                res += "&";
                continue;
            }
            match = toEncode.Match(folder, pos);
            if (match.Success)
            {
                pos += match.Length;

                // first remove & and - at each end
                b64 = match.Value.Substring(1, match.Value.Length - 2);

                // replace , with /
                b64 = pattern.Replace(b64, "/");

                // padd with ='s to multiple of 4
                int pad = b64.Length % 4;

                // For example AGE has length 3, so pad is 3 and one = is added, giving AGE=, which
                // decodes to bytes 00 61, the UTF-16BE form of a.
                if (pad > 0)
                {
                    b64 = b64.PadRight(b64.Length + (4 - pad), '=');
                }

                // create binary array, using UTF-16BE encoding
                byte[] bin = Convert.FromBase64String(b64);
                b64 = System.Text.Encoding.GetEncoding("UTF-16BE").GetString(bin);
                // substitute string, then proceed with match evaluation
                res += b64;
                continue;
            }
            // a lone '&' is kept as it is
            res += folder[pos];
            pos++;
        }
        return res;
    }

    /// <summary>
    /// Encodes in the reverse direction. Printable ASCII other than &amp; is copied, and &amp;
    /// becomes &amp;-. Each run of other characters becomes &amp; plus UTF-16BE base64, with
    /// padding removed and / turned into ,, followed by -. Every character falls into one of the
    /// three classes, so the loop always advances.
    /// </summary>
    private string IMAPEncode(string folder)
    {
        string res = "";
        string b64;
        int pos = 0;

        // encoding regular expressions
        Regex noChange = new Regex(@"\G(?:[\x20-\x25\x27-\x7e])+");
        Regex toCollapse = new Regex(@"\G&");
        Regex toEncode = new Regex(@"\G(?:[^\x20-\x7e])+");
        Regex pattern = new Regex(@"=+$");
        Regex patternSlash = new Regex(@"\/");
        while (pos < folder.Length)
        {
            Match match = noChange.Match(folder, pos);
            if (match.Success)
            {
                pos += match.Length; res += match.Value;
                continue;
            }
            match = toCollapse.Match(folder, pos);
            if (match.Success)
            {
                pos += match.Length; res += "&-";
                continue;
            }
            match = toEncode.Match(folder, pos);
            if (match.Success)
            {
                pos += match.Length;
                // For example é is U+00E9, bytes 00 E9, base64 AOk=, written as &AOk-.
                b64 = Convert.ToBase64String(System.Text.Encoding.GetEncoding("UTF-16BE").GetBytes(match.Value));
                // remove trailing =
                b64 = pattern.Replace(b64, "");
                b64 = patternSlash.Replace(b64, ",");
                res += "&" + b64 + "-";
                continue;
            }
        }
        return res;
    }

    public bool IsReusable {
            get {
                // With false, ASP.NET does not pool this instance across requests, which the
                // per-request hc field relies on.
                return false;
            }
    }

}
