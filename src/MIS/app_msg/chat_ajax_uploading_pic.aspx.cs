/// <summary>
/// Answers every page load with one fixed message asking the user to install a newer app version.
/// </summary>
public class MIS_app_msg_chat_ajax_uploading_pic : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected void Page_Load(object sender, System.EventArgs e) {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
}
