/*
 * Runs a vehicle gate and container-yard workflow as plain SQL over DbConn. Each method that
 * queries creates its own DbConn, and the methods share state only through tables. send_carid and
 * send_container add a pending ng_car_driver_report row (report_state '0') for a car. gate_open
 * takes a plate, camera address and colour, and returns an OK or Error code. When it accepts a car
 * it consumes that car's newest pending row and, through tr_delivery_out or tr_delivery_return,
 * advances the linked delivery detail or forged order; allow_open runs the same consume step for
 * the unconditional paths. update_yard_center_control renders one yard cell as HTML and stores it.
 * Results are "OK|n" or "Error|n" strings, or a row count.
 */
using System;
using System.Linq;
using System.Web;
using DbConnNameSpace;
using System.Data;

/// <summary>
/// PMSCommon 的摘要说明
/// </summary>
public class PMSCommon
{
    /// <summary>
    /// The class has no fields and every other member is static, so this constructor has nothing to
    /// set up.
    /// </summary>
    public PMSCommon()
    {
    }

    /// <summary>
    /// Checks rules in a fixed order and stops at the first that accepts the car: global open,
    /// per-camera rules, whitelist, then a pending driver report. Only the global and per-camera
    /// paths call allow_open. The whitelist path returns "OK|2" without touching pending reports.
    /// The driver-report path consumes the report itself. Whatever the outcome, it finally closes
    /// stale pending reports and returns "Status|code".
    /// </summary>
    public static string gate_open(string car_number, string car_ipaddr, string car_color)
    {
        string con_return = "Error|0";
        // Stays 0 while no rule has accepted the car. Each accepting branch sets it to 1, which
        // skips the later stages.
        int con_stop = 0;
        DbConn conn = new DbConn();
        DataSet ds;
        DataTable dt;
        string sql = "";
        // Reads one settings row. N_value "1" accepts every car. Otherwise T_value is a
        // comma-wrapped list of camera addresses that get per-camera rules.
        sql = "select N_value,T_value from all_personal_value where info_code='N100315' and username='jalnevik'";
        ds = conn.GetDataSet(sql, "datatable");
        dt = ds.Tables["datatable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            if (dt.Rows[0]["N_value"].ToString() == "1")
            {
                con_stop = 1;
                con_return = "OK|0";
                //全放行
                allow_open(car_number);
            }
            else
            {
                // The list must carry leading and trailing commas. For example, T_value ",A,B,"
                // with camera "B" searches for ",B," and matches. An entry at the very start
                // without a leading comma would never match.
                if (dt.Rows[0]["T_value"].ToString().IndexOf("," + car_ipaddr + ",") > -1)
                {
                    string pass_flag_cs = "0";
                    string pass_car_color_cs = ",,";
                    //查询IP特殊处理
                    sql = "select pass_flag,pass_car_color from ng_car_camera_list where camera_ipaddr='" + SqlText(car_ipaddr) + "'";
                    // Loads this camera's pass rule from the camera list. If the camera has no
                    // row, no per-camera rule applies and control falls through to the whitelist
                    // stage.
                    ds = conn.GetDataSet(sql, "datatable");
                    dt = ds.Tables["datatable"];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        pass_flag_cs = dt.Rows[0]["pass_flag"].ToString();
                        pass_car_color_cs = "," + dt.Rows[0]["pass_car_color"].ToString() + ",";
                        // Appending "CS" to both sides makes this the same as comparing pass_flag
                        // with "8". Flag "8" accepts every car at this camera with "OK|1".
                        if (pass_flag_cs + "CS" == "8CS")
                        {
                            //全放行
                            con_stop = 1;
                            con_return = "OK|1";
                            allow_open(car_number);
                        }
                        // Flag "1" accepts by colour. For example, pass_car_color "red,blue"
                        // becomes ",red,blue,", and car_color "blue" matches ",blue,". Any other
                        // flag, or a colour outside the list, leaves con_stop at 0, so the
                        // whitelist is tried next.
                        if (pass_flag_cs + "CS" == "1CS")
                        {
                            //按车身颜色放行
                            if (pass_car_color_cs.IndexOf("," + car_color + ",") > -1)
                            {
                                //放行
                                con_stop = 1;
                                con_return = "OK|4";
                                allow_open(car_number);
                            }
                        }
                    }
                }
            }
        }

        // Whitelist stage, reached only when no open rule above accepted the car.
        if (con_stop == 0)
        {
            // When the camera has no row, the marker stays ",CS,". The LIKE test then matches only
            // arrays that contain a CS entry.
            string in_out = ",CS,";
            sql = "select id,in_out from ng_car_camera_list where camera_ipaddr='" + SqlText(car_ipaddr) + "'";
            ds = conn.GetDataSet(sql, "datatable");
            dt = ds.Tables["datatable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                // The camera id is wrapped in commas. For id 12 the pattern is '%,12,%', which
                // matches ",3,12,40," but not "12,40", where 12 lacks a leading comma.
                in_out = "," + dt.Rows[0]["id"].ToString() + ",";
                string rule_in_out = dt.Rows[0]["in_out"].ToString();
            }

            //放行白名单车辆
            sql = "select id from ng_car_white_list where car_number='" + SqlText(car_number) + "' and start_time<='" + DateTime.Now.ToString("yyyy-MM-dd") + "' and end_time>='" + DateTime.Now.ToString("yyyy-MM-dd") + "' and camera_id_array like '%" + in_out + "%'";
            // Dates are compared as yyyy-MM-dd text, which sorts the same as calendar order. The
            // range includes both the start day and the end day.
            ds = conn.GetDataSet(sql, "datatable");
            dt = ds.Tables["datatable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                // A whitelisted car is accepted without consuming any pending report and without
                // touching delivery orders.
                con_stop = 1;
                con_return = "OK|2";
            }
        }

        // Last stage: the car passes only if it has a pending report queued by send_carid or
        // send_container.
        if (con_stop == 0)
        {//匹配还车员静态二维码

            // Takes only the newest pending row by id. Older pending rows for the same car are
            // left alone here and are closed later by age.
            sql = "select top 1 id,delivery_id,delivery_id_2,trans_type,is_container_in_yard,container_code from ng_car_driver_report where car_number='" + SqlText(car_number) + "' and report_state='0' order by id desc";

            ds = conn.GetDataSet(sql, "datatable");
            dt = ds.Tables["datatable"];

            if (dt != null && dt.Rows.Count > 0)
            {
                // Set before the update and order moves. These are not checked for success, so
                // "OK|3" is returned even if they change nothing.
                con_return = "OK|3";

                string cr_id = dt.Rows[0]["id"].ToString();
                string delivery_id = dt.Rows[0]["delivery_id"].ToString();
                string delivery_id_2 = dt.Rows[0]["delivery_id_2"].ToString();
                string trans_type = dt.Rows[0]["trans_type"].ToString();
                string is_container_in_yard = dt.Rows[0]["is_container_in_yard"].ToString();
                string container_code = dt.Rows[0]["container_code"].ToString();

                //修改状态位
                string update_sql = "update ng_car_driver_report set report_state='1' where id='" + cr_id + "' ;";
                // The report is marked consumed before the order is moved, so a repeated call for
                // the same car cannot pick the same report again.
                conn.ExecSQL(update_sql);

                // Only "1" routes to the outbound path. Any other value, including empty, takes
                // the return path.
                if (is_container_in_yard + "CS" == "1CS")
                {
                    //出栈
                    tr_delivery_out(delivery_id, delivery_id_2, car_number, container_code);
                }
                else
                {
                    //还栈
                    tr_delivery_return(delivery_id, delivery_id_2, car_number, container_code);
                }
            }
            else
            {
                // The car matched no rule and has no pending report.
                con_return = "Error|1";
            }
        }

        // Runs on every call, whatever the result. DATEDIFF(day) counts date boundaries, so a
        // report from yesterday stays pending and one from two or more calendar days ago is
        // closed.
        string update_sql_2 = "update ng_car_driver_report set report_state='1' where DATEDIFF(day,input_time,getdate())>1;";
        conn.ExecSQL(update_sql_2);

        return con_return;
    }

    /// <summary>
    /// Marks an outbound movement. A delivery_id of "CS" selects the forged-order table, keyed by
    /// car and container codes. Any other value is taken as one or two ng_tr_delivery_order_detail
    /// ids whose ht_out becomes '2'.
    /// </summary>
    public static void tr_delivery_out(string delivery_id, string delivery_id_2, string car_number_cs, string container)
    {
        // Values read back from the report table are quote-doubled again, because they are spliced
        // into SQL literals just like user input.
        delivery_id = SqlText(delivery_id);
        delivery_id_2 = SqlText(delivery_id_2);
        car_number_cs = SqlText(car_number_cs);
        container = SqlText(container);

        // send_container writes "CS" as both delivery ids when it queues a report for a forged
        // order, which is what routes those reports here.
        if (delivery_id == "CS")
        {
            //倒箱业务
            string[] temp_container;
            temp_container = container.Split(',');
            string container_1 = temp_container[0];
            // A filler value replaces a missing second code, so an empty container_code column is
            // not matched through the second slot.
            string container_2 = "CSCSCSCS";
            if (temp_container.Length > 1)
            {
                container_2 = temp_container[1];
            }
            // Only forged rows still at sub_status '15' move to '16'. Either selected code may sit
            // in either code column. For "A,B", a row with container_code_2 = 'B' matches.
            string sql_update = "update ng_tr_delivery_order_forged set sub_status='16',out_stock_time=getdate() where sub_status='15' and car_number='" + car_number_cs + "' and (container_code='" + container_1 + "' or container_code='" + container_2 + "' or container_code_2='" + container_1 + "' or container_code_2='" + container_2 + "');";
            DbConn conn = new DbConn();
            conn.ExecSQL(sql_update);
            // Forged orders have no detail rows, so the detail updates below are skipped.
            return;
        }
        string sql = "update ng_tr_delivery_order_detail set ht_out='2' where id='" + delivery_id + "';";

        //如果delivery_id_2不等于CS需要执行
        string sql_2 = "";
        // True for any non-empty second id; an empty or null one gives exactly "CS". Both updates
        // then run in one batch.
        if (delivery_id_2 + "CS" != "CS")
        {
            sql_2 = "update ng_tr_delivery_order_detail set ht_out='2' where id='" + delivery_id_2 + "';";
        }

        DbConn conn_cs = new DbConn();
        // Both statements go in one ExecSQL call. When sql_2 is empty, only the first id is
        // updated.
        conn_cs.ExecSQL(sql + sql_2);
    }

    /// <summary>
    /// Mirror of tr_delivery_out for the return path. Forged orders move to sub_status '17' and get
    /// return_stock_time. Detail rows get ht_return = '2' instead of ht_out.
    /// </summary>
    public static void tr_delivery_return(string delivery_id, string delivery_id_2, string car_number_cs, string container)
    {
        delivery_id = SqlText(delivery_id);
        delivery_id_2 = SqlText(delivery_id_2);
        car_number_cs = SqlText(car_number_cs);
        container = SqlText(container);

        if (delivery_id == "CS")
        {
            //倒箱业务
            string[] temp_container;
            temp_container = container.Split(',');
            string container_1 = temp_container[0];
            string container_2 = "CSCSCSCS";
            if (temp_container.Length > 1)
            {
                container_2 = temp_container[1];
            }
            // Unlike the outbound update, this has no sub_status filter. Every forged row of the
            // car whose codes match moves to '17', whatever its current status.
            string sql_update = "update ng_tr_delivery_order_forged set sub_status='17',return_stock_time=getdate() where car_number='" + car_number_cs + "' and (container_code='" + container_1 + "' or container_code='" + container_2 + "' or container_code_2='" + container_1 + "' or container_code_2='" + container_2 + "');";
            DbConn conn = new DbConn();
            conn.ExecSQL(sql_update);
            return;
        }

        // Same id rule as tr_delivery_out. The first id is always updated, and the second only
        // when non-empty.
        string sql = "update ng_tr_delivery_order_detail set ht_return='2' where id='" + delivery_id + "';";

        //如果delivery_id_2不等于CS需要执行
        string sql_2 = "";
        if (delivery_id_2 + "CS" != "CS")
        {
            sql_2 = "update ng_tr_delivery_order_detail set ht_return='2' where id='" + delivery_id_2 + "';";
        }

        DbConn conn_cs = new DbConn();
        conn_cs.ExecSQL(sql + sql_2);
    }

    /// <summary>
    /// Same consume step as gate_open's last stage, used by the unconditional paths. It finds no
    /// error and returns nothing. A car with no pending report is simply let through with no order
    /// change.
    /// </summary>
    public static void allow_open(string car_number)
    {
        DbConn conn = new DbConn();
        DataSet ds;
        DataTable dt;

        // Must select the same row as gate_open's report query, the newest pending report by id,
        // so both paths advance the same order.
        string sql = "select top 1 id,delivery_id,delivery_id_2,trans_type,is_container_in_yard,container_code from ng_car_driver_report where car_number='" + SqlText(car_number) + "' and report_state='0' order by id desc";
        ds = conn.GetDataSet(sql, "datatable");
        dt = ds.Tables["datatable"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string cr_id = dt.Rows[0]["id"].ToString();
            string delivery_id = dt.Rows[0]["delivery_id"].ToString();
            string delivery_id_2 = dt.Rows[0]["delivery_id_2"].ToString();
            string trans_type = dt.Rows[0]["trans_type"].ToString();
            string is_container_in_yard = dt.Rows[0]["is_container_in_yard"].ToString();
            string container_code = dt.Rows[0]["container_code"].ToString();

            //修改状态位
            string update_sql = "update ng_car_driver_report set report_state='1' where id='" + cr_id + "' ;";
            // Marked consumed first, for the same reason as in gate_open.
            conn.ExecSQL(update_sql);

            // In-yard flag "1" means outbound. Anything else means return.
            if (is_container_in_yard + "CS" == "1CS")
            {
                //出栈
                tr_delivery_out(delivery_id, delivery_id_2, car_number, container_code);
            }
            else
            {
                //还栈
                tr_delivery_return(delivery_id, delivery_id_2, car_number, container_code);
            }
        }
    }

    /// <summary>
    /// Validates a container selection for a car against its open delivery detail, or else a forged
    /// order. On success it queues a pending report for gate_open. Validation steps keep running
    /// after a failure and overwrite con_return, so the last failing check decides the code. A
    /// detail whose trans type and status fit no branch gets "Error|100".
    /// </summary>
    public static string send_container(string car_number, string r_container_code, string report_container_type, string hiden_img_val)
    {
        string test = car_number + r_container_code + report_container_type + hiden_img_val;

        // Quote doubling covers only the three values spliced into SQL.
        car_number = SqlText(car_number);
        r_container_code = SqlText(r_container_code);
        hiden_img_val = SqlText(hiden_img_val);

        string con_return = "Error|100";
        // 0 means checks continue, 1 means a result is final, 2 means a forged order at status 15,
        // and 3 means a forged order at status 16.
        int con_stop = 0;
        string cr_delivery_id = "";
        string cr_sole_id = "";
        string cr_trans_type = "";
        string cr_sub_status = "";
        string cr_container = "";
        string cr_card = "";
        string cr_container_company = "";
        string cr_id = "";
        string cr_id_2 = "";

        string container_1 = "";
        string container_2 = "";

        DbConn conn = new DbConn();
        DataSet ds;
        DataTable dt;

        // Closes every earlier pending report of this car before any check. Even a failed
        // submission leaves the car with no pending report, and after a success only the row
        // inserted below is pending.
        string update_sql = "update ng_car_driver_report set report_state='1' where car_number='" + car_number + "' ;";
        conn.ExecSQL(update_sql);

        string sql = "";
        // Catches both an empty and a null selection, since null + "CS" is "CS".
        if (r_container_code + "CS" == "CS")
        {
            //没选择柜子，请返回重试
            con_stop = 1;
            con_return = "Error|5";
        }
        else
        {
            string[] temp_container;
            // "A,B" gives container_1 = A and container_2 = B. "A" leaves container_2 empty. Codes
            // after the second are ignored.
            temp_container = r_container_code.Split(',');
            container_1 = temp_container[0];
            container_2 = "";
            if (temp_container.Length > 1)
            {
                container_2 = temp_container[1];
            }
        }

        if (con_stop == 0)
        {
            //查询未过卡的需求
            sql = "select top 1 id,sole_id,delivery_order_id,sub_business_type,container_code,container_code_2,container_company,detail_id_2,sub_status from ng_tr_delivery_order_detail where car_number='" + car_number + "' and (sub_status='15' or sub_status='16') and (container_code='" + container_1 + "' or container_code_2='" + container_1 + "' or container_code = '点晴虚拟柜号' or container_code_2 = '点晴虚拟柜号') order by appoint_time desc";
            // Takes the most recently appointed detail of this car at status 15 or 16 that carries
            // container_1 in either code column, or the fixed literal code.
            ds = conn.GetDataSet(sql, "datatable");
            dt = ds.Tables["datatable"];
            if (dt != null && dt.Rows.Count > 0)
            {
                // sole_id is quote-doubled because it is later spliced into locked_order_id.
                cr_sole_id = SqlText(dt.Rows[0]["sole_id"].ToString());
                cr_delivery_id = dt.Rows[0]["delivery_order_id"].ToString();
                cr_trans_type = dt.Rows[0]["sub_business_type"].ToString();
                cr_sub_status = Common.ZeroFormat(dt.Rows[0]["sub_status"].ToString());
                cr_container = dt.Rows[0]["container_code"].ToString();
                cr_card = dt.Rows[0]["container_code_2"].ToString();
                cr_container_company = dt.Rows[0]["container_company"].ToString();

                cr_id = Common.ZeroFormat(dt.Rows[0]["id"].ToString());
                cr_id_2 = Common.ZeroFormat(dt.Rows[0]["detail_id_2"].ToString());

                // container_1 must equal one of the detail's two codes unless its container_code
                // is the literal. For example, a detail (A, B) with selection "C" gives "Error|2".
                if (container_1 + "CS" != cr_container + "CS" && container_1 + "CS" != cr_card + "CS" && cr_container != "点晴虚拟柜号")
                {
                    //无匹配需求
                    con_return = "Error|2";
                    con_stop = 1;
                }
                // container_2 follows the same rule against container_code_2. An empty second slot
                // passes only if one of the detail's codes is also empty or container_code_2 is
                // the literal. For a detail (A, B), selecting just "A" gives "Error|4".
                if (container_2 + "CS" != cr_container + "CS" && container_2 + "CS" != cr_card + "CS" && cr_card != "点晴虚拟柜号")
                {
                    //无匹配需求
                    con_return = "Error|4";
                    con_stop = 1;
                }
            }
            else
            {
                //检查倒箱委托单
                string check_container_1 = container_1;
                string check_container_2 = container_2;
                // The filler keeps an empty second code from matching forged rows whose code
                // column is empty.
                if (check_container_2 + "CS" == "CS")
                {
                    check_container_2 = "CSCSCSCS";
                }

                // Fallback when no detail matched. The forged order's status alone decides the
                // branch below.
                sql = "select top 1 container_code,sub_status from ng_tr_delivery_order_forged where car_number='" + car_number + "' and (sub_status='15' or sub_status='16') and (container_code='" + check_container_1 + "' or container_code_2='" + check_container_1 + "'  or container_code_2='" + check_container_2 + "'  or container_code_2='" + check_container_2 + "' or container_code = '点晴虚拟柜号' or container_code_2 = '点晴虚拟柜号') order by appoint_time desc";
                ds = conn.GetDataSet(sql, "datatable");
                dt = ds.Tables["datatable"];
                if (dt != null && dt.Rows.Count > 0)
                {
                    cr_sub_status = Common.ZeroFormat(dt.Rows[0]["sub_status"].ToString());
                    // Status 15 leads to a loaded report (con_stop 2) and status 16 to an empty
                    // one (con_stop 3). Any other status cannot appear because of the query
                    // filter.
                    if (cr_sub_status == "15")
                    {
                        con_stop = 2;
                    }
                    if (cr_sub_status == "16")
                    {
                        con_stop = 3;
                    }
                }
                else
                {
                    // Neither table has an open order for this car and container.
                    con_stop = 1;
                    con_return = "Error|0";
                }
            }
        }


        // First group of detail branches: trans types 50, 53 and 54.
        if (con_stop == 0)
        {
            if (cr_trans_type + "CS" == "50CS" || cr_trans_type + "CS" == "53CS" || cr_trans_type + "CS" == "54CS")
            {
                // Status 15 requires each selected code to be in yard stock with the
                // container_type literal "重柜". Each code must also match the detail.
                if (cr_sub_status + "CS" == "15CS")//重出重
                {
                    //验证
                    if (container_1 + "CS" != "CS")
                    {
                        // Stock is matched by code and type only, not by company.
                        sql = "select container_type,container_company from ng_yard_stock where container_code='" + container_1 + "' and container_type='重柜'";
                        ds = conn.GetDataSet(sql, "datatable");
                        dt = ds.Tables["datatable"];
                        if (dt == null || dt.Rows.Count <= 0)
                        {
                            //堆场没找到匹配的重柜
                            con_return = "Error|1";
                            con_stop = 1;
                        }
                    }
                    // Runs even after a stock failure. For example, a code missing from stock that
                    // also does not match the detail returns "Error|2", not "Error|1".
                    if (cr_container + "CS" != container_1 + "CS" && cr_card + "CS" != container_1 + "CS")
                    {
                        //选中柜号没找到匹配的入栈单-----
                        con_return = "Error|2";
                        con_stop = 1;
                    }
                    //---------------------------------------
                    if (container_2 + "CS" != "CS")
                    {
                        // Runs only when a second code was selected. Its stock and match checks
                        // use "Error|3" and "Error|4".
                        sql = "select container_type,container_company from ng_yard_stock where container_code='" + container_2 + "' and container_type='重柜'";
                        ds = conn.GetDataSet(sql, "datatable");
                        dt = ds.Tables["datatable"];
                        if (dt == null || dt.Rows.Count <= 0)
                        {
                            //堆场没找到匹配的重柜
                            con_return = "Error|3";
                            con_stop = 1;
                        }
                        //---------------------------------------
                        if (cr_container + "CS" != container_2 + "CS" && cr_card + "CS" != container_2 + "CS")
                        {
                            //选中柜号没找到匹配的入栈单
                            con_return = "Error|4";
                            con_stop = 1;
                        }
                    }

                    //入栈单业务受理-------------------
                    if (con_stop == 0)
                    {
                        string is_container_in_yard = "1";
                        // The in-yard flag "1" makes gate_open call tr_delivery_out for this
                        // report. The detail ids are stored so that call can update them.
                        sql = "insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,container_type,trans_type,report_state,input_time,delivery_id,delivery_id_2,cabinet_img) values ('" + car_number + "','" + r_container_code + "','" + is_container_in_yard + "','重柜','" + cr_trans_type + "','0',getdate(),'" + cr_id + "','" + cr_id_2 + "','" + hiden_img_val + "');";
                        conn.ExecSQL(sql);

                        con_return = "OK|0";
                        con_stop = 1;
                    }
                }
            }
            //还车员二维码
            if (cr_trans_type + "CS" == "50CS" && cr_sub_status + "CS" == "16CS")
            {
                //验证
                if (container_1 + "CS" != "CS")
                {
                    // Reached only for trans type 50 at status 16, so it never runs after the
                    // branch above, which needs status 15. The stock rule is reversed here: a
                    // selected code already in stock fails.
                    sql = "select container_type,container_company from ng_yard_stock where container_code='" + container_1 + "' ";
                    ds = conn.GetDataSet(sql, "datatable");
                    dt = ds.Tables["datatable"];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        //堆场已有该柜
                        con_return = "Error|5";
                        // This code is also used for an empty selection, so "Error|5" alone does
                        // not say which check failed.
                        con_stop = 1;
                    }
                }
                if (cr_container + "CS" != container_1 + "CS" && cr_card + "CS" != container_1 + "CS")
                {
                    //选中柜号没找到匹配的入栈单-----
                    con_return = "Error|2";
                    con_stop = 1;
                }
                //---------------------------------------
                if (container_2 + "CS" != "CS")
                {
                    sql = "select container_type,container_company from ng_yard_stock where container_code='" + container_2 + "'";
                    ds = conn.GetDataSet(sql, "datatable");
                    dt = ds.Tables["datatable"];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        //堆场已有该柜
                        con_return = "Error|6";
                        con_stop = 1;
                    }
                    //---------------------------------------
                    if (cr_container + "CS" != container_2 + "CS" && cr_card + "CS" != container_2 + "CS")
                    {
                        //选中柜号没找到匹配的入栈单
                        con_return = "Error|4";
                        con_stop = 1;
                    }
                }

                //入栈单业务受理-------------------
                if (con_stop == 0)
                {
                    // In-yard flag "0" with type "吉柜" makes gate_open call tr_delivery_return for
                    // this report.
                    sql = "insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,container_type,trans_type,report_state,input_time,delivery_id,delivery_id_2,cabinet_img) values ('" + car_number + "','" + r_container_code + "','0','吉柜','" + cr_trans_type + "','0',getdate(),'" + cr_id + "','" + cr_id_2 + "','" + hiden_img_val + "');";
                    conn.ExecSQL(sql);

                    con_return = "OK|0";
                    con_stop = 1;
                }
            }

        }

        if (con_stop == 0)
        {
            // Second group, trans types 51 and 52. It is reached only if the first group left
            // con_stop at 0.
            if (cr_trans_type + "CS" == "51CS" || cr_trans_type + "CS" == "52CS")
            {
                if (cr_sub_status + "CS" == "15CS")//吉出吉
                {
                    //验证
                    if (cr_container == "点晴虚拟柜号")
                    {
                        // When the detail's container_code is the fixed literal, the selected
                        // codes are not compared with the detail. Each must be in stock as "吉柜"
                        // and share the detail's container_company, and then they are written onto
                        // the detail.
                        if (container_1 + "CS" != "CS")
                        {
                            sql = "select container_type,container_company,size_number from ng_yard_stock where container_code='" + container_1 + "' and container_type='吉柜'";
                            ds = conn.GetDataSet(sql, "datatable");
                            dt = ds.Tables["datatable"];
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                string sql_container_company = dt.Rows[0]["container_company"].ToString();
                                // size_number is quote-doubled because it is written back into the
                                // detail row.
                                string sql_container_size = SqlText(dt.Rows[0]["size_number"].ToString());

                                // Both sides get "CS" appended, so two empty companies count as
                                // equal.
                                if (sql_container_company + "CS" != cr_container_company + "CS")
                                {
                                    //还箱船公司选择不一致
                                    con_return = "Error|8";
                                    con_stop = 1;
                                }
                                else
                                {
                                    //自动锁定柜子
                                    string sql_update = "update ng_tr_delivery_order_detail set container_code='" + container_1 + "',container_code_2='" + container_2 + "',size_number='" + sql_container_size + "' where id='" + cr_id + "';";
                                    // The second detail id receives the same two codes with the
                                    // slots swapped.
                                    string sql_update_2 = "update ng_tr_delivery_order_detail set container_code='" + container_2 + "',container_code_2='" + container_1 + "',size_number='" + sql_container_size + "' where id='" + cr_id_2 + "';";
                                    // Locks both codes with stock_lock 3 and a locked_order_id of
                                    // "zk_" plus sole_id.
                                    string sql_update_stock = "update ng_yard_stock set stock_lock=3,locked_order_id='zk_" + cr_sole_id + "' WHERE container_code= '" + container_1 + "';" +
                                    "update ng_yard_stock set stock_lock=3,locked_order_id='zk_" + cr_sole_id + "' WHERE container_code= '" + container_2 + "';";
                                    // These updates run here only for a single selected code. With
                                    // "A,B" nothing runs here, and the second-code block below
                                    // runs them once both codes have been checked.
                                    if (container_2 + "CS" == "CS")
                                    {
                                        conn.ExecSQL(sql_update + sql_update_2 + sql_update_stock);
                                    }
                                }
                            }
                            else
                            {
                                //堆场没找到匹配的吉柜
                                con_return = "Error|7";
                                con_stop = 1;
                            }
                        }

                        if (container_2 + "CS" != "CS")
                        {
                            // Second code, checked with its own error codes, "Error|9" and
                            // "Error|10".
                            sql = "select container_type,container_company,size_number from ng_yard_stock where container_code='" + container_2 + "' and container_type='吉柜'";
                            ds = conn.GetDataSet(sql, "datatable");
                            dt = ds.Tables["datatable"];
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                string sql_container_company = dt.Rows[0]["container_company"].ToString();
                                string sql_container_size = SqlText(dt.Rows[0]["size_number"].ToString());

                                if (sql_container_company + "CS" != cr_container_company + "CS")
                                {
                                    //还箱船公司选择不一致
                                    con_return = "Error|9";
                                    con_stop = 1;
                                }
                                else
                                {
                                    //自动锁定柜子
                                    string sql_update = "update ng_tr_delivery_order_detail set container_code='" + container_1 + "',container_code_2='" + container_2 + "',size_number='" + sql_container_size + "' where id='" + cr_id + "';";
                                    string sql_update_2 = "update ng_tr_delivery_order_detail set container_code='" + container_2 + "',container_code_2='" + container_1 + "',size_number='" + sql_container_size + "' where id='" + cr_id_2 + "';";
                                    string sql_update_stock = "update ng_yard_stock set stock_lock=3,locked_order_id='zk_" + cr_sole_id + "' WHERE container_code= '" + container_1 + "';" +
                                   "update ng_yard_stock set stock_lock=3,locked_order_id='zk_" + cr_sole_id + "' WHERE container_code= '" + container_2 + "';";
                                    // Runs only if neither code failed. This is where a two-code
                                    // selection is written and locked.
                                    if (con_stop == 0)
                                    {
                                        conn.ExecSQL(sql_update + sql_update_2 + sql_update_stock);
                                    }
                                }
                            }
                            else
                            {
                                //堆场没找到匹配的吉柜
                                con_return = "Error|10";
                                con_stop = 1;
                            }
                        }


                        //入栈单业务受理-------------------
                        if (con_stop == 0)
                        {
                            string is_container_in_yard = "1";
                            // Queued as an outbound empty-container report, with in-yard flag "1",
                            // so gate_open will call tr_delivery_out.
                            sql = "insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,container_type,trans_type,report_state,input_time,delivery_id,delivery_id_2,cabinet_img) values ('" + car_number + "','" + r_container_code + "','" + is_container_in_yard + "','吉柜','" + cr_trans_type + "','0',getdate(),'" + cr_id + "','" + cr_id_2 + "','" + hiden_img_val + "');";
                            conn.ExecSQL(sql);

                            con_return = "OK|0";
                            con_stop = 1;
                        }

                    }
                    else
                    {
                        //验证
                        if (container_1 + "CS" != "CS")
                        {
                            // Detail with real codes: like the loaded branch, but each code must
                            // be in stock as "吉柜", and it uses error codes 11 to 14.
                            sql = "select container_type,container_company from ng_yard_stock where container_code='" + container_1 + "' and container_type='吉柜'";
                            ds = conn.GetDataSet(sql, "datatable");
                            dt = ds.Tables["datatable"];
                            if (dt == null || dt.Rows.Count <= 0)
                            {
                                //堆场没找到匹配的吉柜
                                con_return = "Error|11";
                                con_stop = 1;
                            }
                        }
                        if (cr_container + "CS" != container_1 + "CS" && cr_card + "CS" != container_1 + "CS")
                        {
                            //选中柜号没找到匹配的入栈单-----
                            con_return = "Error|12";
                            con_stop = 1;
                        }
                        //---------------------------------------
                        if (container_2 + "CS" != "CS")
                        {
                            sql = "select container_type,container_company from ng_yard_stock where container_code='" + container_2 + "' and container_type='吉柜'";
                            ds = conn.GetDataSet(sql, "datatable");
                            dt = ds.Tables["datatable"];
                            if (dt == null || dt.Rows.Count <= 0)
                            {
                                //堆场没找到匹配的吉柜
                                con_return = "Error|13";
                                con_stop = 1;
                            }
                            //---------------------------------------
                            if (cr_container + "CS" != container_2 + "CS" && cr_card + "CS" != container_2 + "CS")
                            {
                                //选中柜号没找到匹配的入栈单
                                con_return = "Error|14";
                                con_stop = 1;
                            }
                        }

                        //入栈单业务受理-------------------
                        if (con_stop == 0)
                        {
                            string is_container_in_yard = "1";
                            // Same outbound report as the literal branch, inserted once all checks
                            // pass.
                            sql = "insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,container_type,trans_type,report_state,input_time,delivery_id,delivery_id_2,cabinet_img) values ('" + car_number + "','" + r_container_code + "','" + is_container_in_yard + "','吉柜','" + cr_trans_type + "','0',getdate(),'" + cr_id + "','" + cr_id_2 + "','" + hiden_img_val + "');";
                            conn.ExecSQL(sql);

                            con_return = "OK|0";
                            con_stop = 1;
                        }
                    }
                }
            }
            //还车员二维码
            if (cr_trans_type + "CS" == "51CS" && cr_sub_status + "CS" == "16CS")
            {
                //验证
                if (container_1 + "CS" != "CS")
                {
                    // Trans type 51 at status 16: selected codes must be absent from stock, and
                    // the report is queued with flag "0" and type "重柜".
                    sql = "select container_type,container_company from ng_yard_stock where container_code='" + container_1 + "' ";
                    ds = conn.GetDataSet(sql, "datatable");
                    dt = ds.Tables["datatable"];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        //堆场已有该柜
                        con_return = "Error|5";
                        con_stop = 1;
                    }
                }
                if (cr_container + "CS" != container_1 + "CS" && cr_card + "CS" != container_1 + "CS")
                {
                    //选中柜号没找到匹配的入栈单-----
                    con_return = "Error|2";
                    con_stop = 1;
                }
                //---------------------------------------
                if (container_2 + "CS" != "CS")
                {
                    sql = "select container_type,container_company from ng_yard_stock where container_code='" + container_2 + "'";
                    ds = conn.GetDataSet(sql, "datatable");
                    dt = ds.Tables["datatable"];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        //堆场已有该柜
                        con_return = "Error|6";
                        con_stop = 1;
                    }
                    //---------------------------------------
                    if (cr_container + "CS" != container_2 + "CS" && cr_card + "CS" != container_2 + "CS")
                    {
                        //选中柜号没找到匹配的入栈单
                        con_return = "Error|4";
                        con_stop = 1;
                    }
                }

                //入栈单业务受理-------------------
                if (con_stop == 0)
                {
                    // In-yard flag "0" routes this report to tr_delivery_return in gate_open.
                    sql = "insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,container_type,trans_type,report_state,input_time,delivery_id,delivery_id_2,cabinet_img) values ('" + car_number + "','" + r_container_code + "','0','重柜','" + cr_trans_type + "','0',getdate(),'" + cr_id + "','" + cr_id_2 + "','" + hiden_img_val + "');";
                    conn.ExecSQL(sql);

                    con_return = "OK|0";
                    con_stop = 1;
                }
            }
        }

        // Forged order at status 15: no stock or company checks, just a loaded report.
        if (con_stop == 2)
        {
            //重柜还车
            string is_container_in_yard = "1";
            // Trans type is fixed at '50' and both delivery ids are "CS". That "CS" is what makes
            // tr_delivery_out and tr_delivery_return use the forged-order table.
            sql = "insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,container_type,trans_type,report_state,input_time,delivery_id,delivery_id_2,cabinet_img) values ('" + car_number + "','" + r_container_code + "','" + is_container_in_yard + "','重柜','50','0',getdate(),'" + "CS" + "','" + "CS" + "','" + hiden_img_val + "');";
            conn.ExecSQL(sql);

            con_return = "OK|0";
            con_stop = 1;
        }

        // Forged order at status 16: flag "0" sends the later gate pass through
        // tr_delivery_return, which sets sub_status '17'.
        if (con_stop == 3)
        {
            //吉柜还车
            string is_container_in_yard = "0";
            sql = "insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,container_type,trans_type,report_state,input_time,delivery_id,delivery_id_2,cabinet_img) values ('" + car_number + "','" + r_container_code + "','" + is_container_in_yard + "','吉柜','50','0',getdate(),'" + "CS" + "','" + "CS" + "','" + hiden_img_val + "');";
            conn.ExecSQL(sql);

            con_return = "OK|0";
            con_stop = 1;
        }



        return con_return;
    }

    /// <summary>
    /// Queues a pending report with no containers and no delivery ids for a car. trans_type "0"
    /// stores '1', and any other value, null included, stores '2'. It always returns "OK|0".
    /// </summary>
    public static string send_carid(string car_number, string trans_type)
    {
        DbConn conn = new DbConn();
        car_number = SqlText(car_number);

        if (trans_type == "0")
        {
            string sql = "insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,container_type,trans_type,report_state,input_time) values ('" + car_number + "','','0','','1','0',getdate());";
            conn.ExecSQL(sql);
        }
        else
        {
            string sql = "insert into ng_car_driver_report (car_number,container_code,is_container_in_yard,container_type,trans_type,report_state,input_time) values ('" + car_number + "','','0','','2','0',getdate());";
            conn.ExecSQL(sql);
        }

        string con_return = "OK|0";

        return con_return;
    }

    /// <summary>
    /// Builds the HTML for one cell of the yard design grid from current stock. It writes the HTML
    /// to the control table and appends a log row. It returns ExecSQL's result for that batch, or 0
    /// when the column name is rejected or nothing is rendered.
    /// </summary>
    public static int update_yard_center_control(string design_area_code, string design_table_row,
        string design_table_col, string input_name, string input_username)
    {
        // Despite the name, this holds the return value, and it stays 0 unless the final write
        // runs.
        int conn = 0;
        int error = 0;

        string yard_row = "";
        string yard_col = "";
        string yard_col2 = "";
        string yard_col3 = "";
        string current_col_val = "";

        // design_table_col becomes part of a column name (col_<value>), where quote doubling does
        // not apply. It is therefore limited to letters, digits and underscores, and anything else
        // returns 0 before any query.
        if (!IsSafeName(design_table_col))
        {
            return conn;
        }
        // The other inputs only appear inside '...' literals, so their quotes are doubled.
        design_area_code = SqlText(design_area_code);
        design_table_row = SqlText(design_table_row);
        input_name = SqlText(input_name);
        input_username = SqlText(input_username);

        DbConn conn_cs = new DbConn();
        // Maps the design cell to a yard row and up to three yard columns in stock coordinates.
        string sql1 = "select yard_all_code,yard_row,yard_col,yard_col2,yard_col3 from ng_storage_yard_design_to_yard where design_area_code='" + design_area_code + @"' and design_row='" + design_table_row + @"' and design_col='" + design_table_col + @"'";
        DataSet ds1 = conn_cs.GetDataSet(sql1, "news_infoTable");
        DataTable news_infoTable = ds1.Tables["news_infoTable"];
        if (news_infoTable != null && news_infoTable.Rows.Count > 0)
        {
            string design_all_code = news_infoTable.Rows[0]["yard_all_code"].ToString();
            // Stock stores rows and columns as three-character text, so values are prefixed with
            // "000" and trimmed by Common.Right with length 3 before the string comparison below.
            yard_row = Common.Right("000" + news_infoTable.Rows[0]["yard_row"].ToString(), 3);
            yard_col = Common.Right("000" + news_infoTable.Rows[0]["yard_col"].ToString(), 3);
            yard_col2 = Common.Right("000" + news_infoTable.Rows[0]["yard_col2"].ToString(), 3);
            yard_col3 = Common.Right("000" + news_infoTable.Rows[0]["yard_col3"].ToString(), 3);
        }
        else
        {
            // A missing mapping only sets the flag. The next query still runs, but nothing is
            // rendered or written.
            error = 1;
        }

        // Reads the cell type from the design grid. Its value fixes how many storeys to draw.
        string sql2 = "select col_" + design_table_col + " as col_type from ng_storage_yard_design where yard_all_code='" + design_area_code + @"' and row_no='" + design_table_row + @"'";
        DataSet ds2 = conn_cs.GetDataSet(sql2, "cengTable");
        DataTable cengTable = ds2.Tables["cengTable"];
        if (cengTable != null && cengTable.Rows.Count > 0)
        {
            current_col_val = cengTable.Rows[0]["col_type"].ToString();
        }
        else
        {
            error = 1;
        }

        int storey_num = 0;
        // "d_3" to "d_8" give 3 to 8 storeys. Any other value leaves 0, so result stays empty and
        // nothing is written.
        if (current_col_val == "d_3")
        {
            storey_num = 3;
        }
        if (current_col_val == "d_4")
        {
            storey_num = 4;
        }
        if (current_col_val == "d_5")
        {
            storey_num = 5;
        }
        if (current_col_val == "d_6")
        {
            storey_num = 6;
        }
        if (current_col_val == "d_7")
        {
            storey_num = 7;
        }
        if (current_col_val == "d_8")
        {
            storey_num = 8;
        }

        string result = "";

        if (storey_num > 0 && error == 0)
        {
            // The cell id is show_<row>_<col>, and the row and column go unquoted into the
            // change_old call in the click handler.
            result = "<table border=\"0\" cellpadding=\"0\" cellspacing=\"1\" width=\"100%\" align=\"center\" style=\"border: solid 1px blue;border-collapse: collapse;font-size:2pt;\" id=show_" + design_table_row + "_" + design_table_col + "  onclick=\"javascript:change_old(this.id," + design_table_row + "," + design_table_col + ");\">";
            result += "<tr><td align=\"center\" width=\"60px\"  style=\"line-height:0px;\">";
            // The counter runs down while i runs up. With 4 storeys, storeys 4, 3, 2 and 1 are
            // drawn in that order, so the top storey is drawn first.
            int storey = storey_num;
            for (int i = 1; i <= storey_num; i++)
            {
                int num_of_50and20 = 0;
                // The storey number is formatted like the row and column so it matches y_storey.
                string tab_storey = Common.Right("000" + storey, 3);
                // Fetches all containers on this storey across the mapped yard columns in one
                // query, ordered by column.
                string sql = "select y_column,y_location,y_storey,y_nei_wai,container_code,container_type,size_number,stock_lock from ng_yard_stock where (y_area_code = '" + design_area_code + "') and (y_column='" + yard_col + "' or y_column='" + yard_col2 + "' or y_column='" + yard_col3 + "') and y_location='" + yard_row + "' and y_storey='" + tab_storey + "'  order by y_column asc";
                DataSet ds = conn_cs.GetDataSet(sql, "stockTable");
                DataTable stockTable = ds.Tables["stockTable"];
                if (stockTable != null && stockTable.Rows.Count > 0)
                {
                    // A count of 1 means only one container sits on this storey, so a blank slot
                    // is drawn beside a 20-foot box.
                    num_of_50and20 = stockTable.Rows.Count;

                    for (int tt = 0; tt < stockTable.Rows.Count; tt++)
                    {
                        string sql_y_column = stockTable.Rows[tt]["y_column"].ToString();
                        string sql_y_nei_wai = stockTable.Rows[tt]["y_nei_wai"].ToString();
                        // Container codes go into element ids, so they are attribute-encoded.
                        string sql_container_code = HttpUtility.HtmlAttributeEncode(stockTable.Rows[tt]["container_code"].ToString());
                        string sql_container_type = stockTable.Rows[tt]["container_type"].ToString();
                        string sql_size_number = stockTable.Rows[tt]["size_number"].ToString();
                        string container_size = "20";
                        string stock_lock = stockTable.Rows[tt]["stock_lock"].ToString();
                        // Any size text containing "40" counts as 40-foot, and everything else is
                        // drawn as 20-foot.
                        if (sql_size_number.IndexOf("40") > -1)
                        {
                            container_size = "40";
                        }
                        int is_1 = 1;
                        // Column parity picks the side. For column "004", 4 % 2 == 0 gives is_1 =
                        // 1, and the box goes on the right with "_r". An odd column gives 0 and
                        // the box goes on the left with "_l".
                        if (System.Convert.ToInt32(Common.ZeroFormat(sql_y_column)) % 2 == 0)
                        {
                            is_1 = 1;
                        }
                        else
                        {
                            is_1 = 0;
                        }

                        //柜型判断

                        if (sql_container_type == "重柜" || sql_container_type == "F" || sql_container_type == "P")
                        {
                            // A single 20-foot loaded box on an even column gets a blank image on
                            // its left first. The blank's id is design_<row>_<col>_<storey>_l,
                            // handled by get_kong.
                            if (container_size == "20")
                            {
                                if (num_of_50and20 == 1 && is_1 == 1)
                                {
                                    result += "<img class=\"img_20\" src=\"../images/dc-30-10-k.gif\" id=\"design_" + design_table_row + "_" + design_table_col + "_" + storey + "_l\" onclick=\"get_kong(this.id);\">";
                                }

                                //生成20’柜

                                string pic_20 = "";
                                // y_nei_wai picks the image variant and id suffix: "0" gives "_n",
                                // "1" gives "_w", and anything else gives no suffix.
                                if (sql_y_nei_wai + "CS" == "0CS")
                                {
                                    pic_20 = "../images/dc-30-10-z-n.gif";
                                    if (is_1 == 0)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_l_20_z_n\" onclick=\"get_gui(this.id);\">";
                                    }
                                    if (is_1 == 1)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_20_z_n\" onclick=\"get_gui(this.id);\">";
                                    }
                                }
                                else
                                    if (sql_y_nei_wai + "CS" == "1CS")
                                {
                                    pic_20 = "../images/dc-30-10-z-w.gif";
                                    if (is_1 == 0)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_l_20_z_w\" onclick=\"get_gui(this.id);\">";
                                    }
                                    if (is_1 == 1)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_20_z_w\" onclick=\"get_gui(this.id);\">";
                                    }
                                }
                                else
                                {
                                    pic_20 = "../images/dc-30-10-z.gif";
                                    if (is_1 == 0)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_l_20_z\" onclick=\"get_gui(this.id);\">";
                                    }
                                    if (is_1 == 1)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_20_z\" onclick=\"get_gui(this.id);\">";
                                    }
                                }

                                // A single 20-foot box on an odd column gets its blank on the
                                // right.
                                if (num_of_50and20 == 1 && is_1 == 0)
                                {
                                    result += "<img class=\"img_20\" src=\"../images/dc-30-10-k.gif\" id=\"design_" + design_table_row + "_" + design_table_col + "_" + storey + "_r\" onclick=\"get_kong(this.id);\">";
                                }
                            }

                            // A 40-foot box always uses one wide image with an "_r_40" id,
                            // whatever the column parity.
                            if (container_size == "40")
                            {
                                //生成40’柜
                                string pic_40 = "";
                                if (sql_y_nei_wai + "CS" == "0CS")
                                {
                                    pic_40 = "../images/dc-60-10-z-n.gif";
                                    result += "<img class=\"img_40\" src=\"" + pic_40 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_40_z_n\" onclick=\"get_gui(this.id);\">";
                                }
                                else
                                    if (sql_y_nei_wai + "CS" == "1CS")
                                {
                                    pic_40 = "../images/dc-60-10-z-w.gif";
                                    result += "<img class=\"img_40\" src=\"" + pic_40 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_40_z_w\" onclick=\"get_gui(this.id);\">";
                                }
                                else
                                {
                                    pic_40 = "../images/dc-60-10-z.gif";
                                    result += "<img class=\"img_40\" src=\"" + pic_40 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_40_z\" onclick=\"get_gui(this.id);\">";
                                }
                            }
                        }

                        // Same layout for the empty types "吉柜" and "E", using "j" images and ids
                        // instead of "z". Container types outside both groups draw nothing.
                        if (sql_container_type == "吉柜" || sql_container_type == "E")
                        {
                            if (container_size == "20")
                            {
                                if (num_of_50and20 == 1 && is_1 == 1)
                                {
                                    result += "<img class=\"img_20\" src=\"../images/dc-30-10-k.gif\" id=\"design_" + design_table_row + "_" + design_table_col + "_" + storey + "_l\" onclick=\"get_kong(this.id);\">";
                                }

                                //生成20’柜

                                string pic_20 = "";
                                if (sql_y_nei_wai + "CS" == "0CS")
                                {
                                    pic_20 = "../images/dc-30-10-j-n.gif";
                                    if (is_1 == 0)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_l_20_j_n\" onclick=\"get_gui(this.id);\">";
                                    }
                                    if (is_1 == 1)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_20_j_n\" onclick=\"get_gui(this.id);\">";
                                    }
                                }
                                else
                                    if (sql_y_nei_wai + "CS" == "1CS")
                                {
                                    pic_20 = "../images/dc-30-10-j-w.gif";
                                    if (is_1 == 0)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_l_20_j_w\" onclick=\"get_gui(this.id);\">";
                                    }
                                    if (is_1 == 1)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_20_j_w\" onclick=\"get_gui(this.id);\">";
                                    }
                                }
                                else
                                {
                                    pic_20 = "../images/dc-30-10-j.gif";
                                    if (is_1 == 0)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_l_20_j\" onclick=\"get_gui(this.id);\">";
                                    }
                                    if (is_1 == 1)
                                    {
                                        result += "<img class=\"img_20\" src=\"" + pic_20 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_20_j\" onclick=\"get_gui(this.id);\">";
                                    }
                                }

                                if (num_of_50and20 == 1 && is_1 == 0)
                                {
                                    result += "<img class=\"img_20\" src=\"../images/dc-30-10-k.gif\" id=\"design_" + design_table_row + "_" + design_table_col + "_" + storey + "_r\" onclick=\"get_kong(this.id);\">";
                                }
                            }

                            if (container_size == "40")
                            {
                                //生成40’柜
                                string pic_40 = "";
                                if (sql_y_nei_wai + "CS" == "0CS")
                                {
                                    pic_40 = "../images/dc-60-10-j-n.gif";
                                    result += "<img class=\"img_40\" src=\"" + pic_40 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_40_j_n\" onclick=\"get_gui(this.id);\">";
                                }
                                else
                                    if (sql_y_nei_wai + "CS" == "1CS")
                                {
                                    pic_40 = "../images/dc-60-10-j-w.gif";
                                    result += "<img class=\"img_40\" src=\"" + pic_40 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_40_j_w\" onclick=\"get_gui(this.id);\">";
                                }
                                else
                                {
                                    pic_40 = "../images/dc-60-10-j.gif";
                                    result += "<img class=\"img_40\" src=\"" + pic_40 + "\" id=\"" + sql_container_code + "_" + design_table_row + "_" + design_table_col + "_" + storey + "_r_40_j\" onclick=\"get_gui(this.id);\">";
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A storey with no stock rows gets two blank 20-foot slots, left then right.
                    result += "<img class=\"img_20\" src=\"../images/dc-30-10-k.gif\" id=\"design_" + design_table_row + "_" + design_table_col + "_" + storey + "_l\" onclick=\"get_kong(this.id);\">";
                    result += "<img class=\"img_20\" src=\"../images/dc-30-10-k.gif\" id=\"design_" + design_table_row + "_" + design_table_col + "_" + storey + "_r\" onclick=\"get_kong(this.id);\">";
                }

                // One line per storey, so the stack reads from top to bottom.
                result += "<br/>";
                storey--;
            }
            result += "</td></tr></table>";
        }

        if (result != "")
        {
            // The rendered HTML is quote-doubled and stored in the cell's col_<design_table_col>
            // column for this yard row.
            string sql_update1 = "update ng_yard_stock_center_control_inf set col_" + design_table_col + "='" + SqlText(result) + "'" +
                " where yard_all_code='" + design_area_code + "' and row_no='" + design_table_row + "';";

            // Each render is also appended to the running log, with a local timestamp in
            // yyyy-MM-dd HH:mm:ss form.
            string sql_update2 = "insert into ng_yard_stock_center_control_running (yard_all_code,container_code,inner_id,size_number,container_type,stock_lock,y_location,design_row,design_col,design_content,input_time,input_name,inputor) values ('" + design_area_code + "','','','','','','','" + design_table_row + "','" + design_table_col + "','" + SqlText(result) + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + input_name + "','" + input_username + "');";

            // Both statements go as one batch, and the method returns whatever ExecSQL returns for
            // it.
            conn = conn_cs.ExecSQL(sql_update1 + sql_update2);
        }

        return conn;
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a '...' SQL literal. For example, "O'B"
    /// becomes "O''B". Null is returned as null.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Accepts only a non-empty value made entirely of letters, digits or underscores.
    /// char.IsLetterOrDigit also accepts non-ASCII letters and digits. Null or empty returns false.
    /// </summary>
    private static bool IsSafeName(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }
        foreach (char ch in value)
        {
            if (!char.IsLetterOrDigit(ch) && ch != '_')
            {
                return false;
            }
        }
        return true;
    }
}
