using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MIS_pc_desk_get_unread_notice_num : System.Web.UI.Page
{
    /// <summary>
    /// 获取权限中的最大值
    /// </summary>
    /// <param name="popedom_id">权限编号</param>
    /// <returns></returns>  
    private int menupopedom(string popedom_id)
    {
        int _qx = 0;
        int _qx_n = 0;
        DbConnNameSpace.DbConn _dbconn = new DbConnNameSpace.DbConn();
        string _sql_x = "select y_using from popedom_table where Y_InterID='" + popedom_id + "'";
        System.Data.DataSet _ds_x = _dbconn.GetDataSet(_sql_x, "user_infTable");
        DataTable _dt_x = _ds_x.Tables["user_infTable"];
        int _total_x = _dt_x.Rows.Count;
        if ((_dt_x != null) && (_total_x > 0))
        {
            for (int i = 0; i < _dt_x.Rows.Count; i++)
            {
                _qx_n = System.Convert.ToInt16(_dt_x.Rows[i]["y_using"]);
                if (_qx_n > _qx)
                    _qx = _qx_n;
            }
        }
        return _qx;
    }

    private string Left(string param, int length)
    {
        return param.Substring(0, length);
    }

    private string Right(string param, int length)
    {
        return param.Substring(param.Length - length, length);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        FilterWordNameSpace.FilterWord  _filterWord = new FilterWordNameSpace.FilterWord ();
        string _filter_username = _filterWord.GetFilterWord(Request["tokenusername"] ?? "");
        string _filter_hardware = _filterWord.GetFilterWord(Request["hardware"] ?? "");
        string _show_notice = "";
        int _show_n = 0;
        if (((_filter_username + "CS") != "CS") && ((_filter_hardware + "CS") != "CS")
            && (_filter_username.Length <= 25))
        {
            VerifyUserHardwareNamespace.VerifyUserHardware _vuh = new VerifyUserHardwareNamespace.VerifyUserHardware();
            int _vuh_n = _vuh.GetVerifyUserHardware(_filter_username, _filter_hardware);
            if (_vuh_n == 1)
            {
                DbConnNameSpace.DbConn _dbconn = new DbConnNameSpace.DbConn();
                UserPopedomNameSpace.UserPopedom _userPopedom = new UserPopedomNameSpace.UserPopedom();

                string _username = _filter_username.Replace("'", "''");
                string _userid = "";

                string _sql_x = "";
                _sql_x = "select id from userinf where username='" + _username + "'";
                DataSet _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                DataTable _dt_x = _ds_x.Tables["temp_cs_Table"];
                int _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _userid = _dt_x.Rows[0]["id"].ToString();
                }
                //获取所有权限
                PopedomSqlNamespace.PopedomSql _PopedomSql = new PopedomSqlNamespace.PopedomSql();
                string _all_popedom = _PopedomSql.GetPopedomSql(_filter_username);
                int _qx_n;

                #region 单据
                //新通知
                if (menupopedom("01.100286") < 1)
                {
                    _sql_x = "select id from newnotice where (readuserid NOT LIKE '%("
                        + _userid + ")%') and ((" + _all_popedom
                        + ") or popedom='0' or inputor_username='" + _username
                        + "' or feedback_user like '%" + _username + "%')";
                    _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                    _dt_x = _ds_x.Tables["temp_cs_Table"];
                    _total_x = _dt_x.Rows.Count;
                    if ((_ds_x != null) && (_total_x > 0))
                    {
                        _show_n = _show_n + _total_x;
                        _show_notice = _show_notice + "|您当前有" + _total_x + "条新通知待跟进，请跟进！";
                    }
                }
                //工作联络单
                if (menupopedom("01.100289") < 1)
                {
                    _sql_x = "select id from work_liaison where (state='已送达' or state='进行中') and sender='" + _username + "' and getdate()>next_alert_time";
                    _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                    _dt_x = _ds_x.Tables["temp_cs_Table"];
                    _total_x = _dt_x.Rows.Count;
                    if ((_ds_x != null) && (_total_x > 0))
                    {
                        _show_n = _show_n + _total_x;
                        _show_notice = _show_notice + "|您当前有" + _total_x + "条新工作联络单待结案，请跟进！";
                    }

                    _sql_x = "select id from work_liaison_audit where auditor='" + _username + "' and audit_state='待审'";
                    _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                    _dt_x = _ds_x.Tables["temp_cs_Table"];
                    _total_x = _dt_x.Rows.Count;
                    if ((_ds_x != null) && (_total_x > 0))
                    {
                        _show_n = _show_n + _total_x;
                        _show_notice = _show_notice + "|您当前有" + _total_x + "条新工作联络单待审核，请跟进！";
                    }
                    _sql_x = "SELECT work_liaison.ID FROM work_liaison RIGHT OUTER JOIN work_liaison_readable ON work_liaison.ID = work_liaison_readable.send_id WHERE (work_liaison_readable.readable = 0) AND (work_liaison.state = N'已发送') and work_liaison_readable.work_readable_user_name='" + _username + "'";
                    _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                    _dt_x = _ds_x.Tables["temp_cs_Table"];
                    _total_x = _dt_x.Rows.Count;
                    if ((_ds_x != null) && (_total_x > 0))
                    {
                        _show_n = _show_n + _total_x;
                        _show_notice = _show_notice + "|您当前有" + _total_x + "条新工作联络单待跟进，请跟进！";
                    }
                }
                //工作计划
                if (menupopedom("01.100285") < 1)
                {
                    _sql_x = "select id from workrep where username='" + _username
                        + "' and state<2 and readable='0' and delflag=0 and recdate<='"
                        + System.DateTime.Now.ToString("yyyy-MM-dd") + "'";
                    _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                    _dt_x = _ds_x.Tables["temp_cs_Table"];
                    _total_x = _dt_x.Rows.Count;
                    if ((_ds_x != null) && (_total_x > 0))
                    {
                        _show_n = _show_n + _total_x;
                        _show_notice = _show_notice + "|您当前有" + _total_x + "条新工作计划待跟进，请跟进！";
                    }
                }
                //外来单据
                if (menupopedom("01.101015") < 1)
                {
                    _sql_x = "select id from mis_print_out_order_inf where receiver='" + _username + "' and status=0 and order_from=0";
                    _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                    _dt_x = _ds_x.Tables["temp_cs_Table"];
                    _total_x = _dt_x.Rows.Count;
                    if ((_ds_x != null) && (_total_x > 0))
                    {
                        _show_n = _show_n + _total_x;
                        _show_notice = _show_notice + "|您当前有" + _total_x + "条新外来单据待领用签收，请跟进！";
                    }
                }
                //文档反馈
                _sql_x = "select id from inf_feedback where ";
                _sql_x = _sql_x + "(sort='notice' or sort='file' or sort='meeting') and (now_status='仍未浏览' or browsed='未浏览' or browsed='未签收') ";
                _sql_x = _sql_x + "and feedback_user='" + _username + "'";
                _sql_x = _sql_x + " and (notfeedback<>'yes' or notfeedback is null)";
                _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                _dt_x = _ds_x.Tables["temp_cs_Table"];
                _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _show_n = _show_n + _total_x;
                    _show_notice = _show_notice + "|您当前有" + _total_x + "条待回复文档，请跟进！";
                }
                //会议通知单
                _sql_x = "select id from meetingsummary where year(meetingday)="
                    + System.DateTime.Now.Year + " and month(meetingday)="
                    + System.DateTime.Now.Month + " and day(meetingday)="
                    + System.DateTime.Now.Day
                    + " AND (readuserid NOT LIKE '%(" + _userid + ")%' or readuserid is null)";
                if (_userPopedom.AppGet_userpopedom(_filter_username, "00.100183") < 2)
                {
                    _sql_x = _sql_x + " and ((" + _all_popedom + ") or popedom='0' or inputor_username='"
                        + _username + "' or (','+attendstuff3+',') like '%," + _username + ",%')";
                }
                _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                _dt_x = _ds_x.Tables["temp_cs_Table"];
                _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _show_n = _show_n + _total_x;
                    _show_notice = _show_notice + "|您当前有" + _total_x + "个会议待跟进，请跟进！";
                }
                //车辆预约
                _qx_n = _userPopedom.AppGet_userpopedom(_filter_username, "00.100537");
                if (_qx_n > 0)
                {
                    _sql_x = "select ID from booking where delable<>1 and auditing=1 and confirmed=0";
                    _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                    _dt_x = _ds_x.Tables["temp_cs_Table"];
                    _total_x = _dt_x.Rows.Count;
                    if ((_ds_x != null) && (_total_x > 0))
                    {
                        _show_n = _show_n + _total_x;
                        _show_notice = _show_notice + "|您当前有" + _total_x + "条新车辆预约待安排，请跟进！";
                    }
                }
                //物流预约
                int _qx_m;
                _qx_m = _userPopedom.AppGet_userpopedom(_filter_username, "00.101026");
                if (_qx_m > 0)
                {
                    _sql_x = "select * from mis_source_booking where delable<>1 and (auditing=1 or auditing=3) and confirmed=0";
                    _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                    _dt_x = _ds_x.Tables["temp_cs_Table"];
                    _total_x = _dt_x.Rows.Count;
                    if ((_ds_x != null) && (_total_x > 0))
                    {
                        _show_n = _show_n + _total_x;
                        _show_notice = _show_notice + "|您当前有" + _total_x + "条新资源预约待安排，请跟进！";
                    }
                }
                //改善提案
                _sql_x = "select id from overtrue_improving where ";
                _sql_x = _sql_x + "(execute_result='执行中...' or execute_result='未启动' or (execute_result is null))";
                _sql_x = _sql_x + " and year(update_time)=" + System.DateTime.Now.Year;
                _sql_x = _sql_x + " and month(update_time)=" + System.DateTime.Now.Month;
                _sql_x = _sql_x + " and day(update_time)=" + System.DateTime.Now.Day;
                _sql_x = _sql_x + " AND (readuserid NOT LIKE '%(" + _userid + ")%' or readuserid is null)";
                if (_userPopedom.AppGet_userpopedom(_filter_username, "00.100125") < 1)
                {
                    _sql_x = _sql_x + " and ((" + _all_popedom + ") or inputor_username='"
                        + _username + "' or popedom='0' "
                        + "or (tracker_email like '%," + _username + "@%')) ";
                }
                _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                _dt_x = _ds_x.Tables["temp_cs_Table"];
                _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _show_n = _show_n + _total_x;
                    _show_notice = _show_notice + "|您当前有" + _total_x + "条新改善提案待跟进，请跟进！";
                }

                //加班、年假、差假，OA单据弹出提醒
                string _query_str = "SELECT mis_workflow_step.flow_order_id, mis_workflow_step.audit_username, mis_workflow_step.audit_state, mis_workflow_forms_list.apply_state, mis_workflow_forms_list.flow_simulation,mis_workflow_step.next_alert_time FROM mis_workflow_forms_list RIGHT OUTER JOIN mis_workflow_step ON mis_workflow_forms_list.flow_order_id = mis_workflow_step.flow_order_id";
                _sql_x = "SELECT distinct flow_order_id FROM ("
                    + _query_str + ") DERIVEDTBL where audit_username='"
                    + _username + "' and apply_state = '0' and audit_state=0 and datediff(hour,next_alert_time,getdate())>=0  and (flow_simulation is null or flow_simulation=0)";
                _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                _dt_x = _ds_x.Tables["temp_cs_Table"];
                _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _show_n = _show_n + _total_x;
                    _show_notice = _show_notice + "|您当前有" + _total_x + "条工作流待审核，请跟进！";
                }

                DateTime _rightValue = System.Convert.ToDateTime("2017-1-1 12:00:00");
                _sql_x = "SELECT D_value FROM all_personal_value WHERE info_code='D100038' and username='" + _username + "'";
                _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                _dt_x = _ds_x.Tables["temp_cs_Table"];
                _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _rightValue = Convert.ToDateTime(_dt_x.Rows[0]["D_value"]);
                }
                TimeSpan _timeSpan1 = System.DateTime.Now - _rightValue;
                if (_timeSpan1.TotalHours >= 0)
                {
                    int _qx_mis_n = menupopedom("01.100308");
                    int _qx_con1 = _userPopedom.AppGet_userpopedom(_filter_username, "00.100741");        //充值高权限
                    int _qx_con2 = _userPopedom.AppGet_userpopedom(_filter_username, "18.100979");        //参与者

                    if ((_qx_mis_n < 1 && _qx_con1 > 0) || _qx_con2 > 0)
                    {
                        _sql_x = "SELECT id FROM mis_contract WHERE datediff(day,advance_alert_date,getdate())>=0 and invalid_pop_alert=1";
                        _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                        _dt_x = _ds_x.Tables["temp_cs_Table"];
                        _total_x = _dt_x.Rows.Count;
                        if ((_ds_x != null) && (_total_x > 0))
                        {
                            _show_n = _show_n + _total_x;
                            _show_notice = _show_notice + "|您当前有" + _total_x + "份到期报警合同，请跟进！";
                        }
                    }
                }

                _rightValue = System.Convert.ToDateTime("2017-1-1 12:00:00");
                _sql_x = "SELECT D_value FROM all_personal_value WHERE info_code='D100032' and username='" + _username + "'";
                _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                _dt_x = _ds_x.Tables["temp_cs_Table"];
                _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _rightValue = Convert.ToDateTime(_dt_x.Rows[0]["D_value"]);
                }
                TimeSpan _timeSpan2 = System.DateTime.Now - _rightValue;
                if (_timeSpan2.TotalHours >= 0)
                {
                    int _qx_erp_n = menupopedom("01.100277");
                    int _qx_con3 = _userPopedom.AppGet_userpopedom(_filter_username, "05.101046");        //技术文档管理员

                    if (_qx_erp_n < 1 && _qx_con3 > 0)
                    {
                        _sql_x = "SELECT id FROM scm_audit_file WHERE datediff(day,advance_alert_date,getdate())>=0 and invalid_pop_alert=1";
                        _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                        _dt_x = _ds_x.Tables["temp_cs_Table"];
                        _total_x = _dt_x.Rows.Count;
                        if ((_ds_x != null) && (_total_x > 0))
                        {
                            _show_n = _show_n + _total_x;
                            _show_notice = _show_notice + "|您当前有" + _total_x + "篇ERP到期技术文档，请跟进！";
                        }
                    }
                }

                _rightValue = System.Convert.ToDateTime("2017-1-1 12:00:00");
                _sql_x = "SELECT D_value FROM all_personal_value WHERE info_code='D100031' and username='" + _username + "'";
                _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                _dt_x = _ds_x.Tables["temp_cs_Table"];
                _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _rightValue = Convert.ToDateTime(_dt_x.Rows[0]["D_value"]);
                }
                TimeSpan _timeSpan3 = System.DateTime.Now - _rightValue;
                if (_timeSpan3.TotalHours >= 0)
                {
                    int _qx_hr_n = _userPopedom.AppGet_userpopedom(_filter_username, "02.101078");

                    if (_qx_hr_n > 0)
                    {
                        string _alert_limit = "2017-1-1 12:00:00";
                        _sql_x = "select info_content_2 from all_around_information where interid=100121";
                        _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                        _dt_x = _ds_x.Tables["temp_cs_Table"];
                        _total_x = _dt_x.Rows.Count;
                        if ((_ds_x != null) && (_total_x > 0))
                        {
                            _alert_limit = _dt_x.Rows[0]["info_content_2"].ToString();
                        }
                        _sql_x = "select id from hr_emp_contract_inf where datediff(day,getdate(),contract_end_time)>0 and datediff(day,getdate(),contract_end_time)<='" + _alert_limit + "' and alert_sort<>0";
                        _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                        _dt_x = _ds_x.Tables["temp_cs_Table"];
                        _total_x = _dt_x.Rows.Count;
                        if ((_ds_x != null) && (_total_x > 0))
                        {
                            _show_n = _show_n + _total_x;
                            _show_notice = _show_notice + "|您当前有" + _total_x + "个到期员工合同，请跟进！";
                        }
                    }
                }

                _rightValue = System.Convert.ToDateTime("2017-1-1 12:00:00");
                _sql_x = "SELECT D_value FROM all_personal_value WHERE info_code='D100030' and username='" + _username + "'";
                _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                _dt_x = _ds_x.Tables["temp_cs_Table"];
                _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _rightValue = Convert.ToDateTime(_dt_x.Rows[0]["D_value"]);
                }
                TimeSpan _timeSpan4 = System.DateTime.Now - _rightValue;
                if (_timeSpan4.TotalHours >= 0)
                {
                    int _qx_hr_m = _userPopedom.AppGet_userpopedom(_filter_username, "02.101079");

                    if (_qx_hr_m > 0)
                    {
                        string _alert_limit = "2017-1-1 12:00:00";
                        _sql_x = "select info_content_2 from all_around_information where interid=100122";
                        _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                        _dt_x = _ds_x.Tables["temp_cs_Table"];
                        _total_x = _dt_x.Rows.Count;
                        if ((_ds_x != null) && (_total_x > 0))
                        {
                            _alert_limit = _dt_x.Rows[0]["info_content_2"].ToString();
                        }
                        _sql_x = "select * from (SELECT userinf.dept_all_code,hr_emp_inf.emp_birth_day,hr_emp_inf.alert_sort FROM userinf LEFT OUTER JOIN mis_position ON userinf.position_inner_id = mis_position.inner_id LEFT OUTER JOIN hr_emp_inf ON userinf.ID = hr_emp_inf.userinf_id) DERIVEDTBL where not (dept_all_code='99_100001' or dept_all_code='98_100000') and datediff(day,getdate(),dateadd(year,year(getdate())-year(emp_birth_day),emp_birth_day))>=0 and datediff(day,getdate(),dateadd(year,year(getdate())-year(emp_birth_day),emp_birth_day))<='" + _alert_limit + "' and alert_sort<>0";
                        _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                        _dt_x = _ds_x.Tables["temp_cs_Table"];
                        _total_x = _dt_x.Rows.Count;
                        if ((_ds_x != null) && (_total_x > 0))
                        {
                            _show_n = _show_n + _total_x;
                            _show_notice = _show_notice + "|您当前有" + _total_x + "条员工生日提醒，请跟进！";
                        }
                    }
                }

                _rightValue = System.Convert.ToDateTime("2017-1-1 12:00:00");
                _sql_x = "SELECT D_value FROM all_personal_value WHERE info_code='D100034' and username='" + _username + "'";
                _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                _dt_x = _ds_x.Tables["temp_cs_Table"];
                _total_x = _dt_x.Rows.Count;
                if ((_ds_x != null) && (_total_x > 0))
                {
                    _rightValue = Convert.ToDateTime(_dt_x.Rows[0]["D_value"]);
                }
                TimeSpan _timeSpan5 = System.DateTime.Now - _rightValue;
                if (_timeSpan5.TotalHours >= 0)
                {
                    int _qx_hr_m = _userPopedom.AppGet_userpopedom(_filter_username, "02.101646");

                    if (_qx_hr_m > 0)
                    {
                        _sql_x = "SELECT * FROM hr_emp_inf_self where orderstat=0";
                        _ds_x = _dbconn.GetDataSet(_sql_x, "temp_cs_Table");
                        _dt_x = _ds_x.Tables["temp_cs_Table"];
                        _total_x = _dt_x.Rows.Count;
                        if ((_ds_x != null) && (_total_x > 0))
                        {
                            _show_n = _show_n + _total_x;
                            _show_notice = _show_notice + "|您当前有" + _total_x + "条员工自助录入信息审核提醒，请跟进！";
                        }
                    }
                }
                #endregion
            }
        }

        //记录当前登陆人的在线时间
        online_time(_filter_username);

        //输出文件
        if (_show_notice == "")
        {
            _show_notice = "|";
        }
        Response.Write(HttpUtility.UrlEncode(_show_n + _show_notice, System.Text.Encoding.UTF8));
    }

    private void online_time(string username)
    {
        DbConnNameSpace.DbConn _dbconn = new DbConnNameSpace.DbConn();
        username = (username ?? "").Replace("'", "''");
        string _sql = "";
        _sql = "update userinf set online_time=getdate(),pc_online_time=getdate() where username='" + username + "';"
            + "update all_personal_value set D_value=getdate() where info_code='D100035' and username='" + username + "';";
        _dbconn.ExecSQL(_sql);
    }
}
