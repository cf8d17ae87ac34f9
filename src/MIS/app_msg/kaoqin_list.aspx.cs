using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using UserEfficacyNameSpace;
using System.Data.SqlClient;

public class MIS_app_msg_kaoqin_list : System.Web.UI.Page
{
    protected HtmlInputHidden padding_top;
  protected string username = "";
    protected int checkresult = 1;
    protected void Page_Load(object sender, EventArgs e)
    {
        username = Request["username"];
        if (username + "CS" == "CS" || username + "CS" == "undefinedCS" || username + "CS" == "nullCS")
        {
            checkresult = 2;
        }
        if (username != null && username.Length > 40)
        {
            checkresult = 3;
        }
        string page_sn = Request["page_sn"];
        if (page_sn + "CS" == "CS" || page_sn + "CS" == "undefinedCS" || page_sn + "CS" == "nullCS")
        {
            checkresult = 4;
        }
        if (checkresult == 1)
        {
            UserEfficacyNameSpace.UserEfficacy user = new UserEfficacyNameSpace.UserEfficacy();
            int iresult = user.APP_GetUserLogin(username, page_sn, "0");
            if (iresult == 1)
            {
                checkresult = 5; //用户标识错误
            }
            if (iresult == 2)
            {
                checkresult = 6; //效力判断不通过
            }
        }

        
        //读取form cookie
         padding_top.Value= Common.GetCookie("oabusypost_padding_top");
    }
}
