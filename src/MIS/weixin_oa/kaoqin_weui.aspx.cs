using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;

using System.Security.Cryptography;
using UserEfficacyNameSpace;
using System.Net.Mail;
using System.Net.Security;

public partial class MIS_weixin_oa_kaoqin_weui : System.Web.UI.Page
{
    protected string username = "";
    protected string id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (checkCookie() != 0)
        {
            Response.End();
            return;
        }
        // Empty or missing id means the page was opened from the home page, showing map picking.
        id = Request["id"];
    }

    /// <summary>
    /// Returns the login verification result (0 when valid); when valid it also sets username from the "oabusyusername" cookie, which the page
    /// encodes into the script.
    /// </summary>
    private int checkCookie()
    {
        int ret = 1;
        UserEfficacy userefficacy = new UserEfficacy();
        ret = userefficacy.mbapp_GetUserEfficacy();
        if (ret != 0)
        {
            return ret;
        }
        username = Common.GetCookie("oabusyusername");
        return ret;
    }
   
}
