/*
 * Deletes an uploaded file after checking a short-lived token. ProcessRequest accepts sn only if
 * it matches the lowercase SHA1 of a fixed prefix plus today's date and the previous, current or
 * next hour. It then looks up the stored path, makes it absolute under the site root if needed,
 * and deletes it. The reply is save_ok or a message text.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;
using DbConnNameSpace;

/// <summary>
///用来删除控件上传的文件
/// </summary>
public class remove : System.Web.IHttpHandler
{
    /// <summary>
    /// Set on each request. IsReusable returns false, so no handler instance is shared between
    /// requests.
    /// </summary>
    protected HttpContext hc;
    public void ProcessRequest(HttpContext context)
    {
        this.hc = context;
        // Missing parameters become empty strings, so the later comparisons never see null.
        string sn = hc.Request["sn"] == null ? "" : hc.Request["sn"].ToString();
        string fileinf_id = hc.Request["fileinf_id"] == null ? "" : hc.Request["fileinf_id"].ToString();
        // This stays save_ok unless a failed check or an exception overwrites it.
        string ret = "save_ok";
        try
        {
            if (sn != "")
            {
                string ccode = "jalnevik";
                string ss1 = DateTime.Now.ToString("yyyyMMdd");
                // Example: at 14:xx, ss2 is 13, ss3 is 14 and ss4 is 15, giving three hour-tagged
                // strings to hash.
                string ss2 = (Convert.ToInt32(DateTime.Now.ToString("HH")) - 1).ToString("00");
                string ss3 = DateTime.Now.ToString("HH");
                string ss4 = (Convert.ToInt32(DateTime.Now.ToString("HH")) + 1).ToString("00");
                string hour1 = ccode + ss1 + ss2;
                string hour2 = ccode + ss1 + ss3;
                string hour3 = ccode + ss1 + ss4;
                // The candidates are lowercase hex, so sn must be sent in lowercase to match.
                string sn1 = FormsAuthentication.HashPasswordForStoringInConfigFile(hour1, "SHA1").ToLower();
                string sn2 = FormsAuthentication.HashPasswordForStoringInConfigFile(hour2, "SHA1").ToLower();
                string sn3 = FormsAuthentication.HashPasswordForStoringInConfigFile(hour3, "SHA1").ToLower();
                bool b = false;
                if (sn == sn1 || sn == sn2 || sn == sn3)
                {
                    b = true;
                }
                else
                {
                    ret = "验证失败，请稍后重试";
                }
                if (b == true)
                {
                    // Single quotes in the id are doubled before it is placed inside the SQL
                    // literal.
                    string sql = "select file_physical_path from mis_uploader_fileinf where id='" + fileinf_id.Replace("'", "''") + "'";
                    DbConn conn = new DbConn();
                    DataTable dt=conn.GetDataSet(sql, "dt").Tables["dt"];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        string path = dt.Rows[0]["file_physical_path"].ToString();
                        if (path.Contains(hc.Server.MapPath("~")) == false)//如果字段内存储的不是完整的地址 则进行拼接
                        {
                            // The text before the first backslash is dropped, an optional leading
                            // ten-character folder segment is removed, and the site root is
                            // prepended.
                            int strIndex = path.IndexOf("\\");
                            path = path.Substring(strIndex);
                            // The padding makes the string at least ten characters long before its
                            // first ten are compared.
                            if (Common.Left(path + "CSCSCSCSCS", 10).ToLower() == "\\jalnevik\\")//路径中包含jalnevik
                            {
                                path = Common.Right(path, path.Length - 10);
                            }
                            path = hc.Server.MapPath("~") + path;
                        }
                        if (path.Contains("files\\"))//必须是文件夹下的文档才能删除
                        {
                            File.Delete(path);
                        }
                        else
                        {
                            ret = "超出可删除范围";
                        }
                    }
                    else
                    {
                        ret = "不存在该文件记录";
                    }
                    
                }
            }
            else
            {
                ret = "参数丢失";
            }
        }
        catch (Exception ex)
        {
            // Any database or file error is returned to the caller as the exception message.
            ret = ex.Message;
        }


        // The reply is sent as UTF-8 so the Chinese status messages arrive intact.
        hc.Response.ContentEncoding = System.Text.Encoding.UTF8;
        hc.Response.Write(ret);
    }

    protected string this_username = "";


    #region IHttpHandler 成员

    public bool IsReusable
    {
        get { return false; }
    }

    #endregion


}
