/*
 * Serves one page of an official-document list as an HTML fragment for a mobile page that requests
 * it through AJAX. Page_Load first validates the login cookie with one of two checks, depending on
 * whether the "oabusyappverifycode" cookie is set; each check also stores the cookie's username in
 * a field. On success, get_user_info must run before get_rs_list, because it fills the
 * position-code fields that the visibility filter reads. get_rs_list builds the query, fetches
 * twenty rows for the requested page and writes the rows out as links.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class MIS_weixin_oa_official_document_list_ajaxcontent : System.Web.UI.Page
{
  /// <summary>
  /// Set by whichever cookie check runs, then read by both the user lookup and the list query.
  /// </summary>
  protected string username = "";
  protected string page_content = "";
  /// <summary>
  /// Both position codes start empty and are filled from userinf_view by get_user_info; get_rs_list
  /// splices them into LIKE patterns.
  /// </summary>
  protected string assist_position_all_code = "";
  protected string position_all_code = "";

  /// <summary>
  /// 1 means the cookie check passed and 0 means it failed; only 1 leads to the list being
  /// rendered.
  /// </summary>
  protected int checkresult = 1;
  protected void Page_Load(object sender, EventArgs e)
  {
    // A non-empty "oabusyappverifycode" cookie selects the AppXxt check, and anything else selects
    // the WeChat check.
    if (Common.GetCookie("oabusyappverifycode") != "")
    {
      checkresult = checkXxtCookie();
    }
    else
    {
      checkresult = checkCookie();
    }
    if (checkresult == 1)
    {
      //显示页面内容
      get_user_info(username);
      get_rs_list();
    }
    else
    {
      // The chosen check has already written an alert script by this point, so this message is
      // added after it.
      Response.Write("<br><div class=\"ub ub-ac ub-f1 ulev0\">验证未通过，请重新打开本页面。</div>");
    }
  }
  /// <summary>
  /// 检查用户登录证书
  /// </summary>
  /// <returns></returns>
  private int checkXxtCookie()
  {
    int innercheckresult = 1;
    //检查帐号是否合法
    UserEfficacyNameSpace.UserEfficacy inner_user_efficacy = new UserEfficacyNameSpace.UserEfficacy();
    // Any non-zero result counts as an expired or invalid login; username is still read from the
    // cookie either way.
    int ue_result_num = inner_user_efficacy.AppXxt_GetUserEfficacy();
    username = Common.GetCookie("oabusyusername");
    //cookie失效
    if (ue_result_num != 0)
    {
      innercheckresult = 0;
      Response.Write("<script>alert('账号信息已过期，请重新登录验证。');</script>");
    }
    return innercheckresult;
  }
  /// <summary>
  /// 检查cookie
  /// </summary>
  /// <returns>1-同意登录；0-禁止登录</returns>
  private int checkCookie()
  {
    int innercheckresult = 1;
    //检查帐号是否合法
    UserEfficacyNameSpace.UserEfficacy inner_user_efficacy = new UserEfficacyNameSpace.UserEfficacy();
    int ue_result_num = inner_user_efficacy.wx_GetUserEfficacy();
    username = Common.GetCookie("oabusyusername");

    //获得微信应用重新登录的url
    DDCommon ddc = new DDCommon();
    // The re-login URL is fetched before the result is known, so it is ready for the redirect
    // script below.
    string reLoginUrl = ddc.getReLoginIndex();

    //cookie失效
    if (ue_result_num != 0)
    {
      innercheckresult = 0;
      // Unlike checkXxtCookie, this path also sends the browser to the re-login URL after the
      // alert.
      Response.Write("<script>alert('账号信息已过期，请重新登录验证。');window.location='" + reLoginUrl + "'</script>");
    }
    return innercheckresult;
  }
  /// <summary>
  /// 获取公文列表
  /// </summary>
  private void get_rs_list()
  {
    // The "+ "CS"" comparisons used throughout are plain string equality; since null was mapped to
    // "", this one tests for a missing or empty page number.
    string ajax_page = Request["ajax_page"] == null ? "" : Request["ajax_page"];
    if (ajax_page + "CS" == "CS")
    {
      ajax_page = "1";//默认第一页
    }
    int pageindex = 0;
    // A non-numeric ajax_page makes Int32.Parse throw a FormatException. The offset skips whole
    // pages of 20, so page 3 gives (3-1)*20 = 40.
    int cur_page = Int32.Parse(ajax_page);
    pageindex = (cur_page - 1) * 20;
    //获取列表
    string doc_purpose = Request["doc_purpose"] == null ? "" : Request["doc_purpose"];
    if (doc_purpose + "CS" != "CS")
    {
      doc_purpose = HttpUtility.UrlDecode(doc_purpose);
    }

    //搜索标题
    string title = Request["title"] == null ? "" : Request["title"];
    if (title + "CS" != "CS")
    {
      title = HttpUtility.UrlDecode(title);
    }

    //显示全部公文
    string show_all_doc = Request["show_all_doc"] == null ? "" : Request["show_all_doc"];

    // Single quotes are doubled so the username can sit inside SQL string literals.
    string sql_username = (username ?? "").Replace("'", "''");

    // The outgoing query is the default. DISTINCT collapses the repeated rows that appear when
    // several forward records or position joins match one document. The doc_purpose condition sits
    // in the join's ON clause, not in the WHERE.
    string strSQL = "SELECT distinct mis_official_document.id, mis_official_document.title, mis_official_document.writerdept_name, mis_official_document.input_time,mis_official_document.doc_type, mis_official_document.organizer, mis_official_document.personal_doc_no, mis_official_document.send_doc_no,  mis_official_document.importance, mis_official_document.urgency, mis_official_document.status, mis_official_document.receive_status, mis_official_document.out_order_id FROM mis_official_document_forward RIGHT OUTER JOIN mis_official_document ON mis_official_document_forward.doc_id = mis_official_document.id LEFT OUTER JOIN mis_position AS assist_position INNER JOIN userinf ON assist_position.inner_id = userinf.position_inner_id LEFT OUTER JOIN mis_position ON userinf.position_inner_id = mis_position.inner_id ON mis_official_document.writer = userinf.username and doc_purpose='发文'";
    // Only the exact value "收文" after URL decoding switches to the received-document table; any
    // other value, including empty, keeps the outgoing query.
    if (doc_purpose + "CS" == "收文CS")
    {
      strSQL = "SELECT distinct mis_official_document_receive.id, mis_official_document_receive.offic_doc_id, mis_official_document_receive.title, mis_official_document_receive.doc_type, mis_official_document_receive.receive_date, mis_official_document_receive.organizer, mis_official_document_receive.doc_receive_no, mis_official_document_receive.receive_doc_no, mis_official_document_receive.status, mis_official_document_receive.out_order_id, mis_official_document_receive.already_setexecutor, mis_official_document_receive.send_doc_no FROM mis_official_document_forward RIGHT OUTER JOIN mis_official_document_receive ON mis_official_document_forward.doc_id = mis_official_document_receive.id LEFT OUTER JOIN mis_position AS assist_position INNER JOIN userinf ON assist_position.inner_id = userinf.position_inner_id ON mis_official_document_receive.receiver = userinf.username LEFT OUTER JOIN mis_position ON userinf.position_inner_id = mis_position.inner_id and doc_purpose='收文'";
    }
    // "where 1=1" lets every later condition be appended uniformly with " and ".
    strSQL = strSQL + " where 1=1 ";
    if (title != "")
    {
      strSQL = strSQL + " and title like '%" + title.Replace("'", "''") + "%'";
    }
    //搜索
    UserPopedomNameSpace.UserPopedom userPopedom = new UserPopedomNameSpace.UserPopedom();
    //获取用户是否是公文管理员
    int isZbDocMag = userPopedom.AppGet_userpopedom(username, "00.100185");
    //获取用户是否是抄收管理员
    int isCsDocMag = userPopedom.AppGet_userpopedom(username, "00.102394");
    // Restriction is the default. Only a user holding either permission code, who also sends
    // show_all_doc=yes, sees the unfiltered list.
    bool OnlyCanSeeMy = false;//只能查看自己的公文

    //显示所有公文能查询所有的公文
    if (isZbDocMag > 0 || isCsDocMag > 0)
    {
      //判断用户是否点击了显示全部公文
      if (!(show_all_doc + "CS" == "yesCS"))
      {
        OnlyCanSeeMy = true;
      }
    }
    else
    {
      OnlyCanSeeMy = true;
    }

    //只能查看自己的公文
    if (OnlyCanSeeMy)
    {
      // The user sees documents they received, documents whose linked position codes start with
      // one of the user's codes plus at least one more character, or documents whose forward
      // receiver list contains ",username,". For example, code "01.02" matches "01.02.05" through
      // '01.02_%' but not "01.02" itself.
      if (doc_purpose + "CS" == "收文CS")
      {
        strSQL = strSQL + " and (mis_official_document_receive.receiver='" + sql_username + "'" + " or mis_position.position_all_code like '" + position_all_code + "_%'" + " or assist_position.position_all_code like '" + position_all_code + "_%'" + " or mis_position.position_all_code like '" + assist_position_all_code + "_%' or assist_position.position_all_code like '" + assist_position_all_code + "_%' or mis_official_document_forward.receiver like '%," + sql_username + ",%')";
      }
      else
      {
        // The outgoing filter adds checks on the writer and on the comma-delimited sendto lists.
        // Those lists are matched as ",value," so that one name is not matched as part of a longer
        // one.
        strSQL = strSQL + " and (writer='" + sql_username + "'" + " or mis_position.position_all_code like '" + position_all_code + "_%'" + " or assist_position.position_all_code like '" + position_all_code + "_%'" + " or mis_position.position_all_code like '" + assist_position_all_code + "_%' or assist_position.position_all_code like '" + assist_position_all_code + "_%' or receiver like '%," + sql_username + ",%' or sendto_cs_username like '%," + sql_username + ",%' or sendto_cs_position like '%," + position_all_code + ",%' or sendto_zs_position like '%," + assist_position_all_code + ",%' or sendto_cs_position like '%," + assist_position_all_code + ",%')";
      }

    }
    // Newest first: received documents sort by receive_date, outgoing ones by input_time.
    if (doc_purpose + "CS" == "收文CS")
    {
      strSQL = strSQL + " order by receive_date desc";
    }
    else
    {
      strSQL = strSQL + " order by mis_official_document.input_time desc";
    }

    DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
    // Passes the offset computed above with a page size of 20; the same 20 is used in the offset
    // formula, so the two must change together.
    DataTable myDataTable = myconn.GetDataSetPage(strSQL, pageindex, 20, "dt").Tables["dt"];
    if (myDataTable != null && myDataTable.Rows.Count > 0)
    {
      string[] colorArray = { "#4683CA", "#1AAD19" };
      Random random = new Random();
      // One colour is picked per request, so every row in this response shares the same circle
      // colour.
      int randomresult = random.Next(2);

      //公文发文的列表
      if (doc_purpose + "CS" != "收文CS")
      {
        for (int i = 0; i < myDataTable.Rows.Count; i++)
        {
          string inner_id = myDataTable.Rows[i]["id"].ToString();
          string input_time = myDataTable.Rows[i]["input_time"].ToString();
          // Empty dates are left empty rather than converted, because Convert.ToDateTime would
          // fail on them.
          if (input_time + "CS" != "CS")
          {
            input_time = DateStringFromNow(Convert.ToDateTime(input_time));
          }
          string title_str = myDataTable.Rows[i]["title"].ToString();
          string tip_color = colorArray[randomresult];

          string title_icon = Common.Left(title_str, 1);
          string office_doc_status = myDataTable.Rows[i]["status"].ToString();
          string the_status = "";
          // A status of "0" or a blank status shows the unreviewed label (未审核). "1" shows under
          // review (审核中), "4" shows rejected (已被驳回), and "2", "3", "8" or any other value show
          // nothing.
          if (office_doc_status + "CS" == "0CS" || office_doc_status.Trim() + "CS" == "CS")
          {
            the_status = "<span style=\"color:#d81e06\">未审核</span>";
          }
          if (office_doc_status + "CS" == "1CS")
          {
            the_status = "<span style=\"color:#d81e06\">审核中</span>";
          }
          if (office_doc_status + "CS" == "2CS" || office_doc_status + "CS" == "3CS" || office_doc_status + "CS" == "8CS")
          {
            the_status = "";
          }
          if (office_doc_status + "CS" == "4CS")
          {
            the_status = "<span style=\"color:#d81e06\">已被驳回</span>";
          }
          // For a title that does not start with Chinese and has two or more characters, the icon
          // uses the first two characters with the first one upper-cased, so "report" gives "Re";
          // a one-character title keeps its single character.
          if (!Common.CheckChinese(title_icon))
          {
            if (title_str.Length >= 2)
            {
              title_icon = Common.Left(title_str, 2);
              title_icon = title_icon.Substring(0, 1).ToUpper() + title_icon.Substring(1);
            }
          }
          // Titles and icons are HTML-encoded. The id is passed into the client-side
          // open_official_document_content handler and is also written to a hidden msg_id input.
          page_content = page_content + "<a href=\"#page_lv2\" class=\"weui-cell weui-cell_access\" style=\"min-height:2.8em;\" onclick=\"open_official_document_content('" + inner_id + "')\">" +
          "<div class=\"weui-cell__hd\"><div class=\"circle2_4-out\" style=\"margin-right:0.8em;border-color:" + tip_color + ";\"><div class=\"circle2_4-content\" style=\"color:" + tip_color + "\">" + HttpUtility.HtmlEncode(title_icon) + "</div></div></div>" +
          "<div class=\"weui-cell__bd\">" +
          "<p style=\"line-height:1.2\">" + HttpUtility.HtmlEncode(title_str) + "</p>" +
          "<ul style=\"color:#999999;line-height:1.2;margin-top:0.2em;font-size:0.8em;\">" +
          "<li class=\"weui-media-box__info__meta\">" + input_time + "</li>" +
          "<li class=\"weui-media-box__info__meta\">" + the_status + "</li>" +
          "</ul>" +
          "</div>" +
          "<div class=\"weui-cell__ft\" ></div>" +
          "<input type=\"hidden\" name=\"msg_id\" value=\"" + inner_id + "\"/>" +
          "</a>";
        }
      }
      else
      {
        //收文的列表
        for (int i = 0; i < myDataTable.Rows.Count; i++)
        {
          string inner_id = myDataTable.Rows[i]["id"].ToString();
          // Received documents use receive_date in the same time slot that outgoing ones fill with
          // input_time.
          string input_time = myDataTable.Rows[i]["receive_date"].ToString();
          if (input_time + "CS" != "CS")
          {
            input_time = DateStringFromNow(Convert.ToDateTime(input_time));
          }
          string title_str = myDataTable.Rows[i]["title"].ToString();
          string tip_color = colorArray[randomresult];

          string title_icon = Common.Left(title_str, 1);
          string office_doc_status = myDataTable.Rows[i]["status"].ToString();
          string the_status = "";
          if (office_doc_status + "CS" == "0CS" || office_doc_status.Trim() + "CS" == "CS")
          {
            the_status = "<span style=\"color:#d81e06\">未审核</span>";
          }
          if (office_doc_status + "CS" == "1CS")
          {
            the_status = "<span style=\"color:#d81e06\">审核中</span>";
          }
          if (office_doc_status + "CS" == "2CS" || office_doc_status + "CS" == "3CS" || office_doc_status + "CS" == "8CS")
          {
            the_status = "";
          }
          if (office_doc_status + "CS" == "4CS")
          {
            the_status = "<span style=\"color:#d81e06\">已被驳回</span>";
          }
          if (!Common.CheckChinese(title_icon))
          {
            if (title_str.Length >= 2)
            {
              title_icon = Common.Left(title_str, 2);
              title_icon = title_icon.Substring(0, 1).ToUpper() + title_icon.Substring(1);
            }
          }
          // The extra 'rec' argument tells the client handler that this id belongs to the
          // received-document table.
          page_content = page_content + "<a href=\"#page_lv2\" class=\"weui-cell weui-cell_access\" style=\"min-height:2.8em;\" onclick=\"open_official_document_content('" + inner_id + "','rec')\">" +
          "<div class=\"weui-cell__hd\"><div class=\"circle2_4-out\" style=\"margin-right:0.8em;border-color:" + tip_color + ";\"><div class=\"circle2_4-content\" style=\"color:" + tip_color + "\">" + HttpUtility.HtmlEncode(title_icon) + "</div></div></div>" +
          "<div class=\"weui-cell__bd\">" +
          "<p style=\"line-height:1.2\">" + HttpUtility.HtmlEncode(title_str) + "</p>" +
          "<ul style=\"color:#999999;line-height:1.2;margin-top:0.2em;font-size:0.8em;\">" +
          "<li class=\"weui-media-box__info__meta\">" + input_time + "</li>" +
          "<li class=\"weui-media-box__info__meta\">" + the_status + "</li>" +
          "</ul>" +
          "</div>" +
          "<div class=\"weui-cell__ft\" ></div>" +
          "<input type=\"hidden\" name=\"msg_id\" value=\"" + inner_id + "\"/>" +
          "</a>";
        }
      }

      //结尾。统计数。
      page_content = page_content + "<input type=\"hidden\" id=\"searchcount" + cur_page + "\" value=\"" + myDataTable.Rows.Count + "\">";
    }
    // Written even when empty, so a page past the last one returns no markup at all.
    Response.Write(page_content);
  }
  private void get_user_info(string username)
  {
    // Only the first matching row is used; if there is none, both position codes stay empty.
    string strSQL = "select ID,name,userdept,position_all_code,assist_position_all_code from userinf_view where username='" + (username ?? "").Replace("'", "''") + "'";
    DbConnNameSpace.DbConn myconn = new DbConnNameSpace.DbConn();
    DataSet myDataSet = myconn.GetDataSet(strSQL, "menuTable");
    DataTable myDataTable = myDataSet.Tables["menuTable"];
    if (myDataTable != null && myDataTable.Rows.Count > 0)
    {
      position_all_code = myDataTable.Rows[0]["position_all_code"].ToString();
      assist_position_all_code = myDataTable.Rows[0]["assist_position_all_code"].ToString();
      // An empty code is replaced with a fixed non-empty string. Left empty, the pattern '_%'
      // would match any non-empty position code.
      if (assist_position_all_code + "CS" == "CS")
      {
        assist_position_all_code = "jalnevik2015";
      }
      if (position_all_code + "CS" == "CS")
      {
        position_all_code = "jalnevik2015";
      }
    }
  }
  /// <summary>
  /// 返回一个日期距离现在的时间
  /// </summary>
  /// <param name="dt"></param>
  /// <returns></returns>
  string DateStringFromNow(DateTime dt)
  {
    // A dt in the future gives a negative span, which fails every test below and falls through to
    // "1秒前".
    TimeSpan span = DateTime.Now - dt;
    // Spans over 4 days show the calendar date; shorter spans show a floored count of the largest
    // unit above 1, so 2.5 days gives "2天前".
    if (span.TotalDays > 4)
    {
      return dt.Year + "年" + dt.Month + "月" + dt.Day + "日";
    }
    else
    {
      if (span.TotalDays > 1)
      {
        return string.Format("{0}天前", (int)Math.Floor(span.TotalDays));
      }
      else
      {
        // Exactly one day is not more than 1 day, so it reaches this branch and gives "24小时前"; 3
        // hours 40 minutes gives "3小时前".
        if (span.TotalHours > 1)
        {
          return string.Format("{0}小时前", (int)Math.Floor(span.TotalHours));
        }
        else
        {
          if (span.TotalMinutes > 1)
          {
            return string.Format("{0}分钟前", (int)Math.Floor(span.TotalMinutes));
          }
          else
          {
            // Spans under one second, and negative spans, give "1秒前" rather than "0秒前".
            if (span.TotalSeconds >= 1)
            {
              return string.Format("{0}秒前", (int)Math.Floor(span.TotalSeconds));
            }
            else
            {
              return "1秒前";
            }
          }
        }
      }
    }
  }
}
