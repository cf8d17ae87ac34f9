/*
 * Resolves an IP address to a place name for a browser page and then writes that name back into
 * several database tables. ProcessRequest reads ip and three flags from the request and calls
 * getIPAddress, which first tries the china_ip_range table and then an external JSON web service.
 * It answers with small script blocks that update the parent or opener page and can show an alert.
 * After a lookup that succeeds, it stores the name, cut to 50 characters, against the IP's
 * three-octet prefix in china_ip_range, mis_black_list, mis_invade_record and
 * mis_black_ip_range_site in one SQL batch. IsReusable returns false, so ASP.NET does not share an
 * instance, or its per-request fields, across requests.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using DbConnNameSpace;
using System.IO;
using System.Net;
using System.Text;
using System.Data;

public class getIPSource : IHttpHandler
{
    /// <summary>
    /// Each of these is filled from the request at the start of ProcessRequest. A missing parameter
    /// leaves null, which the later comparisons treat as unequal to "no" and "1".
    /// </summary>
    protected String ip = "";
    protected String no_i = "";
    protected String alertFlag = "";
    protected String conFlag = "";
    protected HttpContext hc;

    public void ProcessRequest(HttpContext context)
    {
        hc = context;

        ip = context.Request["ip"];
        no_i = context.Request["no_i"];
        alertFlag = context.Request["alertFlag"];
        conFlag =context.Request["conFlag"];
        
        // null + "CS" is "CS", so this test fails for a missing ip and for an empty one, and the
        // handler then writes nothing at all.
        if (ip + "CS" != "CS")
        {
            int errNo = 0;
            String strResult = "";
            String ALongStringIP = "";
            String strFileName = "";
            String[] IP_Array;
            String strIPRange = "";
            String strCityName = "";
            String strSQL = "";
            DbConn mydb;
            DataSet myds;
            DataTable myDataTable;
            DbConn mydb_u;
            try
            {
                // A '*' octet is looked up as 0, and any HTML tags in the returned text are
                // stripped before the text is used or shown.
                strResult = striphtml(getIPAddress(ip.Replace("*", "0")));
                // These are the failure markers: the format-error text, "unknown" from
                // getIPAddress, the ERROR prefix from the web call, or a blank result. The label
                // returned for private addresses matches none of them, so it is shown and stored
                // like a real place name.
                if (strResult.IndexOf("IP格式错误") > -1 || strResult.IndexOf("unknown")>-1 || strResult.IndexOf("ERROR")>-1 || strResult.Trim() == "")
                {
                    // Setting errNo to 4 skips the database writes at the end of the method.
                    errNo = 4;
                    String strJsErrMsg = HttpUtility.JavaScriptStringEncode(strResult);
                    hc.Response.Write("<script type=\"text/javascript\">alert(\"获取IP(" + HttpUtility.JavaScriptStringEncode(ip) + ")的城市地址出错：" + strJsErrMsg + "\");</script>");
                }
                else
                {
                    String jsResult = HttpUtility.JavaScriptStringEncode(strResult);
                    // no_i picks the page element "showIP" + no_i (for example, "3" targets
                    // showIP3), and "no" turns off these page updates. Each call sits in its own
                    // try/catch, so a missing function, element, parent or opener does not stop
                    // the others.
                    if(no_i!="no"){
                        String jsNo = HttpUtility.JavaScriptStringEncode(no_i);
                        String jsIp = HttpUtility.JavaScriptStringEncode(ip);
                        hc.Response.ContentType = "text/html";
                        hc.Response.Write("<script type=\"text/javascript\">try{window.parent.get_ip_do(\"" + jsNo + "\",\"" + jsIp + "\",\"" + jsResult + "\");}catch(err){};try{window.parent.document.getElementById(\"showIP" + jsNo + "\").innerHTML=\"" + jsResult + "\";}catch(err){};try{window.opener.document.getElementById(\"showIP" + jsNo + "\").innerHTML=\"" + jsResult + "\";}catch(err){};</script>");
                    }

                    // Only the value "1" silences the success alert; any other value, including a
                    // missing one, shows it.
                    if (alertFlag != "1")
                    {
                        hc.Response.Write("<script type=\"text/javascript\">alert(\"" + jsResult + "\");</script>");
                    }
                    // With conFlag "1", the parent page is told to go on with get_all_ip after
                    // this address.
                    if (conFlag == "1")
                    {
                        hc.Response.Write("<script type=\"text/javascript\">window.parent.get_all_ip();</script>");
                    }
                }
            }
            catch (Exception err)
            {
                // When no_i is "no", the exception produces no output at all. If getIPAddress
                // itself threw, strResult is still empty, so the closing alert is blank.
                errNo = 4;
                if(no_i!="no"){
                    String strErr = HttpUtility.JavaScriptStringEncode("获取IP的城市地址出错，错误：" + err.Message);
                    String jsNo = HttpUtility.JavaScriptStringEncode(no_i);
                    hc.Response.ContentType = "text/html";
                    hc.Response.Write("<script type=\"text/javascript\">try{window.parent.document.getElementById(\"showIP" + jsNo + "\").innerHTML=\"" + strErr + "\";}catch(err){};try{window.opener.document.getElementById(\"showIP" + jsNo + "\").innerHTML=\"" + strErr + "\";}catch(err){};alert(\"" + HttpUtility.JavaScriptStringEncode(strResult) + "\");</script>");
                }
            }

            // Database writes happen only when the lookup produced a usable name.
            if (errNo == 0)
            {
                // Quotes are removed because strCityName is placed inside quoted SQL literals
                // below. Left then keeps at most 50 characters, so a 60-character name keeps its
                // first 50.
                strResult = strResult.Replace("'", "");
                strResult = strResult.Replace("\"", "");
                strCityName = Left(strResult, 50);

                // Index 3 is read below, so ip must have at least four dot-separated numeric parts.
                // Otherwise nothing is stored. A '*' octet is stored as 0, as in the lookup.
                // strIPRange is the first three octets, e.g. "1.2.3" for 1.2.3.4.
                IP_Array = ip.Replace("*", "0").Split('.');
                if (IP_Array.Length < 4)
                {
                    return;
                }
                int ipPart;
                for (int idx = 0; idx < IP_Array.Length; idx++)
                {
                    if (!int.TryParse(IP_Array[idx], out ipPart))
                    {
                        return;
                    }
                }
                strIPRange = IP_Array[0] + "."+IP_Array[1]+"."+IP_Array[2];
                strFileName = "";
                mydb = new DbConn();
                strSQL = "select top 1 id from china_ip_range where (ips0<" + IP_Array[0] + " or (ips0=" + IP_Array[0] + " and ips1<" + IP_Array[1] + ") or (ips0=" + IP_Array[0] + " and ips1=" + IP_Array[1] + " and ips2<" + IP_Array[2] + ") or (ips0=" + IP_Array[0] + " and ips1=" + IP_Array[1] + " and ips2=" + IP_Array[2] + " and ips3<=" + IP_Array[3] + ")) and (ipe0>" + IP_Array[0] + " or (ipe0=" + IP_Array[0] + " and ipe1>" + IP_Array[1] + ") or (ipe0=" + IP_Array[0] + " and ipe1=" + IP_Array[1] + " and ipe2>" + IP_Array[2] + ") or (ipe0=" + IP_Array[0] + " and ipe1=" + IP_Array[1] + " and ipe2=" + IP_Array[2] + " and ipe3>=" + IP_Array[3] + ")) order by id desc";
                myds = mydb.GetDataSet(strSQL, "menuTable");

                myDataTable = myds.Tables["menuTable"];
                if (myDataTable != null && myDataTable.Rows.Count > 0)
                {
                    // When a covering range exists, its address is overwritten as well, and this
                    // statement is placed at the front of the batch.
                    strFileName = "update china_ip_range set address='" + strCityName + "' where id=" + myDataTable.Rows[0]["id"].ToString() + ";";
                }


                // For the /24 block x.y.z.0–x.y.z.255 this batch updates the china_ip_range row,
                // the matching black-list and invade-record rows found by prefix, and the site
                // row. The site row is inserted first if missing, so the update that follows
                // always sets edit_time. The china_ip_range insert comes last and only runs when
                // the /24 row is missing, so on a first visit the earlier update changes nothing
                // and the insert carries the name.
                strSQL = strFileName + "update china_ip_range set address='" + strCityName + "' where IPS0=" + IP_Array[0] + " and IPS1=" + IP_Array[1] + " and IPS2=" + IP_Array[2] + " and IPS3=0 and IPE0=" + IP_Array[0] + " and IPE1=" + IP_Array[1] + " and IPE2=" + IP_Array[2] + " and IPE3=255; update mis_black_list set invade_item='" + strCityName + "' where ip like '" + strIPRange + ".%';update mis_invade_record set invade_item='" + strCityName + "' where invade_ip like '" + strIPRange + ".%';if not exists (select id from mis_black_ip_range_site where IP_Range='" + strIPRange + "') insert into mis_black_ip_range_site (IP_Range,IP_Site) values ('" + strIPRange + "','" + strCityName + "');update mis_black_ip_range_site set IP_Site='" + strCityName + "',edit_time=getdate() where IP_Range='" + strIPRange + "';if not exists (select id from china_ip_range where ips0=" + IP_Array[0] + " and ips1=" + IP_Array[1] + " and ips2=" + IP_Array[2] + " and ips3=0 and ipe0=" + IP_Array[0] + " and ipe1=" + IP_Array[1] + " and ipe2=" + IP_Array[2] + " and ipe3=255) insert into china_ip_range (address,ips0,ips1,ips2,ips3,ipe0,ipe1,ipe2,ipe3,inputor,input_time) values ('" + strCityName + "'," + IP_Array[0] + "," + IP_Array[1] + "," + IP_Array[2] + ",0," + IP_Array[0] + "," + IP_Array[1] + "," + IP_Array[2] + ",255,'admin',getdate());";

                strFileName = strSQL;

                mydb_u = new DbConn();
                // The whole batch is sent in a single ExecSQL call.
                mydb_u.ExecSQL(strFileName);
            }
        }
    }
    /// <summary>
    /// Removes everything from '&lt;' to the next '&gt;', so "&lt;b&gt;Beijing&lt;/b&gt;" becomes
    /// "Beijing"; a lone '&lt;' with no '&gt;' is kept.
    /// </summary>
    static public String striphtml(String strhtml)
    {
        String stroutput = strhtml;

        // 正则表达式定义
        Regex regex = new Regex(@"<[^>]+>|</[^>]+>");

        // 替换掉 strhtml 里面的html标记
        stroutput = regex.Replace(stroutput, "");

        return stroutput;
    }
    /// <summary>
    /// Returns at most the first length characters; for example, "abc" with length 2 gives "ab".
    /// </summary>
    String Left(String param, int length)
    {
        String result = param;    //result是返回的结果变量,缺省直接等于参数字符串
        if (param.Length > length)    //如果参数字符串长度超过length

        {
            result = param.Substring(0, length);  //则返回参数字符串从开头起长度为length的字符串
        }
        return result;
    }
    /// <summary>
    /// Returns one of the following: the private-address label, "unknown", the address stored in
    /// the database, the combined text from the web service, or an ERROR-prefixed exception text.
    /// </summary>
    public string getIPAddress(string ip)
    {
        if (IsLocalIp(ip))
        {
            return "局域网IP地址";
        }

        string ipStr = ip;
        String[] IP_Array = ipStr.Split('.');

        // 各段必须为数字，防止拼接进SQL
        int octet;
        // This checks only that each part is numeric; it does not check the range of the parts or
        // how many there are.
        for (int idx = 0; idx < IP_Array.Length; idx++)
        {
            if (!int.TryParse(IP_Array[idx], out octet))
            {
                return "unknown";
            }
        }

        string ipResult = "unknown";
        DbConn mydb = new DbConn();
        // This is the same range test as in ProcessRequest; when ranges overlap, the latest id is
        // used.
        string strSQL = "select top 1 address from china_ip_range where (ips0<" + IP_Array[0] + " or (ips0=" + IP_Array[0] + " and ips1<" + IP_Array[1] + ") or (ips0=" + IP_Array[0] + " and ips1=" + IP_Array[1] + " and ips2<" + IP_Array[2] + ") or (ips0=" + IP_Array[0] + " and ips1=" + IP_Array[1] + " and ips2=" + IP_Array[2] + " and ips3<=" + IP_Array[3] + ")) and (ipe0>" + IP_Array[0] + " or (ipe0=" + IP_Array[0] + " and ipe1>" + IP_Array[1] + ") or (ipe0=" + IP_Array[0] + " and ipe1=" + IP_Array[1] + " and ipe2>" + IP_Array[2] + ") or (ipe0=" + IP_Array[0] + " and ipe1=" + IP_Array[1] + " and ipe2=" + IP_Array[2] + " and ipe3>=" + IP_Array[3] + ")) order by id desc";
        DataSet ds = mydb.GetDataSet(strSQL, "menuTable");
        DataTable myDataTable = ds.Tables["menuTable"];
        if (myDataTable != null && myDataTable.Rows.Count > 0)
        {
            ipResult = myDataTable.Rows[0]["address"].ToString();
        }
        // A blank or "unknown" stored address falls through to the web service at the IpLookupUrl
        // app setting. The TLS 1.2 setting below is process-wide, so it applies to every later
        // HttpWebRequest in the application.
        if (ipResult != "" && ipResult != "unknown")
        {
            return ipResult;
        }

	        // 强制使用 TLS 1.2
		    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;		
        
	        // 构造请求URL（URL编码防止特殊字符错误）
	        string url = $"{System.Configuration.ConfigurationManager.AppSettings["IpLookupUrl"]}?ip={HttpUtility.UrlEncode(ip)}";
	        HttpWebRequest request = null;
	        HttpWebResponse response = null;
	
	        // Any failure, a timeout included, returns the ERROR-prefixed text, which
	        // ProcessRequest reads as a failed lookup, so nothing is stored.
	        try
	        {
	            // 创建请求对象
	            request = (HttpWebRequest)WebRequest.Create(url);
	            // Both connecting and reading are limited to 3 seconds each.
	            request.Timeout = 3000;       // 连接超时（毫秒）
	            request.ReadWriteTimeout = 3000; // 读取超时（毫秒）
	            request.Method = "GET";        // 请求方法
	            request.UserAgent = "Mozilla/5.0"; // 模拟浏览器
	
	            // 获取响应
	            response = (HttpWebResponse)request.GetResponse();
	
	            // 读取返回的JSON流
	            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
	            {
	                string jsonResult = reader.ReadToEnd();
	
	                // 手动解析JSON
	                string country = GetJsonValue(jsonResult, "country");
	                string province = GetJsonValue(jsonResult, "prov");
	                string city = GetJsonValue(jsonResult, "city");
	
	                // 拼接结果并过滤空值
	                var sbResult = new StringBuilder();
	                if (!string.IsNullOrEmpty(country)) sbResult.Append(country);
	                if (!string.IsNullOrEmpty(province)) sbResult.Append(province);
	                if (!string.IsNullOrEmpty(city)) sbResult.Append(city);
	
	                // The parts are joined with no separator, so "China", "Guangdong", "Shenzhen"
	                // becomes "ChinaGuangdongShenzhen". If all three are missing the result is
	                // empty, which ProcessRequest treats as a failure.
	                return sbResult.ToString().Trim();
	            }
	        }
	        catch (Exception ex)
	        {
	            // 异常捕获（网络失败/JSON解析错误等）
	            return $"【ERROR】{ex.ToString()}";
	        }
	        finally
	        {
	            // 释放资源
	            if (response != null)
	                response.Close();
	            // Runs on both the success and the error return, closing the response and aborting
	            // the request.
	            if (request != null)
	                request.Abort();
	        }
}

    /// <summary>
    /// 判断是否是内网/局域网IP
    /// </summary>
    /// <param name="ipStr">IP地址字符串</param>
    /// <returns>true=内网IP，false=外网IP</returns>
    private static bool IsLocalIp(string ipStr)
    {
        // 1. 解析IP地址
        IPAddress ip;
        // Text that does not parse counts as not local, so getIPAddress goes on to its numeric
        // check.
        if (!IPAddress.TryParse(ipStr, out ip))
        {
            return false; // IP格式错误，默认视为外网
        }

        // 2. 转换为字节数组（方便判断IP段）
        byte[] ipBytes = ip.GetAddressBytes();

        // 3. 内网IP段判断（私有地址段规则）
        // 🔹 10.0.0.0 - 10.255.255.255
        if (ipBytes[0] == 10)
        {
            return true;
        }
        // 🔹 172.16.0.0 - 172.31.255.255
        if (ipBytes[0] == 172 && ipBytes[1] >= 16 && ipBytes[1] <= 31)
        {
            return true;
        }
        // 🔹 192.168.0.0 - 192.168.255.255
        if (ipBytes[0] == 192 && ipBytes[1] == 168)
        {
            return true;
        }
        // 🔹 127.0.0.1（本地回环）
        if (IPAddress.IsLoopback(ip))
        {
            return true;
        }

        // 其他为外网IP
        return false;
    }

    /// <summary>
    /// 手动解析JSON指定字段（无外部依赖）
    /// </summary>
    private string GetJsonValue(string json, string key)
    {
        // 格式：key":"value" 或 key":value
        string searchKey = $"\"{key}\":";
        // Only the first occurrence of "key": is used, and it must have no space before the value.
        int keyIndex = json.IndexOf(searchKey);
        if (keyIndex < 0)
        {
            return string.Empty;
        }

        // 找到value起始位置（跳过key和冒号，以及可能的双引号）
        int valueStart = keyIndex + searchKey.Length;
        // For {"prov":"Guangdong","city":"Shenzhen"} with key prov, the value starts at 'G' once
        // the opening quote is skipped, and it ends at the next quote, giving "Guangdong".
        char firstChar = json[valueStart];

        // 跳过value前的引号（字符串类型）
        if (firstChar == '"')
        {
            valueStart++;
        }

        // 找到value结束位置
        int valueEnd;
        if (firstChar == '"')
        {
            // 字符串类型：结束于下一个双引号
            valueEnd = json.IndexOf('"', valueStart);
        }
        else
        {
            // 非字符串类型：结束于逗号或}
            valueEnd = json.IndexOf(',', valueStart);
            // When the value is not quoted it ends at the next comma, or, if no comma follows, at
            // '}'; so {"n":12} gives "12".
            if (valueEnd < 0)
            {
                valueEnd = json.IndexOf('}', valueStart);
            }
        }

        // A value with no closing delimiter yields an empty string.
        if (valueEnd < 0)
        {
            return string.Empty;
        }

        // 截取并清理值
        return json.Substring(valueStart, valueEnd - valueStart).Trim();
    }

    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
}
