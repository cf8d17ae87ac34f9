/*
 * Declares the site's application class, which adds no handlers or state.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class global : System.Web.HttpApplication  
{
    
}
