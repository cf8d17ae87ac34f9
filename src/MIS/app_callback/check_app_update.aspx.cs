/*
 * Answers an app's update check: the filtered version_code parameter is compared with the
 * hard-coded current version, and a JSON reply says whether an update exists.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class MIS_app_callback_check_app_update : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string app_version = "A16.0201A";//APP版本號
        string cs1 = "";

        FilterWordNameSpace.FilterWord filter = new FilterWordNameSpace.FilterWord();
        //--過濾讀進來的參數--

        string app_rt = filter.GetFilterWord(Request["version_code"]);

        // Only an exact string match counts as up to date; any other value, even a higher version,
        // yields new_version.
        if ((app_rt + "CS") != (app_version + "CS"))//比較是否為最新版本
        {
            cs1 = cs1 + "{\"update_info\":\"new_version\",";
            cs1 = cs1 + "\"version_code\":\"" + app_version + "\"}";//API回傳版本號
        }
        else//沒有新版本
        {
            // Both replies carry the server's own version, not the one the app sent.
            cs1 = cs1 + "{\"update_info\":\"no_version\",";
            cs1 = cs1 + "\"version_code\":\"" + app_version + "\"}";//API回傳版本號
        }

        Response.Write(cs1);//輸出JSON格式的回應值
    }
}
