/*
 * Builds the attendance data query page: on load it runs a user efficacy check, loads the
 * signed-in user's profile by the username cookie, reads two permission codes and the printflag
 * request value, then fills the header, search and result HTML fragments from BackGround. The
 * protected string fields hold these values for the page markup to render. The user_* fields keep
 * their empty defaults until get_user_info finds a matching row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DbConnNameSpace;
using BackGroundNameSpace;
public partial class MIS_hr_attendance_data_today : System.Web.UI.Page
{
  /// <summary>
  /// Read once, when the page object is created; it is an empty string if the request has no
  /// oabusyusername cookie.
  /// </summary>
  protected string oabusyusername = HttpContext.Current.Request.Cookies["oabusyusername"] != null ? HttpContext.Current.Request.Cookies["oabusyusername"].Value : "";
  protected string index_top_content = "";
  protected string search_term_up_content = "";
  protected string search_term_down_content = "";
  protected string search_result_up_content = "";
  protected string search_result_down_content = "";
  protected string slcoption = "";
  protected string readonlystr = "";
  protected string disabledstr = "";
  protected string printflag = "";
  protected string user_id = "";
  protected string user_name = "";
  protected string user_dept = "";
  protected string user_position_innerid = "";
  protected string user_position_all_code = "";
  protected string user_assist_position_all_code = "";
  protected string user_level = "";
  protected string user_dept_all_code = "";
  protected string user_post_name = "";
    
  protected int popedom100185;
  protected int popedom102488;
  protected DateTime hire_date_start;
  protected DbConn connf = new DbConn();
  protected int day_count;
  protected int tdi;
  protected int show_saveinfo;
  protected DateTime nowdate = System.DateTime.Now;
    
  protected DataSet ds;
  protected DataTable dt;

  protected void Page_Load(object sender, EventArgs e)
  {
    UserEfficacyNameSpace.UserEfficacy efficacy = new UserEfficacyNameSpace.UserEfficacy();
    efficacy.GetUserEfficacy();

    this.get_user_info(this.oabusyusername);

    //获取用户权限
    UserPopedomNameSpace.UserPopedom myuserpopedom = new UserPopedomNameSpace.UserPopedom();
    // Permission results are stored as ints keyed by fixed codes, for the markup or later logic to
    // test.
    popedom100185 = myuserpopedom.Get_userpopedom("00.100185");
    popedom102488 = myuserpopedom.Get_userpopedom("02.102488");
    printflag = Request["printflag"];
    
    // Written straight to the response, ahead of the page's rendered output, so the top-level
    // window shows its loading indicator while this page is built.
    Response.Write("<script type=\"text/javascript\">window.top.show_loading();</script>");
    BackGround myBackGround = new BackGround();
    //页面上部                                  
    index_top_content = myBackGround.Index_top("考勤管理", "当前位置：考勤管理&nbsp;->&nbsp;考勤数据查询", "42", "100004", "");
    //搜索条件                            
    search_term_up_content = myBackGround.Search_term_up("邮件列表");
    search_term_down_content = myBackGround.Search_term_down();
    //搜索显示页面上部                            
    search_result_up_content = myBackGround.Search_result_up("考勤数据查询", "<div style=\"height:24px;line-height:24px;color:navy;float:right;\"></div>");
    //搜索显示页面下部，及index_bottom
    search_result_down_content = myBackGround.Search_result_down();
  }
  private void get_user_info(string str1)
  {
      // A null name becomes empty, and each single quote is doubled, because the value is
      // concatenated into the SQL text below.
      string safe_username = (str1 ?? "").Replace("'", "''");
      string sqlstr = "select ID,name,userdept,dept_all_code,position_inner_id,position_all_code,assist_position_all_code,post_name,userlevel from userinf_view where username='" + safe_username + "'";
      DbConn myconn = new DbConn();
      DataSet myds = myconn.GetDataSet(sqlstr, "menuTable");
      DataTable mydt = myds.Tables["menuTable"];
      // When no row matches, every user_* field keeps its initial empty string; only the first row
      // is read if several match.
      if (mydt != null && mydt.Rows.Count > 0)
      {
          user_id = mydt.Rows[0]["ID"].ToString();
          user_name = mydt.Rows[0]["name"].ToString();
          user_dept = mydt.Rows[0]["userdept"].ToString();
          user_dept_all_code = mydt.Rows[0]["dept_all_code"].ToString();
          user_position_innerid = mydt.Rows[0]["position_inner_id"].ToString();
          user_position_all_code = mydt.Rows[0]["position_all_code"].ToString();//职位标识码        
          user_post_name = mydt.Rows[0]["post_name"].ToString();
          user_assist_position_all_code = mydt.Rows[0]["assist_position_all_code"].ToString();
          // The test is true only when the value is empty, for example a database null turned into
          // "" by ToString. The value is then replaced with a fixed literal string.
          if (user_assist_position_all_code + "CS" == "CS") 
          {
              user_assist_position_all_code = "jalnevik2015";
          }
          
          user_level = mydt.Rows[0]["userlevel"].ToString();
      }
  }
}
