/*
 * Sends the visitor to the WeChat OAuth2 authorize page, so that WeChat returns them to a page
 * under /mis/weixin_oa/. The host name comes from the row with interid 100234, and the appid comes
 * from the row with interid 100236. A random eight-digit state is appended, and the base address
 * comes from the WeixinOpenUrl app setting.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using DbconnPriverioNameSpace;
using System.Text;

public partial class MIS_weixin_oa_weixin_redirect : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        string _request_url = Request.QueryString["request_url"] ?? "";

        // An empty or missing request_url leaves the page rendered without a redirect.
        if (_request_url != "")
        {
            string appid_="";
            string url_="";

            DbconnPriverio DbconnPriverio = new DbconnPriverio();

            string Sql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100234'";



            System.Data.DataSet ds = DbconnPriverio.GetDataSet(Sql, "urlTable");

            System.Data.DataTable dt = ds.Tables["urlTable"];

            if (dt != null && dt.Rows.Count > 0)
            {

                // Only the first row is used, as a bare host name; with no row, url_ stays empty.
                url_ = dt.Rows[0]["info_content_0"].ToString();
            }


            DbconnPriverio DbconnPriverio2 = new DbconnPriverio();

            string Sql2 = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100236'";



            System.Data.DataSet ds2 = DbconnPriverio2.GetDataSet(Sql2, "msgTable");

            System.Data.DataTable dt2 = ds2.Tables["msgTable"];

            if (dt2 != null && dt2.Rows.Count > 0)
            {

                string title_ = dt2.Rows[0]["info_content_0"].ToString();
                // This check is true only when title_ is non-empty.
                if ((title_ + "CS") != "CS")
                {

                    // The appid is the text before the first "@@", so the value must contain "@@"
                    // for arrTemp[1] to exist.
                    string[] arrTemp = Regex.Split(title_, "@@", RegexOptions.IgnoreCase);
                    appid_ = arrTemp[0];
                    string appsecret = arrTemp[1]; ;
                }

            }

            string redirect_uri_ = Server.UrlEncode("http://" + url_ + "/mis/weixin_oa/" + _request_url + ".aspx");
            int random_num = getRandomNum(1, 99999999);
            // For example, 42 becomes "00000042".
            string state = random_num.ToString().PadLeft(8, '0');

            string url = System.Configuration.ConfigurationManager.AppSettings["WeixinOpenUrl"] + "/connect/oauth2/authorize?appid=" + appid_ + "&redirect_uri=" + redirect_uri_ + "&response_type=code&scope=snsapi_base&state=" + state + "#wechat_redirect";
            Response.Redirect(url);

        }
    }


    //----获取随机数
    private int getRandomNum(int minValue, int maxValue)
    {
        if (maxValue <= minValue)
        {
            return minValue;
        }
        // The result lies in [minValue, maxValue): four random bytes read as an unsigned int,
        // taken modulo range, then offset by minValue. Using long keeps maxValue minus minValue
        // from overflowing int.
        long range = (long)maxValue - minValue;
        byte[] bytes = new byte[4];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        long value = BitConverter.ToUInt32(bytes, 0) % range;
        return (int)(minValue + value);
    }

}
