/*
 * On postback, copies the posted textarea text into a label, hides the textarea and sends the
 * rendered page as a timestamped gb2312-encoded .xls download; a first request only renders the
 * form.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;


using UserEfficacyNameSpace;

public partial class MIS_crm_out_excel : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacy TheUserEfficacy = new UserEfficacy();
        TheUserEfficacy.GetUserEfficacy();


        System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("gb2312");
        Response.ContentEncoding = encoding;

        if (IsPostBack)
        {
            Response.Clear();
            Response.Buffer = true;
            // A missing field becomes an empty string, so the label never gets null.
            string textarea_content_text = (Request.Form["textarea_content"] == null) ? "" : Request.Form["textarea_content"];
            label_yyxx_day_content.Text = textarea_content_text;

            // Hiding the textarea keeps it out of the downloaded file, leaving only the label's
            // copy.
            textarea_content.Visible = false;

            // The yyyyMMddHHmmss stamp gives each download a distinct name to the second.
            Response.AppendHeader("Content-Disposition", "attachment;filename=信息表(" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ").xls");//设置的时候要保证文件名有扩展名。.doc格式也可以有很多种。 xls格式可以用Excel打开。
            EnableViewState = false;
        }


    }
}
