/*
 * Handles a file preview request: it stops with a JSON error when the user check returns a
 * positive value, reads the code, type and sub-type query values, and rejects any decoded code
 * containing characters that FilterWord would change. Otherwise it loads six N100685 settings from
 * the first matching row, and those fields keep "0" when no row is found.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_uploader_preview_oldver : System.Web.UI.Page
{
    protected string visitcode="";
    protected string file_ext="";
    protected string sort="";
    protected string id = "";
    protected string N100685_w="0",N100685_e="0",N100685_p="0",N100685_doc="0",N100685_xls="0",N100685_ppt="0";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Any positive result writes the error and ends the load before any request value is read.
        int GetEfficacy = new UserEfficacyNameSpace.UserEfficacy().mbapp_GetUserEfficacy();

        if (GetEfficacy > 0)
        {
            Response.Write("{\"error\":\"非法入侵！\"}");
            return;
        }

        visitcode = Request["code_id"]==null?"":Request["code_id"];
        file_ext = Request["code_sub_type"]==null?"":Request["code_sub_type"];
        sort = Request["code_type"]==null?"":Request["code_type"];
        id = visitcode;
        
        // An empty code_sub_type is passed to Common.Left as "CSCS".
        file_ext = Common.Left(file_ext + "CSCS", 4);

        file_ext = HttpUtility.JavaScriptStringEncode(file_ext);
        sort = HttpUtility.JavaScriptStringEncode(sort);

        // Turning "@" into "%" lets @-escaped input decode, so "a@20b" becomes "a%20b" and then "a
        // b".
        string new_code = visitcode.Replace("@", "%").Replace("%2F", "/");
        new_code = Server.UrlDecode(new_code);
        // The check compares the decoded text with its filtered copy, so one listed character,
        // such as the space in "a b", blocks the page.
        if (new_code != FilterWord(new_code)) { Common.HtmEnd("文件路径存在特殊字符，禁止访问！请联系管理员修改文件名！"); return; }

        DbConnNameSpace.DbConn conn = new DbConnNameSpace.DbConn();
        DataTable dt = conn.GetDataSet("select top 1 info_msg1,info_msg2,info_msg3,info_msg4,info_msg5,info_msg6 from all_personal_value where info_code='N100685'", "da").Tables["da"];
        if (dt != null && dt.Rows.Count > 0)
        {
            N100685_w = dt.Rows[0]["info_msg1"].ToString();
            N100685_e = dt.Rows[0]["info_msg2"].ToString();
            N100685_p = dt.Rows[0]["info_msg3"].ToString();
            N100685_doc = dt.Rows[0]["info_msg4"].ToString();
            N100685_xls = dt.Rows[0]["info_msg5"].ToString();
            N100685_ppt = dt.Rows[0]["info_msg6"].ToString();
        }
    }

    private String FilterWord(String info)
    {
        // The check is true for any non-empty string, while null or "" is returned unchanged
        // because null + "CS" equals "CS".
        if ((info + "CS") != "CS")
        {
            // Spaces are removed, and each other listed ASCII character is swapped for a
            // full-width or curly counterpart.
            info = info.Replace(" ", "");
            info = info.Replace("=", "＝");
            info = info.Replace("&", "＆");
            info = info.Replace("%", "％");
            info = info.Replace("(", "（");
            info = info.Replace(")", "）");
            info = info.Replace(">", "＞");
            info = info.Replace("<", "＜");
            info = info.Replace("{", "｛");
            info = info.Replace("}", "｝");
            info = info.Replace(",", "，");
            info = info.Replace("+", "＋");
            info = info.Replace("\"", "＂");
            info = info.Replace("!", "！");
            info = info.Replace("'", "’");
            info = info.Replace(";", "；");
            info = info.Replace("\\", "＼");
        }

        return info;
    }
}
