/*
 * Checks which login cookie is present, validates the user through the matching UserEfficacy call,
 * and writes an error code and ends the response on failure or when neither cookie is set;
 * otherwise copies username, phone serial and the requested contact id into hidden fields.
 */
using System;
using System.Data.SqlClient;
using UserEfficacyNameSpace;
using System.Security.Cryptography;
using System.Web;
public partial class MIS_mb_app_crm_contact_edit : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Appending "CS" makes null and empty cookies both compare equal to "CS", so the branch
        // runs only for a non-empty value.
        if (Common.GetCookie("oabusywxopenid") + "CS" != "CS")//微信端
        {

            UserEfficacy User = new UserEfficacy();
            int ret = User.wx_GetUserEfficacy();
            // A positive result counts as failure.
            if (ret > 0)
            {
                Response.Write("info_error_wxoa");
                Response.End();
            }
        }

        else if (Common.GetCookie("oabusyappverifycode") + "CS" != "CS")//短期效信息通
        {
            UserEfficacy User = new UserEfficacy();
            int ret = User.AppXxt_GetUserEfficacy();
            if (ret > 0)
            {
                Response.Write("info_error_app_dqxxt");
                Response.End();
            }
        }
        else
        {

            Response.Write("info_error");
            Response.End();

        }


        string cookie_username = Common.GetCookie("oabusyusername");
        string cookie_phone_sn = Common.GetCookie("oabusyphonesn");

        if (Common.GetCookie("oabusywxopenid") + "CS" != "CS") {
            // WeChat sessions put the username into the phone serial field.
            cookie_phone_sn = cookie_username;
        }
        string contact_id=Request["client_contact_id"];

        client_contact_id.Value = contact_id;
        username.Value = cookie_username;
        phone_sn.Value = cookie_phone_sn;
        
        
    }




}
