/*
 * Stores one uploaded chat image on disk and answers with a status string. A request must carry a
 * username and page_sn that pass a check by CheckAppPagesn; otherwise the reply is "info_error" or
 * "check_error". The image arrives either as a base64 data URL in the raw request body
 * (imgstream=1) or as the first multipart file. It is saved under files/attmgn/<year>/<month>/ and
 * recorded through Common.InsertUploadFileBackupList. The reply is "save_ok{cs}" plus its http
 * URL, or "save_err{cs}" plus a reason. When sort=kaoqin, the stored path is also inserted into
 * hr_attendance_kqimg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Web.DataAccess;
using DbConnNameSpace;

public class MIS_app_callback_uploadimg_chat_sendinfo : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {

	protected System.Web.Profile.DefaultProfile Profile 
	{
		get 
		{
			return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
		}
	}

	protected ASP.global_asax ApplicationInstance {
		get {
			return ((ASP.global_asax)(this.Context.ApplicationInstance));
		}
	}

	protected string username = "";
	protected string user_name = "";
	protected string user_dept = "";
	protected string user_assist_position_all_code = "jalnevik2015";
	protected string user_position_all_code = "";
	protected string pic_name = "";
	
	protected string park_url = "";
	protected string return_pathname="";
	
	protected string attmgn_filesize = "";

	protected void Page_Load(Object sender, EventArgs e) {
		username = Common.FilterWord(Request["username"] ?? "");
		string tempuser = Request["username"] ?? "";
		string phone_sn = Request["phone_sn"] ?? "";
		string page_SN = Request["page_sn"] ?? "";
	
		// Appending "CS" and comparing makes a null or an empty value fail the same way.
		if (username + "CS" == "CS" || page_SN + "CS" == "CS") {
			Response.Write("info_error");
			return;
		}

		// Response.End stops the page here when Common.FilterWord altered the submitted username.
		if (username != tempuser) {
			Response.Write("非法入侵！");
			Response.End();
		}

		
		int cs = 0;

		CheckAppPagesnNamespace.CheckAppPagesn conn = new CheckAppPagesnNamespace.CheckAppPagesn();
		// With wx_aliyun=1 the phone serial joins the check, and the submitted value is then
		// replaced through get_username; any other value checks username and page_sn against the
		// database.
		if ((Request["wx_aliyun"] ?? "") + "CS" == "1CS") {
			cs = conn.check_pagesn(username, phone_sn, page_SN);
			if (cs == 1) {
				username = get_username(username);
			}
		} else {
			cs = conn.check_pagesn_db(username, page_SN);
		}

		if (cs == 1) {
			
		
			// The host header of the current request, not the stored value that get100204 reads,
			// becomes the host of the returned URL.
			park_url = System.Web.HttpContext.Current.Request.ServerVariables["http_host"];
		 	
			
			// 业务逻辑层
			DateTime dtnow=System.DateTime.Now;
			
			//定义文件路径信息
			string Path = "files\\attmgn\\";
			string Path_temp = Path + dtnow.Year + "\\" + dtnow.Month.ToString();
			string CurrTime = dtnow.ToString("yyyyMMddHHmmss");
			// The name is the 14-digit timestamp, a hex id and the username. The check below
			// rejects usernames holding characters a file name cannot contain.
			string filename = CurrTime+GenerateStringID() + username;
			if (filename.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0) {
				Response.Write("info_error");
				return;
			}
			
			// realname附件名
			string realname = filename + ".";
			string path = Server.MapPath("~") + Path_temp + "\\" + realname;
			string path_server=Server.MapPath("~") + Path_temp + "\\";
			// Mono (6.x has no MONO_IOMAP) takes "\\" as part of a file name: use the platform separator.
			path = path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
			path_server = path_server.Replace('\\', System.IO.Path.DirectorySeparatorChar);
			
			
			return_pathname="\\" + Path_temp + "\\" + realname;
			return_pathname=Server.UrlEncode(return_pathname);
			
			//如果文件路径不存在,创建文件夹
			if (!Directory.Exists(path_server)) {
				Directory.CreateDirectory(path_server);
			}
			
			HttpFileCollection hfc = System.Web.HttpContext.Current.Request.Files;
			String tpId = String.Concat(new String[]{"http://"+ park_url,"/",Path_temp.Replace("\\","/"),"/",realname});
			if (Request["imgstream"] + "CS" == "1CS") {
				try{
					Stream stream = System.Web.HttpContext.Current.Request.InputStream;
					// An empty body ends the request with no reply text at all.
					if (stream.Length > 0){
						byte[] body = new Byte[stream.Length];
						stream.Read(body, 0, (int)stream.Length);
						string base64str = HttpUtility.HtmlDecode(HttpUtility.UrlDecode(Encoding.Default.GetString(body)));
						
						string[] xz = base64str.Split(new string[] { "\r\n" }, StringSplitOptions.None);
						string xx = "";
						string yy = "";
						
						for(int m=0;m<xz.Length;m++){
							// Padding to 11 characters lets Substring run on short lines. Only the
							// first line that starts with "data:image/" is used.
							if ((xz[m] + "CSCSCSCSCSC").Substring(0, 11) == "data:image/") {
								xx = xz[m];
								xx = xx.Trim();
								String jpegs = "data:image/jpeg;base64,";
								String pngs = "data:image/png;base64,";
								String gifs = "data:image/gif;base64,";
								String bmps = "data:image/bmp;base64,";
								String jpgs = "data:image/jpg;base64,";
								
								bool isjpegs = xx.IndexOf(jpegs) > -1 ? true : false;
								bool ispngs = xx.IndexOf(pngs) > -1 ? true : false;
								bool isgifs = xx.IndexOf(gifs) > -1 ? true : false;
								bool isbmps = xx.IndexOf(bmps) > -1 ? true : false;
								bool isjpgs = xx.IndexOf(jpgs) > -1 ? true : false;

								if (isjpegs) {
									yy = "jpeg";
									xx = xx.Remove(xx.IndexOf(jpegs), jpegs.Length);
									break;
								}else if (ispngs) {
									yy = "png";
									xx = xx.Remove(xx.IndexOf(pngs), pngs.Length);
									break;
								}else if (isgifs) {
									yy = "gif";
									xx = xx.Remove(xx.IndexOf(gifs), gifs.Length);
									break;
								}else if (isbmps) {
									yy = "bmp";
									xx = xx.Remove(xx.IndexOf(bmps), bmps.Length);
									break;
								}else if (isjpgs) {
									yy = "jpg";
									xx = xx.Remove(xx.IndexOf(jpgs), jpgs.Length);
									break;
								}
								break;
							}
						}
						// When no MIME prefix matched, yy stays empty and the file gets the
						// extension jpg.
						if (xx + "CS" != "CS") {
							Bitmap b = GetImageFromBase64(xx);
							if(!b.Size.IsEmpty){
								// Here the limit is compared with the length of the base64 text,
								// not with the decoded byte count.
								if (!checkImgSizeLimit(xx.Length)) {
									Response.Write("save_err{cs}ImgSizeExceedLimit.100277");
									return;
								}
								if (yy == "") {yy = "jpg";}
								path += yy;
								tpId += yy;
								b.Save(path);
								string filenames = realname+yy;
								// attmgn_filesize was set as a side effect of GetImageFromBase64
								// above, so that call must come first.
								Common.InsertUploadFileBackupList(dtnow.Year.ToString(), dtnow.Month.ToString(), filenames, attmgn_filesize);
								Response.Write("save_ok{cs}"+tpId);
							}else{
								Response.Write("save_err{cs}ImgIsEmpty");
								return;
							}
						} else {
							Response.Write("save_err{cs}ImgIsEmpty");
							return;
						}
					} else {
						return;
					}
				}catch(Exception ee){
					Response.Write("save_err{cs}remoteServer:"+ee.Message);
					return;
				}
			} else {
				// The multipart branch saves only the first posted file and always names it .jpg,
				// whatever its real format.
				if (!checkImgSizeLimit(hfc[0].ContentLength)) {
					Response.Write("save_err{cs}ImgSizeExceedLimit.100277");
					return;
				}
				path += "jpg";
				tpId += "jpg";
				hfc[0].SaveAs(path);
				
				string filesize = hfc[0].ContentLength.ToString();
				Common.InsertUploadFileBackupList(dtnow.Year.ToString(), dtnow.Month.ToString(), realname+"jpg", filesize);
				Response.Write("save_ok{cs}"+tpId);
			}
			String types = Request["sort"] ?? "";
			if (types + "CS" == "kaoqinCS") {
				String archive_file_name = tpId.Replace("http://"+ park_url, "");
				DateTime dts = DateTime.Now;
				String DTSEE = dts.ToString("yyyy-MM-dd HH:mm:ss");
				DbConn conn2 = new DbConn();
				conn2.ExecSQL("insert into hr_attendance_kqimg(username,T_value,D_value)values('"+username.Replace("'", "''")+"','"+archive_file_name.Replace("'", "''")+"','"+DTSEE+"')");
			}
		} else {
			Response.Write("check_error");
		}
	}

	/// <summary>
	/// Decodes base64 into a Bitmap and records the decoded byte count in attmgn_filesize for the
	/// backup-list call.
	/// </summary>
	private Bitmap GetImageFromBase64(String base64string)
	{
		byte[] imgbytes = Convert.FromBase64String(base64string);
		attmgn_filesize = imgbytes.Length.ToString();
		MemoryStream ms = new MemoryStream(imgbytes);
		return new Bitmap(ms);
	}

	/// <summary>
	/// Multiplies (byte+1) over the 16 GUID bytes. The product overflows a long and wraps in an
	/// unchecked context. The current tick count is then subtracted, and the result is written in
	/// hex, which can carry a leading minus sign.
	/// </summary>
	private string GenerateStringID()
	{
		long i = 1;
		System.Guid guid = System.Guid.NewGuid();

		foreach (byte b in guid.ToByteArray())
		{
			i *= ((int)(b) + 1);
		}
		return string.Format("{0:x}", i - DateTime.Now.Ticks);
	}
	
	/// <summary>
	/// Reads the stored host for setting 100204 into park_url, if a row exists.
	/// </summary>
	private void get100204() {
		DbConn conn = new DbConn ();
		String sql = "SELECT info_content_0,info_content_0_bak FROM all_around_information WHERE interid='100204'";
		DataSet ds = conn.GetDataSet (sql, "urlTable");
		DataTable dt = ds.Tables ["urlTable"];
		if (dt != null && dt.Rows.Count > 0) {
			this.park_url = dt.Rows [0] ["info_content_0"].ToString ();
		}
	}

	/// <summary>
	/// The limit is info_content_0 of setting 100277, in kilobytes. A value of "200" allows up to
	/// 204800. A missing row, non-numeric text or "0" falls back to 50000, which means 51,200,000.
	/// </summary>
	private Boolean checkImgSizeLimit(int fz) {
		Boolean ok = true;
		DbConn conn = new DbConn ();
		String sql = "SELECT info_content_0,info_content_0_bak,info_content_2_bak FROM all_around_information WHERE interid=100277";
		DataTable dt = conn.GetDataSet (sql, "dt277").Tables["dt277"];
		String yunid = "";
		if (dt != null && dt.Rows.Count > 0) {
			yunid = dt.Rows[0]["info_content_0"].ToString();
		}

		double imgDouble = 0;
		Boolean b = Double.TryParse(yunid, out imgDouble);
		if (!b || yunid+"CS" == "0CS") {
			yunid = "50000";
			Double.TryParse(yunid, out imgDouble);
		}
		if (Convert.ToDouble(fz) > (imgDouble * 1024)) {
			ok = false;
		}
		return ok;
	}
	/// <summary>
	/// Looks the value up as a mac in user_login_mac_table. It returns "" when no row matches, and
	/// the input itself when the matched username is empty.
	/// </summary>
	private string get_username(string ID_Card) {
		string username = "";
		DbConn conn = new DbConn();
		string conTemp = "";
		conTemp = "SELECT username FROM user_login_mac_table WHERE mac = '" + ID_Card.Replace("'", "''") + "'";
		DataSet dst = conn.GetDataSet(conTemp, "menuTable");
		DataTable dtt = dst.Tables["menuTable"];
		if (dtt != null && dtt.Rows.Count > 0) {
			username = dtt.Rows[0]["username"].ToString();
			if (username + "CS" == "CS") {
				username = ID_Card;
			}
		}
		return username;
	}
}
