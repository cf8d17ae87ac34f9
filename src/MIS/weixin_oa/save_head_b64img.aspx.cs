using System;

public partial class MIS_weixin_oa_save_head_b64img : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected string extname = "";
    protected string username = "";
    protected string return_pathname = "";
    protected string sql_result = "";
    protected string user_menber_id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string str2 = "";

        int cookie_check = 1;
        cookie_check = checkCookie();
        if (cookie_check != 1)
        {
            Response.Write("cookie_err");
            Response.End();
        }

        get_user_info(username);
        //解析BASE64代码
        System.IO.Stream strm = System.Web.HttpContext.Current.Request.InputStream;
        byte[] chunk = new byte[strm.Length];
        int rr = strm.Read(chunk, 0, (int)strm.Length);
        string mycode = System.Text.Encoding.Default.GetString(chunk);
        mycode = System.Web.HttpUtility.UrlDecode(mycode);
        mycode = System.Web.HttpUtility.HtmlDecode(mycode);
        string[] ArrSqlStr = mycode.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        for (int i = 0; i < ArrSqlStr.Length; i++)
        {
            if ((ArrSqlStr[i] + "CS").Length > 6)
            {
                if (ArrSqlStr[i].Substring(0, 4) + "CS" == "dataCS")
                {
                    str2 = ArrSqlStr[i];
                    str2 = str2.Trim();
                    string strk = "data:image/jpeg;base64,";
                    str2 = str2.Remove(str2.IndexOf(strk), strk.Length);
                    break;
                }
            }
        }
        if (str2 + "CS" != "CS")
        {
            System.Drawing.Image my_image_one2 = GetImageFromBase64(str2);
            if (!my_image_one2.Size.IsEmpty)
            {
                //保存开始
                string now_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                string save_pathname = Server.MapPath("~") + "files\\user_pic\\" + user_menber_id + "_nEO_img.jpg";
                return_pathname = "\\files\\user_pic\\" + user_menber_id + "_nEO_img.jpg";
                return_pathname = Server.UrlEncode(return_pathname);
                my_image_one2.Save(System.IO.Path.GetFullPath(save_pathname)); // GetFullPath: libgdiplus (Mono) writes a path as given, backslashes included
                sql_result = sql_result + "{\"save_sucess\":\"1\",";
                sql_result = sql_result + "\"file_src\":\"" + return_pathname + "\"}";
                //保存结束
            }
            else
            {
                sql_result = sql_result + "{\"save_sucess\":\"0\",";
                sql_result = sql_result + "\"file_src\":\"" + return_pathname + "\"}";
            }
            Response.Write("[" + sql_result + "]");
        }
    }
    private int checkCookie()
    {
        int return_int = 1;
        UserEfficacyNameSpace.UserEfficacy my_user_efficacy;
        my_user_efficacy = new UserEfficacyNameSpace.UserEfficacy();
        int userefficacyid = my_user_efficacy.wx_GetUserEfficacy();
        username = Common.GetCookie("oabusyusername");
        string relogin_index = new DDCommon().getReLoginIndex();
        if (userefficacyid != 0)
        {
            return_int = 0;
            Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + relogin_index + "'</script>");
        }
        return return_int;
    }
    //base64文件
    //base64文件转换为image
    private System.Drawing.Bitmap GetImageFromBase64(string base64string)
    {
        byte[] byts = Convert.FromBase64String(base64string);
        System.IO.MemoryStream mms = new System.IO.MemoryStream(byts);
        return new System.Drawing.Bitmap(mms);
    }
    //字节流转换为image
    private System.Drawing.Image ReturnPhoto(byte[] streamByte)
    {
        System.IO.MemoryStream ms = new System.IO.MemoryStream(streamByte);
        return System.Drawing.Image.FromStream(ms);
    }
    //取得用户信息
    private void get_user_info(string str1)
    {
        string sqlcmd = "select ID,name,inner_id,userdept,position_all_code,assist_position_all_code,userlevel from userinf_view where username='" + (str1 ?? "").Replace("'", "''") + "'";
        DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
        System.Data.DataSet ds = myconn.GetDataSet(sqlcmd, "menuTable");
        System.Data.DataTable dt = ds.Tables["menuTable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            user_menber_id = dt.Rows[0]["inner_id"].ToString();
        }
    }
}
