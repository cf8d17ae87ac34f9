/*
 * Declares the partial class for this ASP.NET page, holding only public string fields that start
 * empty; nothing shown here sets or reads them.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.Odbc;  

public partial class MIS_mb_app_crm_client_add : System.Web.UI.Page
{
    /// <summary>
    /// ASP.NET builds a new page object for each request, so these start empty every time.
    /// </summary>
    public string custom_filed_save = "", add_need_input_info = "", replace_default_control = "";
    public string custom_filed_tr = "", repeat_data_soruce_filed = "", javascript_auto = "", javascript_text = "";
}
