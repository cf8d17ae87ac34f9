/// <summary>
/// When a request_url query value is present, builds a WeChat OAuth2 authorization address into
/// global_url. It reads the admin's T100489 setting, a comma-separated string whose first part
/// becomes the appid. That appid is paired with a return address for the named page on this host
/// and appended to the configured WeixinOpenUrl base. Missing or unreadable settings raise an alert
/// instead, and global_url stays empty.
/// </summary>
public class MIS_weixin_oa_qiye_weixin_redirect : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected global::ASP.global_asax ApplicationInstance {
        get {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

	/// <summary>
	/// Remains empty unless the query, the setting and its parsing all succeed.
	/// </summary>
	protected string global_url="";

    protected void Page_Load(object sender, System.EventArgs e) {
        string request_url = (Request.QueryString["request_url"] ?? "");
        if (request_url!="")
        {
          string url0 = Request.Url.ToString();
          string[] url1 = url0.Split(new string[] {"://"}, System.StringSplitOptions.RemoveEmptyEntries);
          string real_url1=url1[1];
          QiyeWeixinHelperNameSpace.QiyeWeixinHelper qywxHelper =new QiyeWeixinHelperNameSpace.QiyeWeixinHelper();

          string port=qywxHelper.getHostPort();
          DbConnNameSpace.DbConn mySqlHelper = new DbConnNameSpace.DbConn();

          string sqlstr0="SELECT T_value FROM all_personal_value WHERE info_code='T100489' and username='admin'";
          System.Data.DataSet ds = mySqlHelper.GetDataSet(sqlstr0, "msgTable");
          System.Data.DataTable dt = ds.Tables["msgTable"];
          if (dt!=null&&dt.Rows.Count>0)
          {
            string msg=dt.Rows[0]["T_value"].ToString();
            // True only when msg is non-empty, since the concatenation equals "CS" just for an
            // empty msg.
            if ((msg+"CS")!="CS")
            {
              try
              {
                // Expects at least three comma-separated parts; fewer makes the indexing throw,
                // which the catch below turns into an alert.
                string[] msgArray=msg.Split(',');
                string agentId=msgArray[0];
                string corpId=msgArray[1];
                string corpSecret=msgArray[2];
                string returnUrlStr=Server.UrlEncode("http://"+port+"/mis/weixin_oa_qiye/"+request_url+".aspx");
                string returnUrlStr1=System.Configuration.ConfigurationManager.AppSettings["WeixinOpenUrl"] + "/connect/oauth2/authorize?appid="+agentId+"&redirect_uri="+returnUrlStr+"&response_type=code&scope=snsapi_base&state=qywxapp#wechat_redirect";
                global_url=returnUrlStr1;
              }
              catch (System.Exception)
              {
                Common.Alert("读取配置信息出错！请管理员前往全局信息维护-企业微信版OA设置进行检查");
              }
            }else{
              Common.Alert("未完成相关配置！请管理员前往全局信息维护-企业微信版OA设置进行维护");
              return;
            }
          }else{
            Common.Alert("未完成相关配置！请管理员前往全局信息维护-企业微信版OA设置进行维护");
          }
        }
    }
}
