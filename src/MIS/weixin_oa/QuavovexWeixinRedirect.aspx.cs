/*
 * Reads the non-empty "state" query value and sends the browser to the WeChat OAuth2 authorize
 * page. The OA domain comes from all_around_information row 100204 and the app id from row 100236.
 * The callback is QuavovexWeixinRedirectUrlGo.aspx on that domain, and the outgoing state is an
 * 8-digit random prefix followed by the incoming state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;

public partial class MIS_weixin_oa_QuavovexWeixinRedirect : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // 获取当前页面url中"?"号后面的字符串  返回""
        string state = Request.QueryString["state"] != null ? Request.QueryString["state"] : "";
        //根据state的值判断url获取

        if (state != "")
        {
            //取系统全局信息设置 settings 获取微信公众号连接APPID
            string APPID = "";
            string DOMAIN = "";

            //oa连接域名
            DbConnNameSpace.DbConn dbconn = new DbConnNameSpace.DbConn();
            string sql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100204'";
            DataSet ds = dbconn.GetDataSet(sql, "urlTable");
            DataTable urlTable = ds.Tables["urlTable"];
            if (urlTable != null && urlTable.Rows.Count > 0)
            {
                // Only the first row's info_content_0 is read; with no row DOMAIN stays "" and the
                // check below stops the page.
                DOMAIN = urlTable.Rows[0]["info_content_0"].ToString();
            }


            //微信连接参数设置
            DbConnNameSpace.DbConn dbconn1 = new DbConnNameSpace.DbConn();
            string sql1 = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";
            DataSet ds1 = dbconn1.GetDataSet(sql1, "msgTable");
            DataTable msgTable = ds1.Tables["msgTable"];
            if (msgTable != null && msgTable.Rows.Count > 0)
            {
                string msg = msgTable.Rows[0]["info_content_0"].ToString();
                if (msg != "")
                {
                    //分割APPID与VALUE
                    string[] sArray = System.Text.RegularExpressions.Regex.Split(msg, "@@", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    // The setting is stored as "APPID@@VALUE", so "A@@B" gives APPID "A".
                    APPID = sArray[0];
                    string VALUE = sArray[1];
                }
            }
                 
            if(DOMAIN == "")
            {
            Response.Write("未设置OA连接域名，设置位置：全局信息设置100204");
            return;
            }

            //回调地址设置
            string url = Server.UrlEncode("http://"+ DOMAIN+"/mis/weixin_oa/QuavovexWeixinRedirectUrlGo.aspx");

            // 重定向url，获取code参数
            int num = getRandomNum(1, 99999999);
            //生成8位随机数字
            string str_random = num.ToString().PadLeft(8, '0');
            //把PID拼接到state中
            string state_1 = str_random + state;
            // The base address comes from the WeixinOpenUrl app setting; snsapi_base asks only for
            // the code.
            string url_1 = System.Configuration.ConfigurationManager.AppSettings["WeixinOpenUrl"] + "/connect/oauth2/authorize?appid=" + APPID + "&redirect_uri=" + url + "&response_type=code&scope=snsapi_base&state=" + state_1 + "#wechat_redirect";
            Response.Redirect(url_1);
        }

    }

    /// <summary>
    /// Returns a value from minValue up to but excluding maxValue, so (1, 99999999) never exceeds 8
    /// digits.
    /// </summary>
    private int getRandomNum(int minValue, int maxValue)
    {
        if (maxValue <= minValue)
        {
            return minValue;
        }
        using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            byte[] bytes = new byte[4];
            rng.GetBytes(bytes);
            uint value = BitConverter.ToUInt32(bytes, 0);
            // Four random bytes are reduced modulo the range and offset, e.g. 100000000 % 99999998
            // = 2 gives 3.
            return minValue + (int)(value % (uint)(maxValue - minValue));
        }
    }
}
