/*
 * Page code-behind with a sample number string and a helper that shortens numeric text for
 * display.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;

public partial class MIS_app_msg_tst : System.Web.UI.Page
{
    protected string str1 = "0025.0300";


    protected void Page_Load(object sender, EventArgs e)
    {

    }
    protected string fm(string str)
    {
        string re = str;
        float num1;

        if (float.TryParse(str, out num1))
        {
            // "0.##" keeps at most two rounded decimals, so with a '.' decimal separator
            // "0025.0300" becomes "25.03"; unparsable text returns unchanged.
            re = num1.ToString("0.##");
        }
        return re;
    }
}
