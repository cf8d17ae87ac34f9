/// <summary>
/// Answers every request with one fixed plain-text notice asking the user to get the latest app
/// version, regardless of parameters.
/// </summary>
public class MIS_app_msg_car_mgn_list_ajax : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected void Page_Load(object sender, System.EventArgs e) {
        Response.Write("Please download the latest version of APP through the QR code in the upper right corner of OA.");
    }
    
    public MIS_app_msg_car_mgn_list_ajax() {
    }
}
