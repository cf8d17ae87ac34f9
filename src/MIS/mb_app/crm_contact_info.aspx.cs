/*
 * Checks the caller's login cookies and stops the request with a text marker when a check fails.
 * Otherwise it fills three hidden fields with the username, a phone serial and the requested
 * contact id. The oabusywxopenid cookie is checked first, and oabusyappverifycode only when it is
 * absent. With neither cookie, the response is just "info_error".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class MIS_mb_app_crm_contact_info : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlInputHidden phone_sn;
    protected System.Web.UI.HtmlControls.HtmlInputHidden username;
    protected System.Web.UI.HtmlControls.HtmlInputHidden client_contact_id;

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!string.IsNullOrEmpty(Common.GetCookie("oabusywxopenid")))
        {

            // A positive result ends the response with an error marker, and Response.End stops the
            // rest of Page_Load. Zero or less lets the page render.
            int efficay = new UserEfficacyNameSpace.UserEfficacy().wx_GetUserEfficacy();
            if (efficay > 0)
            {
                Response.Write("info_error_wxoa");
                Response.End();
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(Common.GetCookie("oabusyappverifycode")))
            {

                int efficay = new UserEfficacyNameSpace.UserEfficacy().AppXxt_GetUserEfficacy();
                if (efficay > 0)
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
        }


        string username_s = Common.GetCookie("oabusyusername");
        string phonesn_s = Common.GetCookie("oabusyphonesn");

        // When oabusywxopenid is set, the phone serial field holds the username instead of the
        // oabusyphonesn cookie.
        if (!string.IsNullOrEmpty(Common.GetCookie("oabusywxopenid")))
        {
            phonesn_s = username_s;
        }

        // The Request indexer looks in the query string, form, cookies and server variables in
        // turn, and gives null if the name is in none of them.
        string client_contact_id_s = Request["client_contact_id"];


        username.Value = username_s;
        phone_sn.Value = phonesn_s;
        client_contact_id.Value = client_contact_id_s;




    }


}
