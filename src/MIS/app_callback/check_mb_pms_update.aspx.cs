/*
 * Answers a client's version check by passing the version_code request value through FilterWord,
 * comparing it with a fixed version code and writing a small JSON object that says whether a new
 * version exists.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using FilterWordNameSpace;

public class MIS_app_callback_check_mb_pms_update : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    new protected global::System.Web.Profile.DefaultProfile Profile
    {
        get
        { 
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    new protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        string mb_version_code = "P17.1029A";
        string code = "";
        FilterWord dc = new FilterWord();
        string version = dc.GetFilterWord(Request["version_code"]);

        // Appending "" turns a null into an empty string, so a missing value is reported as
        // new_version; any exact mismatch, older or newer, is too.
        if ((version + "") != (mb_version_code + ""))
        {
            // Both branches send the fixed code, so the client learns the current version either
            // way.
            code += "{\"update_info\":\"new_version\",";
            code += "\"version_code\":\"" + mb_version_code + "\"}";
        }
        else
        {
            code += "{\"update_info\":\"no_version\",";
            code += "\"version_code\":\"" + mb_version_code + "\"}";
        }

        Response.Write(code);
        return;
        
    }
}
