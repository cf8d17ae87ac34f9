// Controls of poll.aspx that the compiled page class ASP.mis_app_msg_poll_aspx (src/ASP/poll.aspx.cs) sets.
public partial class MIS_poll
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
