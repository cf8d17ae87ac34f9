/*
 * Books ERP stock movements in SQL Server. It covers inbound, outbound by detail-row ID or
 * first-in-first-out by production date, and single-row in/out variants, plus merging duplicate
 * rows, finding the highest roll numbers, sufficiency checks before outbound, ledger audits,
 * decoding label QR text and Bluetooth label printing. Each movement takes the operating centre
 * from the warehouse's scm_stock_allocation row. It then writes a scm_product_running_list entry
 * with begin and end balances, adjusts the scm_product_stock totals and changes the
 * scm_product_stock_list detail row. Sufficiency checks deduct from per-user copies in
 * scm_product_stock_list_temporary. No method calls another or keeps state.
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
using System.Data.OleDb;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Drawing.Imaging;
using System.Web.Script.Serialization;
namespace ErpStockRunningNameSpace
{
    /// <summary>
    /// Has no fields, so an instance carries nothing from one call to the next. Every method reads
    /// what it needs from its arguments, from Common.GetCookie or from the database, and opens its
    /// own DbConn. Callers therefore decide the order themselves: for example, a sufficiency check
    /// first, then the movement that should follow it.
    /// </summary>
    public class ErpStockRunning
    {
        /// <summary>
        /// Nothing to set up here; connections and lookups are created inside each method when it
        /// runs.
        /// </summary>
        public ErpStockRunning()
        {
        }

        #region 库存批量入库函数EGRcs
        //库存批量入库函数EGRcs
        public int erp_stock_running_stock_in(string stock_list_in_stock_info_cs, string stock_list_in_order_info_cs, string stock_list_other_in_info1_cs, string stock_list_other_in_info2_cs, string stock_list_other_in_info3_cs)
        {
            // Never reassigned, so the method returns 0 whether or not any SQL succeeded. Input
            // problems are reported through Common.AlertEnd rather than through this return value,
            // and the caller cannot read the ExecSQL outcome from it.
            int run_return_value = 0;
            // Appending "CS" turns both null and "" into "CS", so this single comparison rejects a
            // missing stock description. The same idiom recurs throughout the class wherever a
            // string may be null or empty.
            if ((stock_list_in_stock_info_cs + "CS") == "CS")
            {
                Common.AlertEnd("[LZQ230324005]未传入物料入库明细信息NET！");
            }
            // The order description is mandatory as well, because its second field (the order id)
            // is read further down without any length check.
            if ((stock_list_in_order_info_cs + "CS") == "CS")
            {
                Common.AlertEnd("[LZQ230324006]未传入物料入库订单信息NET！");
            }

            // One DbConn serves every statement of this call. cmdTemp and getTable hold the result
            // of the allocation lookup below.
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;

            // Fields are separated by "&|&": 0 product code, 1 name, 2 warehouse sid, 3 quantity,
            // 4 weight, 5 batch, 6 roll, 7 split roll, 8 width, 9 length, 10 quality status, 11
            // production date, 12 attributes, 13 supplier code, 14 supplier name, 15 unit price.
            // Indexes 0 to 2 are read unconditionally, so a string with fewer than three fields
            // throws IndexOutOfRangeException. Every later field has a default when absent.
            string[] stock_list_in_stock_info_cs_array = stock_list_in_stock_info_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            string product_code = (stock_list_in_stock_info_cs_array[0] ?? "");
            string product_name = (stock_list_in_stock_info_cs_array[1] ?? "");
            string warehouse_inner_id = (stock_list_in_stock_info_cs_array[2] ?? "");
            string in_stock_quantity = "";
            // Quantity comes from the fourth field through Common.ZeroFormat. When the string has
            // only three fields the value stays empty, and the check below reports it with the
            // product code, asking for an explicit 0 instead of nothing.
            if (stock_list_in_stock_info_cs_array.Length >= 4) { in_stock_quantity = Common.ZeroFormat(stock_list_in_stock_info_cs_array[3] ?? ""); }
            if ((in_stock_quantity + "CS") == "CS")
            {
                Common.AlertEnd(product_code + "物料入库数量禁止为空，不传入请录入0");
            }
            string in_stock_weight = "";
            // Weight follows the same rule as quantity. A missing fifth field leaves it empty and
            // triggers the report below, so callers must always pass at least five fields even
            // when weight is irrelevant.
            if (stock_list_in_stock_info_cs_array.Length >= 5) { in_stock_weight = Common.ZeroFormat(stock_list_in_stock_info_cs_array[4] ?? ""); }
            if ((in_stock_weight + "CS") == "CS")
            {
                Common.AlertEnd(product_code + "物料入库重量禁止为空，不传入请录入0");
            }
            string running_batch_no = "";
            // The batch number is copied verbatim and may stay empty. Together with roll and split
            // roll it forms the key of the scm_product_batch_no_inf record written at the end, so
            // an empty batch still matches or creates a record whose batch_no is ''.
            if (stock_list_in_stock_info_cs_array.Length >= 6) { running_batch_no = (stock_list_in_stock_info_cs_array[5] ?? ""); }

            // Numeric attributes default to the string "0", so the quoted values in the SQL below
            // stay numeric when the caller omits them. Roll and split roll are also part of the
            // batch-record key, so two receipts with the same batch and default rolls share one
            // batch record.
            string running_roll_no = "0"; if (stock_list_in_stock_info_cs_array.Length >= 7)
                running_roll_no = Common.ZeroFormat(stock_list_in_stock_info_cs_array[6] ?? "");

            // A split roll of "0" marks a row that was not produced by splitting; it is compared
            // literally in the batch-record lookup.
            string running_split_roll_no = "0"; if (stock_list_in_stock_info_cs_array.Length >= 8)
                running_split_roll_no = Common.ZeroFormat(stock_list_in_stock_info_cs_array[7] ?? "");

            // Width and length are stored on the running entry and the detail row. Later FIFO
            // picks can filter on exactly these normalised values, so the ZeroFormat form written
            // here is the one those filters must match.
            string running_stock_width = "0"; if (stock_list_in_stock_info_cs_array.Length >= 9)
                running_stock_width = Common.ZeroFormat(stock_list_in_stock_info_cs_array[8] ?? "");

            string running_stock_length = "0"; if (stock_list_in_stock_info_cs_array.Length >= 10)
                running_stock_length = Common.ZeroFormat(stock_list_in_stock_info_cs_array[9] ?? "");

            // Quality status is stored on the running entry, the new detail row and the batch
            // record. FIFO picks and sufficiency checks that exclude or select statuses therefore
            // see the value given here.
            string running_quality_status = "0"; if (stock_list_in_stock_info_cs_array.Length >= 11)
                running_quality_status = Common.ZeroFormat(stock_list_in_stock_info_cs_array[10] ?? "");

            //生产日期，默认当天
            DateTime thisTime = DateTime.Now;
            // The default production date is today's date only, in yyyy-MM-dd form. The single-row
            // insert methods further down default to a full timestamp instead.
            string running_produce_time = thisTime.ToString("yyyy-MM-dd");
            // A twelfth field replaces the default verbatim, so passing an empty twelfth field
            // writes an empty production date rather than today.
            if (stock_list_in_stock_info_cs_array.Length >= 12) { running_produce_time = (stock_list_in_stock_info_cs_array[11] ?? ""); }
            //附加属性
            string attributes_info = "";
            // Attributes go into attributes_info on the detail row and the running entry, and into
            // other_remark1 on the batch record.
            if (stock_list_in_stock_info_cs_array.Length >= 13) { attributes_info = (stock_list_in_stock_info_cs_array[12] ?? ""); }
            //供应商编码
            string supplier_code = "";
            // The supplier code reaches only the detail row and the batch record
            // (producer_supplier_code); the running entry does not carry it.
            if (stock_list_in_stock_info_cs_array.Length >= 14) { supplier_code = (stock_list_in_stock_info_cs_array[13] ?? ""); }
            //供应商名称
            string supplier_name = "";
            // The supplier name fills supplier_name on the detail row, the supplier column of the
            // running entry and producer_supplier on the batch record.
            if (stock_list_in_stock_info_cs_array.Length >= 15) { supplier_name = (stock_list_in_stock_info_cs_array[14] ?? ""); }
            //入库单价
            string in_stock_price = "0"; if (stock_list_in_stock_info_cs_array.Length >= 16)
                in_stock_price = Common.ZeroFormat(stock_list_in_stock_info_cs_array[15] ?? "");
            // Inbound rows always start with sign_flag "0". The outbound methods copy whatever
            // sign_flag a detail row holds into their running entries.
            string running_sign_flag = "0";

            // Order fields, also "&|&"-separated: 0 is not read here, 1 order id, 2 order sub id,
            // 3 document number, 4 row number, 5 order type, 6 source table, 7 remark. Index 1 is
            // read without a length check, so a single-field order string throws
            // IndexOutOfRangeException.
            string[] stock_list_in_order_info_cs_array = stock_list_in_order_info_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            //入库单号
            string order_id = (stock_list_in_order_info_cs_array[1] ?? "");
            //入库订单子ID
            string in_order_sub_id = "0";
            // The sub id defaults to "0" and is normalised through Common.ZeroFormat because it is
            // written to order_sub_id.
            if (stock_list_in_order_info_cs_array.Length >= 3) { in_order_sub_id = Common.ZeroFormat(stock_list_in_order_info_cs_array[2] ?? ""); }
            //单据编号
            string in_order_sn = "";
            if (stock_list_in_order_info_cs_array.Length >= 4) { in_order_sn = (stock_list_in_order_info_cs_array[3] ?? ""); }
            //行号
            string in_row_sn = "";
            if (stock_list_in_order_info_cs_array.Length >= 5) { in_row_sn = (stock_list_in_order_info_cs_array[4] ?? ""); }
            //入库订单类型
            string in_stock_order_type = "";
            // The order type becomes order_type on the running entry, which is how ledger readers
            // tell one kind of receipt from another.
            if (stock_list_in_order_info_cs_array.Length >= 6) { in_stock_order_type = (stock_list_in_order_info_cs_array[5] ?? ""); }
            //单据数据表
            string in_database_table = "";
            // The source table name is stored as database_table on the running entry, and as
            // into_stock_type when a new batch record has to be inserted.
            if (stock_list_in_order_info_cs_array.Length >= 7) { in_database_table = (stock_list_in_order_info_cs_array[6] ?? ""); }
            //流水备注
            string in_running_remark = "";
            // The remark is written to the running entry unchanged; unlike the single-row methods,
            // no 255-character cut is applied.
            if (stock_list_in_order_info_cs_array.Length >= 8) { in_running_remark = (stock_list_in_order_info_cs_array[7] ?? ""); }

            //记录流水需要使用人ID与姓名
            string[] stock_list_other_in_info1_cs_array = stock_list_other_in_info1_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            // Operator name comes from field 0 and username from field 1 of the third argument;
            // both are stamped on every row written. A null third argument makes the Split above
            // throw NullReferenceException.
            string run_in_name = "";
            string run_in_username = "";
            if (stock_list_other_in_info1_cs_array.Length >= 1) { run_in_name = (stock_list_other_in_info1_cs_array[0] ?? ""); }
            // An empty name falls back to the oabusyname value and an empty username (below) to
            // oabusyusername, both read through Common.GetCookie. Callers may therefore pass an
            // empty string and let the request's values be used.
            if ((run_in_name) == "") { run_in_name = Common.GetCookie("oabusyname"); }
            if (stock_list_other_in_info1_cs_array.Length >= 2) { run_in_username = (stock_list_other_in_info1_cs_array[1] ?? ""); }
            if ((run_in_username) == "") { run_in_username = Common.GetCookie("oabusyusername"); }

            //仓库信息
            string warehouse_name = "";
            string warehouse_location = "";
            string run_in_operating_center_inner_id = "";
            // Looks up the target warehouse by its sid. all_name becomes the warehouse name stored
            // on the detail and batch rows, and all_code yields the operating centre. When no
            // allocation row matches, all three stay empty, and the summary, running and detail
            // rows are written with an empty operating centre id.
            string sql_cs1 = "select all_name,all_code from scm_stock_allocation where sid='" + warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs1, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            // The null and row-count test guards the Rows[0] access; without a row, nothing below
            // overwrites the empty defaults.
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                warehouse_name = getTable.Rows[0]["all_name"].ToString();
                warehouse_location = getTable.Rows[0]["all_code"].ToString();
                // The operating centre id is the result of Common.Right(Common.Left(all_code, 9),
                // 6) passed through Common.ZeroFormat. Every method in the class uses this same
                // derivation, so totals always land on the centre the warehouse belongs to rather
                // than on a value the caller sent.
                run_in_operating_center_inner_id = Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6));
            }

            //库存中没有本物料则先插入库存记录
            mydbconn.ExecSQL("IF NOT EXISTS (select id from scm_product_stock where operating_center_inner_id='" + run_in_operating_center_inner_id + "' and product_code='" + product_code + "') insert into scm_product_stock (operating_center_inner_id,product_code,product_name,able_quantity,sum_quantity,input_time,inputor) values ('" + run_in_operating_center_inner_id + "','" + product_code + "','" + product_name + "',0,0,getdate(),'" + run_in_name + "');");

            //入库流水记录
            string running_sql = "";

            // The batch first reads sum_quantity into @begin_quantity. It then inserts the running
            // entry with running_type '1' and end_quantity = begin + quantity, before the UPDATE
            // further on raises the total. Moving the UPDATE first would record the new total as
            // the beginning balance. Example: total 40 and quantity 15 give begin 40 and end 55,
            // and afterwards sum_quantity and able_quantity have each grown by 15.
            running_sql = running_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_in_operating_center_inner_id + "' and product_code='" + product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,order_code,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,order_sn,row_sn,running_remark,database_table,order_sub_id,in_price,produce_time,running_weight,sign_flag,attributes_info,supplier) values ('" + run_in_operating_center_inner_id + "','" + warehouse_inner_id + "','" + in_stock_order_type + "','" + order_id + "','" + running_batch_no + "','" + product_code + "','1','" + in_stock_quantity + "',getdate(),'" + run_in_username + "','" + run_in_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)+(" + in_stock_quantity + "),'" + running_stock_width + "','" + running_stock_length + "','" + running_quality_status + "','" + running_roll_no + "','" + running_split_roll_no + "','" + in_order_sn + "','" + in_row_sn + "','" + in_running_remark + "','" + in_database_table + "','" + in_order_sub_id + "','" + in_stock_price + "','" + running_produce_time + "','" + in_stock_weight + "','" + running_sign_flag + "','" + attributes_info + "','" + supplier_name + "');";
            //库存明细
            running_sql = running_sql + "insert into scm_product_stock_list (operating_center_inner_id,warehouse_location,warehouse_inner_id,product_code,product_name,produce_time,enter_warehouse_time,quantity,soruce,input_time,inputor,batch_no,roll_no,split_roll_no,stock_width,stock_length,quality_status,stock_price,stock_weight,attributes_info,supplier_code,supplier_name) values ('" + run_in_operating_center_inner_id + "','" + warehouse_name + "','" + warehouse_inner_id + "','" + product_code + "','" + product_name + "','" + running_produce_time + "',getdate(),(" + in_stock_quantity + "),'" + order_id + "',getdate(),'" + run_in_name + "','" + running_batch_no + "','" + running_roll_no + "','" + running_split_roll_no + "','" + running_stock_width + "','" + running_stock_length + "','" + running_quality_status + "','" + in_stock_price + "','" + in_stock_weight + "','" + attributes_info + "','" + supplier_code + "','" + supplier_name + "');";
            //单品
            running_sql = running_sql + "update scm_product_stock set able_quantity=isnull(able_quantity,0)+(" + in_stock_quantity + "),sum_quantity=isnull(sum_quantity,0)+(" + in_stock_quantity + "),edit_time=getdate(),editor='" + run_in_name + "' where operating_center_inner_id='" + run_in_operating_center_inner_id + "' and product_code='" + product_code + "';";
            //批号档案
            running_sql = running_sql + "IF EXISTS (select id from scm_product_batch_no_inf where product_code='" + product_code + "' and batch_no='" + running_batch_no + "' and roll_no='" + running_roll_no + "' and split_roll_no='" + running_split_roll_no + "') update scm_product_batch_no_inf set produce_time='" + running_produce_time + "',warehouse_inner_id='" + warehouse_inner_id + "',warehouse_location='" + warehouse_name + "',producer_supplier_code='" + supplier_code + "',producer_supplier='" + supplier_name + "',edit_time=getdate(),editor='" + run_in_username + "',editor_name='" + run_in_name + "',quality_status='" + running_quality_status + "',other_remark1='" + attributes_info + "' where product_code='" + product_code + "' and batch_no='" + running_batch_no + "' and roll_no='" + running_roll_no + "' and split_roll_no='" + running_split_roll_no + "' ELSE insert into scm_product_batch_no_inf (batch_no,roll_no,split_roll_no,product_sort,product_code,product_name,produce_time,into_stock_type,into_stock_order_id,warehouse_inner_id,warehouse_location,enter_warehouse_time,producer_supplier_code,producer_supplier,reference_price,quantity,input_time,inputor,inputor_name,quality_status,other_remark1,quantity_weight) values ('" + running_batch_no + "','" + running_roll_no + "','" + running_split_roll_no + "','','" + product_code + "','" + product_name + "','" + running_produce_time + "','" + in_database_table + "','" + order_id + "','" + warehouse_inner_id + "','" + warehouse_name + "',getdate(),'" + supplier_code + "','" + supplier_name + "','" + in_stock_price + "','" + in_stock_quantity + "',getdate(),'" + run_in_username + "','" + run_in_name + "','" + running_quality_status + "','" + attributes_info + "','" + in_stock_weight + "');";

            // One ExecSQL call runs the running entry, the new detail row, the summary update and
            // the batch-record upsert. The summary row inserted just before gives the UPDATE a row
            // to change. The batch record is matched on product, batch, roll and split roll: an
            // existing one gets the new warehouse, date, supplier and status, otherwise one is
            // created with this quantity and weight.
            mydbconn.ExecSQL(running_sql);

            // Always 0; the ExecSQL results are never inspected.
            return run_return_value;
        }
        #endregion

        #region 物料批量出库函数SCcs
        //物料按库存明细ID批量出库函数
        public int erp_stock_running_out_sent_id(string stock_list_out_sent_id_info_cs, string stock_list_out_order_info_cs, string stock_list_other_out_info1_cs, string stock_list_other_out_info2_cs, string stock_list_other_out_info3_cs)
        {
            // Like the inbound batch, returns 0 on every path and reports bad input through
            // Common.AlertEnd.
            int run_return_value = 0;
            if ((stock_list_out_sent_id_info_cs + "CS") == "CS")
            {
                Common.AlertEnd("[LZQ230324003]未传入物料出库明细信息NET！");
            }
            // The order string is required because its first two fields, the outbound flag and the
            // order id, are read below without length checks.
            if ((stock_list_out_order_info_cs + "CS") == "CS")
            {
                Common.AlertEnd("[LZQ230324004]未传入物料出库订单信息NET！");
            }

            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;

            // Same layout as the inbound order string, except that field 0 is the outbound flag.
            // It is compared with "1" further down to decide which summary column is reduced.
            string[] stock_list_out_order_info_cs_array = stock_list_out_order_info_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            //出库标志
            string post_flag = (stock_list_out_order_info_cs_array[0] ?? "");
            //出库单号
            string order_id = (stock_list_out_order_info_cs_array[1] ?? "");
            string in_order_sub_id = "0";
            // Sub id, document number and row number are copied to every running entry this call
            // writes, so all picks of one request share them.
            if (stock_list_out_order_info_cs_array.Length >= 3) { in_order_sub_id = Common.ZeroFormat(stock_list_out_order_info_cs_array[2] ?? ""); }
            string in_order_sn = "";
            if (stock_list_out_order_info_cs_array.Length >= 4) { in_order_sn = (stock_list_out_order_info_cs_array[3] ?? ""); }
            string in_row_sn = "";
            if (stock_list_out_order_info_cs_array.Length >= 5) { in_row_sn = (stock_list_out_order_info_cs_array[4] ?? ""); }
            //出库订单类型
            string out_stock_order_type = "";
            if (stock_list_out_order_info_cs_array.Length >= 6) { out_stock_order_type = (stock_list_out_order_info_cs_array[5] ?? ""); }
            //单据数据表
            string out_database_table = "";
            // The source table name goes to database_table on each running entry; outbound never
            // creates batch records, so it is used nowhere else.
            if (stock_list_out_order_info_cs_array.Length >= 7) { out_database_table = (stock_list_out_order_info_cs_array[6] ?? ""); }
            //流水备注
            string out_remark = "";
            // The remark starts from field 7. For each picked row it gets that row's stock-list id
            // appended before being written.
            if (stock_list_out_order_info_cs_array.Length >= 8) { out_remark = (stock_list_out_order_info_cs_array[7] ?? ""); }

            //记录流水需要使用人ID与姓名
            string[] stock_list_other_out_info1_cs_array = stock_list_other_out_info1_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            string run_out_name = "";
            string run_out_username = "";
            // Operator name and username come from the third argument and fall back to the request
            // values exactly as in the inbound method.
            if (stock_list_other_out_info1_cs_array.Length >= 1) { run_out_name = (stock_list_other_out_info1_cs_array[0] ?? ""); }
            if ((run_out_name) == "") { run_out_name = Common.GetCookie("oabusyname"); }
            if (stock_list_other_out_info1_cs_array.Length >= 2) { run_out_username = (stock_list_other_out_info1_cs_array[1] ?? ""); }
            if ((run_out_username) == "") { run_out_username = Common.GetCookie("oabusyusername"); }

            //过滤掉所有空格
            stock_list_out_sent_id_info_cs = stock_list_out_sent_id_info_cs.Replace(" ", "");
            //移除首尾逗号
            if (Common.Left(stock_list_out_sent_id_info_cs, 1) == ",") { stock_list_out_sent_id_info_cs = Common.Right(stock_list_out_sent_id_info_cs, stock_list_out_sent_id_info_cs.Length - 1); }
            // After all spaces are removed and one leading comma dropped, one trailing comma is
            // dropped here too. ",5:3,7:2," thus reduces to "5:3,7:2", and Split yields exactly
            // two entries.
            if (Common.Right(stock_list_out_sent_id_info_cs, 1) == ",") { stock_list_out_sent_id_info_cs = Common.Left(stock_list_out_sent_id_info_cs, stock_list_out_sent_id_info_cs.Length - 1); }

            // Each comma-separated entry is processed fully (read the row, write its movement,
            // update its batch record) before the next one starts. A later entry for the same id
            // therefore sees the quantity the earlier one left behind.
            string[] stock_list_id_array = stock_list_out_sent_id_info_cs.Split(new char[] { ',' });

            foreach (string stock_list_id in stock_list_id_array)
            {
                //出库明细ID摘要
                string stock_list_info = stock_list_id;
                // Entry fields are colon-separated: 0 detail-row id, 1 quantity, 3 alternative
                // quantity, 4 FIFO flag, 5 weight. Field 2 is not read.
                string[] stock_list_info_array = stock_list_info.Split(new string[] { ":" }, StringSplitOptions.None);
                string list_stock_list_id = (stock_list_info_array[0] ?? "");

                string list_quantity = "";
                // A bare id with no quantity leaves list_quantity empty, and the check below
                // reports it. When the field exists, Common.ZeroFormat normalises it.
                if (stock_list_info_array.Length >= 2) { list_quantity = Common.ZeroFormat(stock_list_info_array[1] ?? ""); }
                if ((list_quantity + "CS") == "CS")
                {
                    Common.AlertEnd(list_stock_list_id + "库存明细ID出库数量禁止为空，不传入请录入0");
                }
                string is_fifo = "0";
                if (stock_list_info_array.Length >= 5) { is_fifo = (stock_list_info_array[4] ?? ""); }

                // When field 4 equals "1", the alternative quantity in field 3 replaces field 1.
                // Example: "12:5:x:8:1:2.5" takes 8 units and weight 2.5 from row 12 instead of 5
                // units.
                if ((is_fifo) == "1" && (stock_list_info_array.Length >= 4))
                {
                    list_quantity = Common.ZeroFormat(stock_list_info_array[3] ?? "");
                }
                string list_stock_weight = "0";
                // Weight defaults to "0" when the entry has fewer than six fields, so a partial
                // pick then leaves the row's stock_weight and the batch record's outbound weight
                // unchanged.
                if (stock_list_info_array.Length >= 6) { list_stock_weight = Common.ZeroFormat(stock_list_info_array[5] ?? ""); }

                // Reads the detail row by id. An id that matches nothing skips the entry silently:
                // no running entry, no summary change and no error.
                string sql_cs1 = "select id,quantity,product_code,product_name,stock_weight,stock_price, operating_center_inner_id,warehouse_inner_id,batch_no,roll_no,split_roll_no,stock_width,stock_length,quality_status,produce_time,attributes_info,supplier_code,supplier_name,sign_flag from scm_product_stock_list where id = '" + list_stock_list_id + "'";
                cmdTemp = mydbconn.GetDataSet(sql_cs1, "operationTable");
                getTable = cmdTemp.Tables["operationTable"];
                if ((getTable != null && getTable.Rows.Count > 0))
                {
                    for (int i = 0; i <= getTable.Rows.Count - 1; i ++)
                    {
                        // Every numeric column passes through Common.ZeroFormat because it is
                        // concatenated back into the SQL text and compared in arithmetic below.
                        string running_stock_list_id = Common.ZeroFormat(getTable.Rows[i]["id"].ToString());
                        string running_stock_list_quantity = Common.ZeroFormat(getTable.Rows[i]["quantity"].ToString());
                        string running_product_code = getTable.Rows[i]["product_code"].ToString();
                        string running_product_name = getTable.Rows[i]["product_name"].ToString();
                        string running_stock_weight = Common.ZeroFormat(getTable.Rows[i]["stock_weight"].ToString());
                        string running_stock_price = Common.ZeroFormat(getTable.Rows[i]["stock_price"].ToString());
                        // The row's stored operating centre is only a fallback; it is replaced
                        // below when the warehouse allocation is found.
                        string running_operating_center_inner_id = Common.ZeroFormat(getTable.Rows[i]["operating_center_inner_id"].ToString());
                        string running_warehouse_inner_id = Common.ZeroFormat(getTable.Rows[i]["warehouse_inner_id"].ToString());
                        string running_batch_no = getTable.Rows[i]["batch_no"].ToString();
                        string running_roll_no = Common.ZeroFormat(getTable.Rows[i]["roll_no"].ToString());
                        string running_split_roll_no = Common.ZeroFormat(getTable.Rows[i]["split_roll_no"].ToString());
                        string running_stock_width = Common.ZeroFormat(getTable.Rows[i]["stock_width"].ToString());
                        string running_stock_length = Common.ZeroFormat(getTable.Rows[i]["stock_length"].ToString());
                        string running_quality_status = Common.ZeroFormat(getTable.Rows[i]["quality_status"].ToString());
                        string running_produce_time = getTable.Rows[i]["produce_time"].ToString();
                        string running_attributes_info = getTable.Rows[i]["attributes_info"].ToString();
                        //物料供应商信息
                        string supplier_name = getTable.Rows[i]["supplier_name"].ToString();
                        // The sign flag is copied from the detail row into the running entry,
                        // preserving whatever the inbound path or other code stored on it.
                        string running_sign_flag = Common.ZeroFormat(getTable.Rows[i]["sign_flag"].ToString());
                        //仓库信息
                        string warehouse_location = "";

                        // Re-derives the operating centre from the row's warehouse allocation, so
                        // the summary row reduced is the same one the inbound path increased for
                        // that warehouse.
                        string sql_cs2 = "select all_name,all_code from scm_stock_allocation where sid='" + running_warehouse_inner_id + "'";
                        DataSet warehouseTemp = mydbconn.GetDataSet(sql_cs2, "warehouseTable");
                        DataTable warehouseTable = warehouseTemp.Tables["warehouseTable"];
                        if ((warehouseTable != null && warehouseTable.Rows.Count > 0))
                        {
                            warehouse_location = warehouseTable.Rows[0]["all_code"].ToString();
                            // Same substring rule as the inbound path. When the allocation row is
                            // missing, the row's own operating_center_inner_id remains in use.
                            running_operating_center_inner_id = Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6));
                        }
                        //自动构建库存数据
                        mydbconn.ExecSQL("IF NOT EXISTS (select id from scm_product_stock where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "') insert into scm_product_stock (operating_center_inner_id,product_code,product_name,able_quantity,sum_quantity,input_time,inputor) values ('" + running_operating_center_inner_id + "','" + running_product_code + "','" + running_product_name + "',0,0,getdate(),'" + run_out_name + "');");

                        string running_list_sql = "";
                        // The remark gets "出库ID：" plus the row id, joined with "。" when the remark
                        // already has text, so the running entry names the detail row it came
                        // from.
                        if ((out_remark + "CS") == "CS") { out_remark = out_remark + "出库ID：" + running_stock_list_id; } else { out_remark = out_remark + "。出库ID：" + running_stock_list_id; }

                        //全部出库则删除库存明细记录，部分出库则修改库存明细数量与重量
                        if ((Convert.ToDecimal(running_stock_list_quantity) - Convert.ToDecimal(list_quantity)) == 0)
                        {
                            // Taking exactly the row's quantity empties it. The row's stored
                            // weight replaces the requested weight, so the batch record later
                            // counts all remaining weight as shipped, and the detail row is
                            // deleted rather than left at zero.
                            list_stock_weight = running_stock_weight;
                            // The running entry uses running_type '0' and the row's full quantity,
                            // with end_quantity = begin − quantity. Example: total 40 and a row of
                            // 12 give begin 40 and end 28. The out_price column is filled from the
                            // row's stock_price.
                            running_list_sql = running_list_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,order_code,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,order_sn,row_sn,running_remark,database_table,order_sub_id,out_price,produce_time,running_weight,sign_flag,attributes_info,supplier) values ('" + running_operating_center_inner_id + "','" + running_warehouse_inner_id + "','" + out_stock_order_type + "','" + order_id + "','" + running_batch_no + "','" + running_product_code + "','0','" + running_stock_list_quantity + "',getdate(),'" + run_out_username + "','" + run_out_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + running_stock_list_quantity + "),'" + running_stock_width + "','" + running_stock_length + "','" + running_quality_status + "','" + running_roll_no + "','" + running_split_roll_no + "','" + in_order_sn + "','" + in_row_sn + "','" + out_remark + "','" + out_database_table + "','" + in_order_sub_id + "','" + running_stock_price + "','" + running_produce_time + "','" + list_stock_weight + "','" + running_sign_flag + "','" + running_attributes_info + "','" + supplier_name + "');";
                            //删除库存明细数据
                            running_list_sql = running_list_sql + "delete from scm_product_stock_list where id='" + running_stock_list_id + "';";
                        }
                        else
                        {
                            // Any other difference takes the partial path, including a request
                            // larger than the row holds. The running entry records the requested
                            // quantity, and the detail row is reduced by it, so 15 requested
                            // against a row of 10 leaves quantity −5. erp_stock_check_sent_list is
                            // the method that tests sufficiency beforehand.
                            running_list_sql = running_list_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,order_code,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,order_sn,row_sn,running_remark,database_table,order_sub_id,out_price,produce_time,running_weight,sign_flag,attributes_info,supplier) values ('" + running_operating_center_inner_id + "','" + running_warehouse_inner_id + "','" + out_stock_order_type + "','" + order_id + "','" + running_batch_no + "','" + running_product_code + "','0','" + list_quantity + "',getdate(),'" + run_out_username + "','" + run_out_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + list_quantity + "),'" + running_stock_width + "','" + running_stock_length + "','" + running_quality_status + "','" + running_roll_no + "','" + running_split_roll_no + "','" + in_order_sn + "','" + in_row_sn + "','" + out_remark + "','" + out_database_table + "','" + in_order_sub_id + "','" + running_stock_price + "','" + running_produce_time + "','" + list_stock_weight + "','" + running_sign_flag + "','" + running_attributes_info + "','" + supplier_name + "');";
                            //减库存明细
                            running_list_sql = running_list_sql + "update scm_product_stock_list set quantity=isnull(quantity,0)-(" + list_quantity + "),stock_weight=isnull(stock_weight,0)-(" + list_stock_weight + "),edit_time=getdate(),editor='" + run_out_name + "' where id='" + running_stock_list_id + "';";
                        }

                        //根据出库标志分支减库存
                        if (post_flag == "1")
                        {
                            // With the outbound flag "1", the reduction comes out of out_quantity,
                            // the same column the single-row methods reduce when is_sale is
                            // non-zero. Otherwise able_quantity drops. sum_quantity drops in both
                            // cases, matching the end balance written to the running entry.
                            running_list_sql = running_list_sql + "update scm_product_stock set out_quantity=isnull(out_quantity,0)-(" + list_quantity + "),sum_quantity=isnull(sum_quantity,0)-(" + list_quantity + "),edit_time=getdate(),editor='" + run_out_name + "' where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "';";
                        }
                        else
                        {
                            //批量普通出库
                            running_list_sql = running_list_sql + "update scm_product_stock set able_quantity=isnull(able_quantity,0)-(" + list_quantity + "),sum_quantity=isnull(sum_quantity,0)-(" + list_quantity + "),edit_time=getdate(),editor='" + run_out_name + "' where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "';";
                        }

                        // Runs the running entry, the detail change and the summary update in one
                        // call. The batch-record update follows as a separate call.
                        mydbconn.ExecSQL(running_list_sql);

                        //批号管理数据更新
                        string batch_sql = "IF EXISTS (select id from scm_product_batch_no_inf where product_code='" + running_product_code + "' and batch_no='" + running_batch_no + "' and roll_no='" + running_roll_no + "' and split_roll_no='" + running_split_roll_no + "') update scm_product_batch_no_inf set out_stock_flag=1,out_stock_quantity=isnull(out_stock_quantity,0)+(" + list_quantity + "),out_stock_quantity_weight=isnull(out_stock_quantity_weight,0)+(" + list_stock_weight + "),edit_time=getdate(),editor='" + run_out_username + "',editor_name='" + run_out_name + "',last_out_stock_time=getdate(),last_out_stock_username='" + run_out_username + "',last_out_stock_name='" + run_out_name + "' where product_code='" + running_product_code + "' and batch_no='" + running_batch_no + "' and roll_no='" + running_roll_no + "' and split_roll_no='" + running_split_roll_no + "';";
                        // Outbound only updates batch records and never creates them.
                        // out_stock_quantity and its weight grow by this pick, and the last-out
                        // stamps are refreshed. If no record exists for this product, batch, roll
                        // and split roll, nothing happens.
                        mydbconn.ExecSQL(batch_sql);
                    }
                }
            }

            // Returns 0 even when some entries matched no detail row.
            return run_return_value;
        }
        #endregion

        #region 物料批量出库函数FIFOcs
        //物料按先进先出批量出库函数
        public int erp_stock_running_out_fifo(string stock_list_out_stock_info_cs, string stock_list_out_order_info_cs, string stock_list_other_out_info1_cs, string stock_list_other_out_info2_cs, string stock_list_other_out_info3_cs)
        {
            // Returns 0 on every path; input problems are reported through Common.AlertEnd.
            int run_return_value = 0;
            if ((stock_list_out_stock_info_cs + "CS") == "CS")
            {
                Common.AlertEnd("[LZQ230324001]未传入物料出库明细信息NET-fifo！");
            }
            if ((stock_list_out_order_info_cs + "CS") == "CS")
            {
                Common.AlertEnd("[LZQ230324002]未传入物料出库订单信息NET-fifo！");
            }

            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;

            //不允许出库的质量状态
            string incepted_status = "";

            //查询系统配置的不良品状态组
            string sql_cs = "select info_content_0 from all_around_information where interid='100211'";
            // Reads the configured list of quality statuses that must not be shipped. It is
            // applied only when the caller gives no explicit status.
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                incepted_status = getTable.Rows[0]["info_content_0"].ToString();
                // Doubled commas are collapsed, and one leading and one trailing comma trimmed.
                // ",3,,5," thus becomes "3,5", which is later placed inside a SQL NOT IN list.
                incepted_status = incepted_status.Replace(",,", ",");
                if ((incepted_status + "CS") != "CS")
                {
                    //移除首尾逗号
                    if (Common.Left(incepted_status, 1) == ",") { incepted_status = Common.Right(incepted_status, incepted_status.Length - 1); }
                    if (Common.Right(incepted_status, 1) == ",") { incepted_status = Common.Left(incepted_status, incepted_status.Length - 1); }
                }
            }

            //订单变量
            string[] stock_list_out_order_info_cs_array = stock_list_out_order_info_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            // Field 0 of the order string is the outbound flag; "1" later reduces out_quantity
            // instead of able_quantity.
            string post_flag = (stock_list_out_order_info_cs_array[0] ?? "");
            //出库单号
            string order_id = (stock_list_out_order_info_cs_array[1] ?? "");
            //出库订单子ID
            string in_order_sub_id = "0";
            // Sub id, document number, row number, type, table and remark are copied unchanged to
            // every running entry this pick writes.
            if (stock_list_out_order_info_cs_array.Length >= 3) { in_order_sub_id = Common.ZeroFormat(stock_list_out_order_info_cs_array[2] ?? ""); }
            //单据编号
            string in_order_sn = "";
            if (stock_list_out_order_info_cs_array.Length >= 4) { in_order_sn = (stock_list_out_order_info_cs_array[3] ?? ""); }
            //行号
            string in_row_sn = "";
            if (stock_list_out_order_info_cs_array.Length >= 5) { in_row_sn = (stock_list_out_order_info_cs_array[4] ?? ""); }
            //出库订单类型
            string out_stock_order_type = "";
            if (stock_list_out_order_info_cs_array.Length >= 6) { out_stock_order_type = (stock_list_out_order_info_cs_array[5] ?? ""); }
            //单据数据表
            string out_database_table = "";
            if (stock_list_out_order_info_cs_array.Length >= 7) { out_database_table = (stock_list_out_order_info_cs_array[6] ?? ""); }
            //流水备注
            string out_running_remark = "";
            if (stock_list_out_order_info_cs_array.Length >= 8) { out_running_remark = (stock_list_out_order_info_cs_array[7] ?? ""); }

            //记录流水需要使用人ID与姓名
            string[] stock_list_other_out_info1_cs_array = stock_list_other_out_info1_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            string run_out_name = "";
            string run_out_username = "";
            // Both fields are read before the fallbacks, with the same outcome as the other batch
            // methods: an empty name or username is replaced by the request value.
            if (stock_list_other_out_info1_cs_array.Length >= 1) { run_out_name = (stock_list_other_out_info1_cs_array[0] ?? ""); }
            if (stock_list_other_out_info1_cs_array.Length >= 2) { run_out_username = (stock_list_other_out_info1_cs_array[1] ?? ""); }
            if ((run_out_name) == "") { run_out_name = Common.GetCookie("oabusyname"); }
            if ((run_out_username) == "") { run_out_username = Common.GetCookie("oabusyusername"); }

            //物料变量
            string[] stock_list_out_stock_info_cs_array = stock_list_out_stock_info_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            // Material fields, "&|&"-separated: 0 filter flag, 1 product code, 2 quantity, 3
            // allocation-code prefix, 4 width, 5 batch, 6 quality status, 8 length, 9 roll, 10
            // split roll, 11 weight. Field 7 is not read. Indexes 0 and 1 are read without length
            // checks.
            string is_fifo = (stock_list_out_stock_info_cs_array[0] ?? "");
            string product_code = (stock_list_out_stock_info_cs_array[1] ?? "");
            string out_stock_quantity = "";
            if (stock_list_out_stock_info_cs_array.Length >= 3) { out_stock_quantity = Common.ZeroFormat(stock_list_out_stock_info_cs_array[2] ?? ""); }
            // Compared with "" directly rather than with the CS idiom. Because ZeroFormat has
            // already run, the message fires when the third field is absent.
            if ((out_stock_quantity) == "")
            {
                Common.AlertEnd(product_code + "物料出库数量禁止为空，不传入请录入0");
            }
            string out_allocation_quantity = "";
            if (stock_list_out_stock_info_cs_array.Length >= 4) { out_allocation_quantity = (stock_list_out_stock_info_cs_array[3] ?? ""); }
            // The allocation prefix is mandatory. Stock is matched with LIKE prefix%, so a shorter
            // prefix widens the search to every allocation whose code starts with it.
            if ((out_allocation_quantity) == "")
            {
                Common.AlertEnd(product_code + "物料出库仓库禁止为空，不传入请录入00_100000");
            }
            //标志为1时按以下条件筛选库存
            string running_width = "";
            // Width, batch, length, roll and split roll become filters only when field 0 is
            // exactly "1". Otherwise they stay empty, and every detail row of the product under
            // the prefix is eligible.
            if ((is_fifo + "CS") == "1CS" && stock_list_out_stock_info_cs_array.Length >= 5) { running_width = (stock_list_out_stock_info_cs_array[4] ?? ""); }
            string running_batch_no = "";
            if ((is_fifo + "CS") == "1CS" && stock_list_out_stock_info_cs_array.Length >= 6) { running_batch_no = (stock_list_out_stock_info_cs_array[5] ?? ""); }
            string running_quality_status = "";
            // Quality status is read regardless of the flag. When present, it overrides the
            // configured exclusion list.
            if (stock_list_out_stock_info_cs_array.Length >= 7) { running_quality_status = (stock_list_out_stock_info_cs_array[6] ?? ""); }
            //长度也可作为出库条件
            string running_location = "";
            if ((is_fifo + "CS") == "1CS" && stock_list_out_stock_info_cs_array.Length >= 9) { running_location = ((stock_list_out_stock_info_cs_array[8] ?? "")); }
            string running_roll_no = "";
            if ((is_fifo + "CS") == "1CS" && stock_list_out_stock_info_cs_array.Length >= 10) { running_roll_no = (stock_list_out_stock_info_cs_array[9] ?? ""); }
            string running_split_roll_no = "";
            if ((is_fifo + "CS") == "1CS" && stock_list_out_stock_info_cs_array.Length >= 11) { running_split_roll_no = (stock_list_out_stock_info_cs_array[10] ?? ""); }
            //商品重量
            string out_product_weight = "0";
            // Requested weight defaults to 0. It is consumed row by row alongside quantity, as
            // traced in the loop below.
            if (stock_list_out_stock_info_cs_array.Length >= 12) { out_product_weight = Common.ZeroFormat(stock_list_out_stock_info_cs_array[11] ?? ""); }

            // Convert.ToDecimal throws FormatException if the normalised text is not a number; the
            // weight goes through the same conversion.
            decimal info_stock_quantity = Convert.ToDecimal(out_stock_quantity);
            decimal products_stock_weight = Convert.ToDecimal(out_product_weight);
            // Zero or negative quantities skip the whole pick, so nothing is written and 0 is
            // returned.
            if (info_stock_quantity > 0)
            {
                // Candidates are the product's detail rows with quantity above zero whose
                // warehouse allocation code starts with the prefix. Because the WHERE tests
                // all_code, rows without an allocation match are dropped despite the LEFT JOIN.
                string running_list_sql = "select scm_product_stock_list.id,scm_product_stock_list.quantity,scm_product_stock_list.product_code,scm_product_stock_list.product_name,scm_product_stock_list.stock_weight,scm_product_stock_list.stock_price,scm_product_stock_list.warehouse_inner_id,scm_product_stock_list.batch_no,scm_product_stock_list.roll_no,scm_product_stock_list.split_roll_no,scm_product_stock_list.stock_width,scm_product_stock_list.stock_length,scm_product_stock_list.quality_status,scm_product_stock_list.produce_time,scm_product_stock_list.attributes_info,scm_product_stock_list.supplier_code,scm_product_stock_list.supplier_name,scm_product_stock_list.sign_flag from scm_product_stock_list LEFT OUTER JOIN scm_stock_allocation ON scm_product_stock_list.warehouse_inner_id = scm_stock_allocation.sid where scm_product_stock_list.quantity>0 and scm_stock_allocation.all_code like '" + out_allocation_quantity + "%' and scm_product_stock_list.product_code='" + product_code + "'";
                // Each optional filter is appended only when non-empty. Width and length are
                // normalised with ZeroFormat so they compare with the values the inbound path
                // stored.
                if ((running_batch_no + "CS") != "CS") { running_list_sql = running_list_sql + " and scm_product_stock_list.batch_no='" + running_batch_no + "'"; }
                if ((running_width + "CS") != "CS") { running_list_sql = running_list_sql + " and scm_product_stock_list.stock_width='" + Common.ZeroFormat(running_width) + "'"; }
                if ((running_location + "CS") != "CS") { running_list_sql = running_list_sql + " and scm_product_stock_list.stock_length='" + Common.ZeroFormat(running_location) + "'"; }
                if ((running_roll_no + "CS") != "CS") { running_list_sql = running_list_sql + " and scm_product_stock_list.roll_no='" + running_roll_no + "'"; }
                if ((running_split_roll_no + "CS") != "CS") { running_list_sql = running_list_sql + " and scm_product_stock_list.split_roll_no='" + running_split_roll_no + "'"; }
                //出合格库存
                if ((running_quality_status + "CS") != "CS")
                {
                    // An explicit status selects rows with that status only.
                    running_list_sql = running_list_sql + " and scm_product_stock_list.quality_status='" + Common.ZeroFormat(running_quality_status) + "'";
                } else if ((incepted_status + "CS") != "CS")
                {
                    // Without an explicit status, rows whose status is in the configured list are
                    // excluded. The list text is inserted as is, so "3,5" gives quality_status not
                    // in (3,5).
                    running_list_sql = running_list_sql + " and scm_product_stock_list.quality_status not in (" + incepted_status + ")";
                }
                // Oldest production date first is what makes this first-in-first-out. Rows sharing
                // a date come back in whatever order the server chooses.
                running_list_sql = running_list_sql + " order by scm_product_stock_list.produce_time asc";
                cmdTemp = mydbconn.GetDataSet(running_list_sql, "operationTable");
                getTable = cmdTemp.Tables["operationTable"];
                if ((getTable != null && getTable.Rows.Count > 0))
                {
                    // Example: 15 units weighing 30 requested, with rows A (10 units, weight 18)
                    // and B (8 units, weight 20) in date order. A is smaller than the remainder,
                    // so it leaves whole and is deleted, leaving 5 units and 12 weight. B covers
                    // that, so it is reduced by 5 units and 12 weight, keeping 3 and 8.
                    for (int i = 0; i <= getTable.Rows.Count - 1; i ++)
                    {
                        string running_stock_list_id = Common.ZeroFormat(getTable.Rows[i]["id"].ToString());
                        string running_stock_list_quantity = Common.ZeroFormat(getTable.Rows[i]["quantity"].ToString());
                        string running_product_code = getTable.Rows[i]["product_code"].ToString();
                        string running_product_name = getTable.Rows[i]["product_name"].ToString();
                        string running_stock_weight = Common.ZeroFormat(getTable.Rows[i]["stock_weight"].ToString());
                        string running_stock_price = Common.ZeroFormat(getTable.Rows[i]["stock_price"].ToString());
                        string running_warehouse_inner_id = Common.ZeroFormat(getTable.Rows[i]["warehouse_inner_id"].ToString());
                        string list_batch_no = getTable.Rows[i]["batch_no"].ToString();
                        string list_roll_no = Common.ZeroFormat(getTable.Rows[i]["roll_no"].ToString());
                        string list_split_roll_no = Common.ZeroFormat(getTable.Rows[i]["split_roll_no"].ToString());
                        string running_stock_width = Common.ZeroFormat(getTable.Rows[i]["stock_width"].ToString());
                        string running_stock_length = Common.ZeroFormat(getTable.Rows[i]["stock_length"].ToString());
                        string list_quality_status = Common.ZeroFormat(getTable.Rows[i]["quality_status"].ToString());
                        string running_produce_time = getTable.Rows[i]["produce_time"].ToString();
                        string running_attributes_info = getTable.Rows[i]["attributes_info"].ToString();
                        //物料供应商信息
                        string supplier_name = getTable.Rows[i]["supplier_name"].ToString();
                        string running_sign_flag = Common.ZeroFormat(getTable.Rows[i]["sign_flag"].ToString());
                        //仓库信息
                        string warehouse_location = "";
                        // Starts empty here, so a row whose warehouse has no allocation entry is
                        // booked against an empty operating centre. The by-ID method keeps the
                        // row's stored centre in that case.
                        string running_operating_center_inner_id = "";

                        sql_cs = "select all_name,all_code from scm_stock_allocation where sid='" + running_warehouse_inner_id + "'";
                        DataSet warehouseTemp = mydbconn.GetDataSet(sql_cs, "warehouseTable");
                        DataTable warehouseTable = warehouseTemp.Tables["warehouseTable"];
                        if ((warehouseTable != null && warehouseTable.Rows.Count > 0))
                        {
                            warehouse_location = warehouseTable.Rows[0]["all_code"].ToString();
                            running_operating_center_inner_id = Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6));
                        }
                        //自动构建库存数据
                        mydbconn.ExecSQL("IF NOT EXISTS (select id from scm_product_stock where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "') insert into scm_product_stock (operating_center_inner_id,product_code,product_name,able_quantity,sum_quantity,input_time,inputor) values ('" + running_operating_center_inner_id + "','" + running_product_code + "','" + running_product_name + "',0,0,getdate(),'" + run_out_name + "');");

                        // Once the request is covered, later rows fail this test and are left
                        // untouched. The allocation lookup and summary-row insert above still run
                        // for each of them.
                        if (info_stock_quantity > 0)
                        {
                            running_list_sql = "";
                            decimal running_out_quantity = 0;
                            decimal running_out_weight = 0;
                            //本条库存足够则出库后结束，不足则整条出库后继续下一条
                            if ((Convert.ToDecimal(running_stock_list_quantity) - info_stock_quantity) >= 0)
                            {
                                // Exact cover: the whole row and its stored weight go out, and the
                                // row is deleted.
                                if ((Convert.ToDecimal(running_stock_list_quantity) - info_stock_quantity) == 0)
                                {
                                    running_out_quantity = Convert.ToDecimal(running_stock_list_quantity);
                                    running_out_weight = Convert.ToDecimal(running_stock_weight);
                                    running_list_sql = running_list_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,order_code,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,order_sn,row_sn,running_remark,database_table,order_sub_id,out_price,produce_time,running_weight,sign_flag,attributes_info,supplier) values ('" + running_operating_center_inner_id + "','" + running_warehouse_inner_id + "','" + out_stock_order_type + "','" + order_id + "','" + list_batch_no + "','" + running_product_code + "','0','" + running_out_quantity + "',getdate(),'" + run_out_username + "','" + run_out_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + running_out_quantity + "),'" + running_stock_width + "','" + running_stock_length + "','" + list_quality_status + "','" + list_roll_no + "','" + list_split_roll_no + "','" + in_order_sn + "','" + in_row_sn + "','" + out_running_remark + "','" + out_database_table + "','" + in_order_sub_id + "','" + running_stock_price + "','" + running_produce_time + "','" + running_out_weight + "','" + running_sign_flag + "','" + running_attributes_info + "','" + supplier_name + "');";
                                    //删除库存明细数据
                                    running_list_sql = running_list_sql + "delete from scm_product_stock_list where id='" + running_stock_list_id + "';";
                                }
                                else
                                {
                                    // Partial cover: the row keeps the difference in quantity, and
                                    // the whole remaining requested weight is charged to this row.
                                    running_out_quantity = info_stock_quantity;
                                    running_out_weight = products_stock_weight;
                                    //部分出库则修改库存数量
                                    running_list_sql = running_list_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,order_code,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,order_sn,row_sn,running_remark,database_table,order_sub_id,out_price,produce_time,running_weight,sign_flag,attributes_info,supplier) values ('" + running_operating_center_inner_id + "','" + running_warehouse_inner_id + "','" + out_stock_order_type + "','" + order_id + "','" + list_batch_no + "','" + running_product_code + "','0','" + running_out_quantity + "',getdate(),'" + run_out_username + "','" + run_out_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + running_out_quantity + "),'" + running_stock_width + "','" + running_stock_length + "','" + list_quality_status + "','" + list_roll_no + "','" + list_split_roll_no + "','" + in_order_sn + "','" + in_row_sn + "','" + out_running_remark + "','" + out_database_table + "','" + in_order_sub_id + "','" + running_stock_price + "','" + running_produce_time + "','" + running_out_weight + "','" + running_sign_flag + "','" + running_attributes_info + "','" + supplier_name + "');";
                                    //减库存明细
                                    running_list_sql = running_list_sql + "update scm_product_stock_list set quantity=isnull(quantity,0)-(" + running_out_quantity + "),stock_weight=isnull(stock_weight,0)-(" + running_out_weight + "),edit_time=getdate(),editor='" + run_out_name + "' where id='" + running_stock_list_id + "';";
                                }
                                // Zeroing both counters stops every later row from being picked.
                                info_stock_quantity = 0;
                                products_stock_weight = 0;
                            }
                            else
                            {
                                // The row is smaller than what remains, so it leaves whole with
                                // its own weight. The remainder is reduced by both amounts and
                                // carried to the next row.
                                running_out_quantity = Convert.ToDecimal(running_stock_list_quantity);
                                running_out_weight = Convert.ToDecimal(running_stock_weight);
                                running_list_sql = running_list_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,order_code,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,order_sn,row_sn,running_remark,database_table,order_sub_id,out_price,produce_time,running_weight,sign_flag,attributes_info,supplier) values ('" + running_operating_center_inner_id + "','" + running_warehouse_inner_id + "','" + out_stock_order_type + "','" + order_id + "','" + list_batch_no + "','" + running_product_code + "','0','" + running_out_quantity + "',getdate(),'" + run_out_username + "','" + run_out_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + running_out_quantity + "),'" + running_stock_width + "','" + running_stock_length + "','" + list_quality_status + "','" + list_roll_no + "','" + list_split_roll_no + "','" + in_order_sn + "','" + in_row_sn + "','" + out_running_remark + "','" + out_database_table + "','" + in_order_sub_id + "','" + running_stock_price + "','" + running_produce_time + "','" + running_out_weight + "','" + running_sign_flag + "','" + running_attributes_info + "','" + supplier_name + "');";

                                //整条库存明细出库
                                running_list_sql = running_list_sql + "delete from scm_product_stock_list where id='" + running_stock_list_id + "';";
                                info_stock_quantity = info_stock_quantity - running_out_quantity;
                                products_stock_weight = products_stock_weight - running_out_weight;
                            }

                            //根据出库标志分支减库存
                            if (post_flag == "1")
                            {
                                // Same flag rule as the by-ID method: "1" reduces out_quantity,
                                // anything else reduces able_quantity, and sum_quantity drops by
                                // what this row gave.
                                running_list_sql = running_list_sql + "update scm_product_stock set out_quantity=isnull(out_quantity,0)-(" + running_out_quantity + "),sum_quantity=isnull(sum_quantity,0)-(" + running_out_quantity + "),edit_time=getdate(),editor='" + run_out_name + "' where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "';";
                            }
                            else
                            {
                                //批量普通出库
                                running_list_sql = running_list_sql + "update scm_product_stock set able_quantity=isnull(able_quantity,0)-(" + running_out_quantity + "),sum_quantity=isnull(sum_quantity,0)-(" + running_out_quantity + "),edit_time=getdate(),editor='" + run_out_name + "' where operating_center_inner_id='" + running_operating_center_inner_id + "' and product_code='" + running_product_code + "';";
                            }
                            // Each picked row is written with its own ExecSQL call rather than one
                            // batch for the whole request.
                            mydbconn.ExecSQL(running_list_sql);

                            //批号管理数据更新
                            running_list_sql = "IF EXISTS (select id from scm_product_batch_no_inf where product_code='" + running_product_code + "' and batch_no='" + list_batch_no + "' and roll_no='" + list_roll_no + "' and split_roll_no='" + list_split_roll_no + "') update scm_product_batch_no_inf set out_stock_flag=1,out_stock_quantity=isnull(out_stock_quantity,0)+(" + running_out_quantity + "),out_stock_quantity_weight=isnull(out_stock_quantity_weight,0)+(" + running_out_weight + "),edit_time=getdate(),editor='" + run_out_username + "',editor_name='" + run_out_name + "',last_out_stock_time=getdate(),last_out_stock_username='" + run_out_username + "',last_out_stock_name='" + run_out_name + "' where product_code='" + running_product_code + "' and batch_no='" + list_batch_no + "' and roll_no='" + list_roll_no + "' and split_roll_no='" + list_split_roll_no + "';";
                            // Adds this row's quantity and weight to the outbound totals of its
                            // batch record, if such a record exists.
                            mydbconn.ExecSQL(running_list_sql);
                        }
                    }
                }
            }

            // A request larger than all eligible stock ships what there is and still returns 0.
            // The shortfall is not reported here; erp_stock_check_fifo performs that test
            // separately.
            return run_return_value;
        }
        #endregion

        #region 库存明细合并与批次卷号
        //合并同一物料、仓库、质量状态、生产日期、批次的库存明细
        public int erp_stock_running_stock_list_hebing(string running_product_code_cscs)
        {
            // Returns 0 on every path; an empty argument does nothing.
            int run_return_value = 0;
            if ((running_product_code_cscs + "CS") != "CS")
            {
                // Product codes are separated by "&|&", and each one is merged independently.
                string[] product_code_array = running_product_code_cscs.Split(new string[] { "&|&" }, StringSplitOptions.None);
                foreach (string product_code in product_code_array)
                {
                    // A new DbConn is created for each product code.
                    DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
                    // Selects every detail row of the product except the lowest id in each group
                    // sharing operating centre, warehouse, quality status, production day, batch,
                    // roll and split roll. A missing production date counts as today both in the
                    // grouping and in the returned column. The selected rows are the duplicates to
                    // fold into their group's first row.
                    string sql_cs = "select id,operating_center_inner_id,warehouse_inner_id,product_code,quality_status,CONVERT(VARCHAR(10),isnull(produce_time,getdate()),20) as produce_time,batch_no,roll_no,split_roll_no,quantity from scm_product_stock_list where product_code='" + product_code + "' and id not in (select min(id) from scm_product_stock_list where product_code='" + product_code + "' group by operating_center_inner_id,warehouse_inner_id,quality_status,CONVERT(VARCHAR(10),isnull(produce_time,getdate()),20),batch_no,roll_no,split_roll_no)";
                    DataSet cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
                    DataTable getTable = cmdTemp.Tables["operationTable"];
                    if ((getTable != null && getTable.Rows.Count > 0))
                    {
                        for (int i = 0; i < getTable.Rows.Count; i++)
                        {
                            string list_id = Common.ZeroFormat(getTable.Rows[i]["id"].ToString());
                            string list_operating_center_inner_id = Common.ZeroFormat(getTable.Rows[i]["operating_center_inner_id"].ToString());
                            string list_warehouse_inner_id = Common.ZeroFormat(getTable.Rows[i]["warehouse_inner_id"].ToString());
                            string list_quality_status = Common.ZeroFormat(getTable.Rows[i]["quality_status"].ToString());
                            // Common.DateFormat normalises the day text. If it comes back empty,
                            // today's date is used, matching the isnull fallback in the query.
                            string list_produce_time = Common.DateFormat(getTable.Rows[i]["produce_time"].ToString());
                            if ((list_produce_time + "CS") == "CS")
                            {
                                list_produce_time = DateTime.Now.ToString("yyyy-MM-dd");
                            }
                            string list_batch_no = getTable.Rows[i]["batch_no"].ToString();
                            string list_roll_no = Common.ZeroFormat(getTable.Rows[i]["roll_no"].ToString());
                            string list_split_roll_no = Common.ZeroFormat(getTable.Rows[i]["split_roll_no"].ToString());
                            // The quantity is normalised before being concatenated into the UPDATE
                            // arithmetic.
                            string list_quantity = Common.ZeroFormat(getTable.Rows[i]["quantity"].ToString());
                            //数量并入最早的同类明细，然后删除本条明细
                            string update_sql = "update scm_product_stock_list set quantity=isnull(quantity,0)+(" + list_quantity + ") where id = (select top 1 id from scm_product_stock_list where product_code='" + product_code + "' and operating_center_inner_id='" + list_operating_center_inner_id + "' and warehouse_inner_id='" + list_warehouse_inner_id + "' and quality_status='" + list_quality_status + "' and datediff(day,produce_time,'" + list_produce_time + "')=0 and batch_no='" + list_batch_no + "' and roll_no='" + list_roll_no + "' and split_roll_no='" + list_split_roll_no + "' order by id asc);";
                            // The delete targets this duplicate's own id, which was never chosen
                            // as its group's target because the target is the group's lowest id.
                            string delete_sql = "delete from scm_product_stock_list where id=" + list_id + ";";
                            // The UPDATE adds this row's quantity to the lowest-id row with the
                            // same key, and the DELETE then removes this row, both in one call.
                            // Example: ids 5, 9 and 12 hold 3, 2 and 4 of one key; 9 and 12 are
                            // returned, 5 grows to 5 and then 9, and only id 5 remains.
                            mydbconn.ExecSQL(update_sql + delete_sql);
                        }
                    }
                }
            }
            // Always 0.
            return run_return_value;
        }

        //获取批号已使用的最大卷号
        public int get_purchase_max_roll_no(string str_batch_no_cscscs)
        {
            // Starts at 0, and keeps that value only if the outer query returns no row.
            int run_return_value = 0;
            // Each branch is an aggregate without GROUP BY, so it yields exactly one row, which is
            // NULL when the table has nothing for the batch. Eleven tables that record roll
            // numbers are combined, so the result covers rolls recorded in any of them.
            string union_sql = "select max(roll_no) as max_roll_no from scm_product_stock_list where batch_no='" + str_batch_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(roll_no) as max_roll_no from scm_product_batch_no_inf where batch_no='" + str_batch_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(roll_no) as max_roll_no from scm_purchase_order_batch_list where batch_no='" + str_batch_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(roll_no) as max_roll_no from scm_consigned_processing_list_into_stock_lable where batch_no='" + str_batch_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(roll_no) as max_roll_no from scm_other_in_order_batch_list where batch_no='" + str_batch_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(roll_no) as max_roll_no from scm_other_return_batch_list where batch_no='" + str_batch_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(roll_no) as max_roll_no from scm_produce_order_batch_list where batch_no='" + str_batch_no_cscscs + "'";
            // This table keeps the batch under materiel_batch_no and the roll under
            // materiel_roll_no; the alias maps them to the common column name.
            union_sql = union_sql + " UNION ALL select max(materiel_roll_no) as max_roll_no from scm_produce_order_cp_batch_list where materiel_batch_no='" + str_batch_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(roll_no) as max_roll_no from scm_produce_plan_order_stock_lable where batch_no='" + str_batch_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(roll_no) as max_roll_no from scm_product_split_direct_in_batch_list where batch_no='" + str_batch_no_cscscs + "'";
            // The running ledger is included as well, so rolls that only appear in movement
            // history still count.
            union_sql = union_sql + " UNION ALL select max(roll_no) as max_roll_no from scm_product_running_list where batch_no='" + str_batch_no_cscscs + "'";
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            // Sorting descending and taking the first row yields the largest value. SQL Server
            // orders NULL lowest, so NULL comes out only when every branch is NULL. Example:
            // maxima 7, NULL and 12 give 12.
            string sql_cs = "select top 1 max_roll_no from (" + union_sql + ") view_sql_max_roll_no_cs order by max_roll_no desc";
            DataSet cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            DataTable getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                // The top value is converted to int after normalisation.
                run_return_value = Convert.ToInt32(Common.ZeroFormat(getTable.Rows[0]["max_roll_no"].ToString()));
            }
            return run_return_value;
        }

        //获取批号与卷号已使用的最大分切卷号
        public int get_purchase_max_split_roll_no(string str_batch_no_cscscs, string str_roll_no_cscscs)
        {
            // Same scheme as get_purchase_max_roll_no, narrowed to one batch and roll, and
            // returning the highest split-roll number.
            int run_return_value = 0;
            string union_sql = "select max(split_roll_no) as max_split_roll_no from scm_product_stock_list where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(split_roll_no) as max_split_roll_no from scm_product_batch_no_inf where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(split_roll_no) as max_split_roll_no from scm_purchase_order_batch_list where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(split_roll_no) as max_split_roll_no from scm_consigned_processing_list_into_stock_lable where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(split_roll_no) as max_split_roll_no from scm_other_in_order_batch_list where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(split_roll_no) as max_split_roll_no from scm_other_return_batch_list where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(split_roll_no) as max_split_roll_no from scm_produce_order_batch_list where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            // Again the materiel_ columns take the place of batch, roll and split roll in this
            // table.
            union_sql = union_sql + " UNION ALL select max(materiel_split_roll_no) as max_split_roll_no from scm_produce_order_cp_batch_list where materiel_batch_no='" + str_batch_no_cscscs + "' and materiel_roll_no='" + str_roll_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(split_roll_no) as max_split_roll_no from scm_produce_plan_order_stock_lable where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(split_roll_no) as max_split_roll_no from scm_product_split_direct_in_batch_list where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            union_sql = union_sql + " UNION ALL select max(split_roll_no) as max_split_roll_no from scm_product_running_list where batch_no='" + str_batch_no_cscscs + "' and roll_no='" + str_roll_no_cscscs + "'";
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            // Top value after a descending sort; NULL branches sort last.
            string sql_cs = "select top 1 max_split_roll_no from (" + union_sql + ") view_sql_max_split_roll_no_cs order by max_split_roll_no desc";
            DataSet cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            DataTable getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                // Converted to int; the initial 0 survives only if no row is returned.
                run_return_value = Convert.ToInt32(Common.ZeroFormat(getTable.Rows[0]["max_split_roll_no"].ToString()));
            }
            return run_return_value;
        }
        #endregion

        #region 涉及更新、新增、删除的ERP函数集合
        //--1-1、普通出库删除库存明细(带处理流水的方式)
        public int erp_stock_running_out_del(int run_operating_center_inner_id, int run_warehouse_inner_id, string run_product_code, string run_out_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, int run_stock_list_id, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, int is_sale, decimal run_order_price)
        {
            if (((run_warehouse_inner_id) + "CS") == "CS") {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            // Remarks are cut to 255 characters before being placed in the SQL text. A null remark
            // shorter than that stays null and concatenates as an empty string.
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            // The warehouse sid selects the allocation row whose all_code gives the operating
            // centre. If none matches, the caller's centre id is used unchanged.
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                // Convert.ToInt32 turns the derived text into the int that every statement below
                // reuses.
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            string run_order_sql = "";

            // is_sale 0 reduces able_quantity. Any other value reduces out_quantity instead, the
            // column tied to sales outbound in the comment below.
            if (is_sale == 0)
            {
                // Reads the total into @begin_quantity, writes the running entry (type '0', end =
                // begin − quantity, the three moving-average price columns 0), reduces the
                // summary, then deletes the detail row by id. Example: total 50 and quantity 8
                // give begin 50 and end 42. No summary row is created here, so a product without
                // one gets a running entry but no total change.
                run_order_sql =
run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "');update scm_product_stock set able_quantity=able_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';delete from scm_product_stock_list where id='" + run_stock_list_id + "';";
            }
            else
            {
                //销售出库减在途数量
                run_order_sql =
run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "');update scm_product_stock set out_quantity=out_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';delete from scm_product_stock_list where id='" + run_stock_list_id + "';";
            }
            // ExecSQL's result is returned unchanged. The value 1 is treated as failure and logged
            // through Common.InsertActionLog with the order id, operator and the SQL text after
            // Common.DBC_SBC.
            int run_return_value = mydbconn.ExecSQL(run_order_sql);
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(run_order_sql, 1)); }
            return run_return_value;
        }

        //--1-2、重量版普通出库删除库存明细(带处理流水的方式)
        public int erp_stock_running_weight_out_del(int run_operating_center_inner_id, int run_warehouse_inner_id, string run_product_code, string run_out_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, int run_stock_list_id, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, int is_sale, decimal run_order_price, string run_produce_time, decimal run_product_weight)
        {

            if (((run_warehouse_inner_id) + "CS") == "CS") {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            // Same 255-character cut as the non-weight variant.
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            //生产日期为空则指定为当前时间
            if ((run_produce_time) + "CS" == "CS")
            {
                // A missing production date becomes the current date and time, stored on the
                // running entry.
                run_produce_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                // Same centre derivation as every other movement method.
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            string run_order_sql = "";

            if (is_sale == 0)
            {
                // Same sequence as erp_stock_running_out_del, with produce_time and running_weight
                // added to the running entry. The detail row is deleted, so its weight needs no
                // adjustment.
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price,produce_time,running_weight) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "','" + run_product_weight + "');update scm_product_stock set able_quantity=able_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';delete from scm_product_stock_list where id='" + run_stock_list_id + "';";
            }
            else
            {
                //销售出库减在途数量
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price,produce_time,running_weight) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "','" + run_product_weight + "');update scm_product_stock set out_quantity=out_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';delete from scm_product_stock_list where id='" + run_stock_list_id + "';";
            }
            // A result of 1 is logged with the SQL text and then returned to the caller like any
            // other value.
            int run_return_value = mydbconn.ExecSQL(run_order_sql);
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(run_order_sql, 1)); }
            return run_return_value;
        }

        //--2-1、物料出库修改数量但是保留库存明细记录
        public int erp_stock_running_out_update(int run_operating_center_inner_id, int run_warehouse_inner_id, string run_product_code, string run_out_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, int run_stock_list_id, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, int is_sale, decimal run_order_price)
        {

            if (((run_warehouse_inner_id) + "CS") == "CS")
            {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                // The caller's centre id is replaced only when the warehouse allocation is found.
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            string run_order_sql = "";

            if (is_sale == 0)
            {
                // Keeps the detail row. After the running entry and the summary change, it reduces
                // the row's quantity by the amount and leaves stock_weight as is. Example: a row
                // of 20 and quantity 8 leave 12; a request equal to the row leaves a zero-quantity
                // row instead of deleting it.
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "');update scm_product_stock set able_quantity=able_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';update scm_product_stock_list set quantity=quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where id='" + run_stock_list_id + "';";
            }
            else
            {
                //销售出库减在途数量
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "');update scm_product_stock set out_quantity=out_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';update scm_product_stock_list set quantity=quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where id='" + run_stock_list_id + "';";
            }
            // Returned unchanged; 1 is also logged with the SQL text.
            int run_return_value = mydbconn.ExecSQL(run_order_sql);
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(run_order_sql, 1)); }
            return run_return_value;
        }

        //--2-2、重量版物料出库修改数量但是保留库存明细记录
        public int erp_stock_running_weight_out_update(int run_operating_center_inner_id, int run_warehouse_inner_id, string run_product_code, string run_out_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, int run_stock_list_id, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, int is_sale, decimal run_order_price, string run_produce_time, decimal run_product_weight)
        {

            if (((run_warehouse_inner_id) + "CS") == "CS")
            {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            //确定生产日期
            if ((run_produce_time) + "CS" == "CS")
            {
                // An empty production date is replaced by the current timestamp.
                run_produce_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            string run_order_sql = "";

            if (is_sale == 0)
            {
                // Weight variant: the detail row loses both quantity and weight, with isnull so a
                // NULL weight counts as 0. Example: row weight 30 and weight 12 leave 18.
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price,produce_time,running_weight) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "','" + run_product_weight + "');update scm_product_stock set able_quantity=able_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';update scm_product_stock_list set quantity=quantity-(" + run_quantity + "),stock_weight=isnull(stock_weight,0)-(" + run_product_weight + "),edit_time=getdate(),editor='" + run_name + "' where id='" + run_stock_list_id + "';";
            }
            else
            {
                //销售出库减在途数量
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price,produce_time,running_weight) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "','" + run_product_weight + "');update scm_product_stock set out_quantity=out_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';update scm_product_stock_list set quantity=quantity-(" + run_quantity + "),stock_weight=isnull(stock_weight,0)-(" + run_product_weight + "),edit_time=getdate(),editor='" + run_name + "' where id='" + run_stock_list_id + "';";
            }
            // Logged on 1 and returned unchanged.
            int run_return_value = mydbconn.ExecSQL(run_order_sql);
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(run_order_sql, 1)); }
            return run_return_value;
        }


        //--3-1、物料出库并插入负数库存明细(只插入不修改原库存明细)
        public int erp_stock_running_out_insert(int run_operating_center_inner_id, string run_operating_center_name, int run_warehouse_inner_id, string run_product_code, string run_product_name, string run_out_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, int is_sale, decimal run_order_price, string run_produce_time)
        {
            if (run_warehouse_inner_id + "CS" == "CS") {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            if ((run_produce_time + "CS") == "CS")
            {
                // An empty production date becomes the current timestamp and is stored on both the
                // running entry and the new detail row.
                run_produce_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                // Same centre derivation as the other movement methods.
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            string run_order_sql = "";

            if (is_sale == 0)
            {
                // Existing detail rows stay untouched. Instead a new row with quantity
                // 0-(quantity) is inserted, so the detail rows still sum to the reduced total;
                // example: quantity 8 inserts a row of −8. Its warehouse_location receives
                // run_operating_center_name, and it carries no batch, roll, width or quality
                // values.
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price,produce_time) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "');update scm_product_stock set able_quantity=able_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';insert into scm_product_stock_list (operating_center_inner_id,warehouse_location,warehouse_inner_id,product_code,product_name,produce_time,enter_warehouse_time,quantity,soruce,input_time,inputor) values ('" + run_operating_center_inner_id + "','" + run_operating_center_name + "','" + run_warehouse_inner_id + "','" + run_product_code + "','" + run_product_name + "','" + run_produce_time + "',getdate(),0-(" + run_quantity + "),'" + run_order_id + "',getdate(),'" + run_name + "');";
            }
            else
            {
                //销售出库减在途数量
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price,produce_time) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "');update scm_product_stock set out_quantity=out_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';insert into scm_product_stock_list (operating_center_inner_id,warehouse_location,warehouse_inner_id,product_code,product_name,produce_time,enter_warehouse_time,quantity,soruce,input_time,inputor) values ('" + run_operating_center_inner_id + "','" + run_operating_center_name + "','" + run_warehouse_inner_id + "','" + run_product_code + "','" + run_product_name + "','" + run_produce_time + "',getdate(),0-(" + run_quantity + "),'" + run_order_id + "',getdate(),'" + run_name + "');";
            }
            // Logged on 1 and returned unchanged.
            int run_return_value = mydbconn.ExecSQL(run_order_sql);
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(run_order_sql, 1)); }
            return run_return_value;
        }

        //--3-2、重量版物料出库并插入负数库存明细(只插入不修改原库存明细)
        public int erp_stock_running_weight_out_insert(int run_operating_center_inner_id, string run_operating_center_name, int run_warehouse_inner_id, string run_product_code, string run_product_name, string run_out_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, int is_sale, decimal run_order_price, string run_produce_time, decimal run_product_weight)
        {
            if (run_warehouse_inner_id + "CS" == "CS") {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            if ((run_produce_time + "CS") == "CS")
            {
                // An empty production date becomes the current timestamp.
                run_produce_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            string run_order_sql = "";

            if (is_sale == 0)
            {
                // Also writes weight: the running entry records it, and the negative detail row
                // gets stock_weight 0-(weight). Example: weight 12 inserts −12.
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price,produce_time,running_weight) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "','" + run_product_weight + "');update scm_product_stock set able_quantity=able_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';insert into scm_product_stock_list (operating_center_inner_id,warehouse_location,warehouse_inner_id,product_code,product_name,produce_time,enter_warehouse_time,quantity,stock_weight,soruce,input_time,inputor) values ('" + run_operating_center_inner_id + "','" + run_operating_center_name + "','" + run_warehouse_inner_id + "','" + run_product_code + "','" + run_product_name + "','" + run_produce_time + "',getdate(),0-(" + run_quantity + "),0-(" + run_product_weight + "),'" + run_order_id + "',getdate(),'" + run_name + "');";
            }
            else
            {
                //销售出库减在途数量
                run_order_sql = run_order_sql + "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,out_price,produce_time,running_weight) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_out_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','0','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)-(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "','" + run_product_weight + "');update scm_product_stock set out_quantity=out_quantity-(" + run_quantity + "),sum_quantity=sum_quantity-(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';insert into scm_product_stock_list (operating_center_inner_id,warehouse_location,warehouse_inner_id,product_code,product_name,produce_time,enter_warehouse_time,quantity,stock_weight,soruce,input_time,inputor) values ('" + run_operating_center_inner_id + "','" + run_operating_center_name + "','" + run_warehouse_inner_id + "','" + run_product_code + "','" + run_product_name + "','" + run_produce_time + "',getdate(),0-(" + run_quantity + "),0-(" + run_product_weight + "),'" + run_order_id + "',getdate(),'" + run_name + "');";
            }
            // Logged on 1 and returned unchanged.
            int run_return_value = mydbconn.ExecSQL(run_order_sql);
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(run_order_sql, 1)); }
            return run_return_value;
        }

        //数据库版本检查，版本低于要求时跳转到升级页面
        public int erp_version_update(string last_version)
        {
            // Returns 0 unless the response is ended below.
            int run_return_value = 0;
            if ((last_version) + "CS" == "CS")
            {
                // An empty version is reported through Common.HtmEnd.
                Common.HtmEnd("未传入last_version版本信息！");
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            // Adds company_inf.erp_version_num (int, default 0) when the column is missing, so the
            // comparison below works on an older schema. The sysobjects and syscolumns catalog
            // views are used for the existence test.
            mydbconn.ExecSQL("IF NOT EXISTS (SELECT syscolumns.name FROM syscolumns RIGHT OUTER JOIN sysobjects ON syscolumns.id = sysobjects.id WHERE (sysobjects.name='company_inf') AND (syscolumns.name='erp_version_num')) ALTER TABLE company_inf ADD erp_version_num Int DEFAULT 0;");
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "";
            // last_version is placed in the SQL unquoted, so it must be numeric text. The query
            // looks for a company row whose stored version is at least that value.
            sql_cs = "select id from company_inf where erp_version_num>=" + last_version;
            cmdTemp = mydbconn.GetDataSet(sql_cs, "tableerp_version");
            getTable = cmdTemp.Tables["tableerp_version"];
            // No qualifying row means the stored version is lower, which sets the flag.
            if ((getTable == null || getTable.Rows.Count <= 0))
            {
                run_return_value = 1;
            }

            // Compared in the CS form; the flag can only be 0 or 1 at this point.
            if ((Convert.ToString(run_return_value)) + "CS" == "1CS")
            {
                // Writes a page that shows a waiting message and redirects to /update_sql.asp
                // after 800 ms.
                System.Web.HttpContext.Current.Response.Write("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\" /><meta http-equiv=\"expires\" content=\"no-cache\"/><link rel=\"stylesheet\" type=\"text/css\" href=\"../css/style.css\" /><title>点晴MIS系统</title></head><body><p align=\"center\" style=\"font-size:21pt;color:#800000;\"><br><br><br><br><img src=\"/mis/images/loading.gif\" width=\"60\" height=\"60\" border=\"0\"><br><a href=\"\" target=\"_blank\"><span style=\"font-size:21pt;\">请稍侯，数据库升级中...</span></a></p><script language=\"javascript\">var t=setTimeout(\"document.location.href='/update_sql.asp?w=update_sql'\",800);</script></body></html>");
                // Response.End stops the request, so nothing the caller writes afterwards reaches
                // the browser.
                System.Web.HttpContext.Current.Response.End();
            }

            return 0;
        }

        //解析扫码的标签信息，返回 标签类型,ID,批号,卷号,分切卷号
        public string erp_lable_qrcode_batch_info(string lable_id_info)
        {
            //初始化数据为空
            string out_lable_id_batch = ""; if ((lable_id_info) + "CS" == "CS") { System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>"); Common.AlertEnd("未传入扫码信息，请重新扫码！"); }

            // Label text is ';'-separated. The first segment holds a four-character type prefix
            // followed by a numeric id, and some types carry batch data in later segments.
            string[] lable_id_info_array = lable_id_info.Split(new char[] { ';' });//分号隔开的标签内容

            string temp_lable_id = lable_id_info_array[0];
            // Padding with "CSCS" means the text given to Common.Left always has at least four
            // characters, so even a two-character scan yields a four-character type that simply
            // matches none of the branches.
            string lable_qrcode_type = Common.Left(lable_id_info + "CSCS", 4);
            // These thirteen types look up batch, roll and split roll in a table chosen by the
            // prefix, using the numeric id that follows it.
            if (((lable_qrcode_type) == "CGRK") || ((lable_qrcode_type) == "FQRK") || ((lable_qrcode_type) == "SCRK") || ((lable_qrcode_type) == "CPRK") || ((lable_qrcode_type) == "KCBQ") || ((lable_qrcode_type) == "QTTL") || ((lable_qrcode_type) == "MJBQ") || ((lable_qrcode_type) == "ZCBQ") || ((lable_qrcode_type) == "SCTL") || ((lable_qrcode_type) == "LSBQ") || ((lable_qrcode_type) == "WWSC") || ((lable_qrcode_type) == "WWTL") || ((lable_qrcode_type) == "HZBQ"))
            {
                DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
                // The id is the first segment minus its prefix; later segments are ignored for
                // these types.
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符

                //非数字检查
                DataSet cmdTemp;
                DataTable getTable;
                decimal get_int_lable_id;
                // Each failure first writes a script that resets the parent page's append_status
                // field to 0, then reports through Common.AlertEnd. The same pair appears in every
                // branch below.
                if (Common.checkDigit(temp_lable_id) == false)
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，正确扫码的内容应该是4位标识符+ID信息！");
                }
                else
                {
                    // Ten digits are allowed because int.MaxValue has ten. But ten digits reach
                    // 9,999,999,999, so the decimal comparison below rejects 2,147,483,648 and
                    // upward.
                    if (temp_lable_id.Length > 10)//2,147,483,647,十位
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                    }
                    get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                    if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围，请从库存表重新打印标签！");
                    }
                }

                string sql_cs = "";
                if ((lable_qrcode_type) == "FQRK")
                {
                    // FQRK reads the split-direct-in batch list, the table also consulted by the
                    // roll-number lookups.
                    sql_cs = "SELECT batch_no,roll_no,split_roll_no,product_width,product_length from scm_product_split_direct_in_batch_list where id='" + temp_lable_id + "'";
                }

                if ((lable_qrcode_type) == "CGRK")
                {
                    // CGRK's table spells its length column product_lenght; the alias keeps the
                    // common name.
                    sql_cs = "SELECT batch_no,roll_no,split_roll_no,product_width,product_lenght as product_length from scm_purchase_order_batch_list where id='" + temp_lable_id + "'";
                }

                if ((lable_qrcode_type) == "SCRK")
                {
                    // SCRK labels have no split roll, so a constant '0' is returned;
                    // product_quantity is read but not used in the answer.
                    sql_cs = "SELECT batch_no,roll_no,'0' as split_roll_no,product_width,product_length,product_quantity from scm_produce_plan_order_stock_lable where id='" + temp_lable_id + "'";
                }

                // KCBQ is the type print_blue_tooth_lable stamps on labels printed from a detail
                // row. The id is looked up in scm_product_stock_list, and when that row is gone
                // (for example deleted by a full outbound) in
                // scm_product_stock_list_id_to_batch_no instead.
                if ((lable_qrcode_type) == "KCBQ")
                {
                    //库存明细ID生成的标签
                    sql_cs = "select top 1 * from (SELECT batch_no,roll_no,split_roll_no from scm_product_stock_list where id='" + temp_lable_id + "' union all SELECT batch_no,roll_no,split_roll_no from scm_product_stock_list_id_to_batch_no where product_stock_list_id='" + temp_lable_id + "' and NOT EXISTS (SELECT batch_no,roll_no,split_roll_no from scm_product_stock_list where id='" + temp_lable_id + "')) view_scm_product_stock_list";
                }

                if ((lable_qrcode_type) == "CPRK")
                {
                    // CPRK builds its batch text from the materiel batch, roll and split roll
                    // joined by '-', with the product roll as roll and '0' as split roll. Example:
                    // batch B1, roll 3, split 2 gives B1-3-2.
                    sql_cs = "SELECT materiel_batch_no+'-'+CONVERT(nvarchar(10),materiel_roll_no)+'-'+CONVERT(nvarchar(10),materiel_split_roll_no) as batch_no,materiel_cp_roll_no as roll_no,'0' as split_roll_no from scm_produce_order_cp_batch_list where id='" + temp_lable_id + "'";
                }

                if ((lable_qrcode_type) == "QTTL")
                {
                    sql_cs = "SELECT batch_no,roll_no,split_roll_no from scm_other_return_batch_list where id='" + temp_lable_id + "'";
                }
                if ((lable_qrcode_type) == "MJBQ")
                {
                    // MJBQ and ZCBQ only prove that the id exists. Batch, roll and split roll are
                    // constant '0'.
                    sql_cs = "SELECT '0' as batch_no,'0' as roll_no,'0' as split_roll_no from scm_product_list where id='" + temp_lable_id + "'";
                }
                if ((lable_qrcode_type) == "ZCBQ")
                {
                    sql_cs = "SELECT '0' as batch_no,'0' as roll_no,'0' as split_roll_no from mis_capital_assets where id='" + temp_lable_id + "'";
                }

                if ((lable_qrcode_type) == "SCTL")
                {
                    // SCTL reads production material returns.
                    sql_cs = "SELECT batch_no,roll_no,split_roll_no from scm_pmc_arrange_production_materiel_return_batch_list where id='" + temp_lable_id + "'";
                }

                if ((lable_qrcode_type) == "LSBQ")
                {
                    // LSBQ points directly at a running-ledger entry.
                    sql_cs = "SELECT batch_no,roll_no,split_roll_no from scm_product_running_list where id='" + temp_lable_id + "'";
                }

                if ((lable_qrcode_type) == "WWSC")
                {
                    sql_cs = "SELECT batch_no,roll_no,split_roll_no from scm_consigned_processing_list_into_stock_lable where id='" + temp_lable_id + "'";
                }

                if ((lable_qrcode_type) == "WWTL")
                {
                    sql_cs = "SELECT batch_no,roll_no,split_roll_no from scm_consigned_processing_list_return_stock_lable where id='" + temp_lable_id + "'";
                }

                if ((lable_qrcode_type) == "HZBQ")
                {
                    // HZBQ labels have no split roll, so '0' is returned.
                    sql_cs = "SELECT batch_no,roll_no,'0' as split_roll_no from scm_hq_lable_zc_info where id='" + temp_lable_id + "'";
                }

                {
                    // Runs whichever query the prefix selected; each prefix in the list above sets
                    // one.
                    cmdTemp = mydbconn.GetDataSet(sql_cs, "orderTable");
                    getTable = cmdTemp.Tables["orderTable"];
                    if ((getTable != null && getTable.Rows.Count > 0))
                    {
                        string order_batch_no = getTable.Rows[0]["batch_no"].ToString();
                        string order_roll_no = Common.ZeroFormat(getTable.Rows[0]["roll_no"].ToString());
                        string order_split_roll_no = Common.ZeroFormat(getTable.Rows[0]["split_roll_no"].ToString());
                        // The answer is comma-joined, so a comma inside the batch would shift
                        // every later slot; such labels are rejected.
                        if (order_batch_no.IndexOf(",") > -1)
                        {
                            Common.AlertEnd("批号里面" + order_batch_no + "不能使用逗号等特殊符号，本标签无法扫码，请重新新增标签！" + lable_qrcode_type);
                        }
                        // Result format is type,id,batch,roll,split, for example
                        // "KCBQ,123,B01,3,0".
                        out_lable_id_batch = lable_qrcode_type + "," + temp_lable_id + "," + order_batch_no + "," + order_roll_no + "," + order_split_roll_no;
                    }
                    else
                    {
                        // No row means the label's record does not exist or has been deleted.
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("找不到" + lable_id_info + "对应的" + lable_qrcode_type + "标签信息，请确认该标签的信息是否存在或者被删除！");
                    }
                }
            }
            else if ((lable_qrcode_type) == "QTRK")
            {
                // QTRK labels may carry their batch data inline; the id is still validated the
                // same way as the lookup types.
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符

                //非数字检查
                decimal get_int_lable_id;
                if (Common.checkDigit(temp_lable_id) == false)
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，正确扫码的内容应该是4位标识符+ID信息！");
                }
                else
                {
                    if (temp_lable_id.Length > 10)//2,147,483,647极限情况十位
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                    }
                    get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                    if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围，请从库存表重新打印标签！");
                    }
                }

                string jxcode_batch_no = "";
                string jxcode_roll_no = "0";
                string jxcode_split_roll_no = "0";
                // Inline fields are segment 4 for batch, 5 for roll and 8 for split roll, and roll
                // and split are checked as digits. Example: "QTRK88;a;b;c;B01;3;x;y;2" gives batch
                // B01, roll 3, split 2.
                if (lable_id_info_array.Length > 4) { jxcode_batch_no = lable_id_info_array[4]; }
                if (lable_id_info_array.Length > 5) { jxcode_roll_no = lable_id_info_array[5]; if (Common.checkDigit(jxcode_roll_no) == false) { System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>"); Common.AlertEnd("QTRK标签二维码内容" + lable_id_info + "有误，卷号扫码内容=" + jxcode_roll_no + "，不符合整数要求，请从库存表重新打印标签！"); } }
                if (lable_id_info_array.Length > 8) { jxcode_split_roll_no = lable_id_info_array[8]; if (Common.checkDigit(jxcode_split_roll_no) == false) { System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>"); Common.AlertEnd("QTRK标签二维码内容" + lable_id_info + "有误，分切卷号扫码内容=" + jxcode_split_roll_no + "，不符合整数要求，请从库存表重新打印标签！"); } }

                if ((jxcode_batch_no) + "CS" != "CS")
                {
                    if (jxcode_batch_no.IndexOf(",") > -1)
                    {
                        Common.AlertEnd("批号里面" + jxcode_batch_no + "不能使用逗号等特殊符号，本标签无法扫码，请重新新增标签！" + lable_qrcode_type);
                    }

                    // Inline data produces a result with an empty type slot, such as
                    // ",88,B01,3,2"; the lookup path below fills in "QTRK".
                    out_lable_id_batch = "," + temp_lable_id + "," + jxcode_batch_no + "," + jxcode_roll_no + "," + jxcode_split_roll_no;
                }
                else
                {
                    //从批号档案中查找
                    DbConnNameSpace.DbConn mydbconn1 = new DbConnNameSpace.DbConn();
                    DataSet cmdTemp1;
                    DataTable getTable1;
                    // Without inline batch data, the id is taken as a scm_product_batch_no_inf id.
                    string sql_cs = "SELECT  batch_no, roll_no, split_roll_no from scm_product_batch_no_inf where id='" + temp_lable_id + "'";
                    cmdTemp1 = mydbconn1.GetDataSet(sql_cs, "orderTable");
                    getTable1 = cmdTemp1.Tables["orderTable"];
                    if ((getTable1 != null && getTable1.Rows.Count > 0))
                    {
                        jxcode_batch_no = getTable1.Rows[0]["batch_no"].ToString();
                        jxcode_roll_no = Common.ZeroFormat(getTable1.Rows[0]["roll_no"].ToString());
                        jxcode_split_roll_no = Common.ZeroFormat(getTable1.Rows[0]["split_roll_no"].ToString());
                        if (jxcode_batch_no.IndexOf(",") > -1)
                        {
                            Common.AlertEnd("批号里面" + jxcode_batch_no + "不能使用逗号等特殊符号，本标签无法扫码，请重新新增标签2！" + lable_qrcode_type);
                        }
                        // Normalised roll and split roll from the batch record go into the same
                        // five-slot format.
                        out_lable_id_batch = lable_qrcode_type + "," + temp_lable_id + "," + jxcode_batch_no + "," + jxcode_roll_no + "," + jxcode_split_roll_no;
                    }
                    else
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("找不到" + lable_id_info + "对应的" + lable_qrcode_type + "标签信息，请确认该标签的信息是否存在或者被删除！！");
                    }
                }
            }
            else if ((lable_qrcode_type) == "PLID")
            {
                // PLID, WLID, GYMQ, RKDH, CKHW, RCHB and HQBQ only validate the numeric id. The
                // three batch slots stay empty.
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符

                //非数字检查
                if (Common.checkDigit(temp_lable_id) == false)
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，正确扫码的内容应该是4位标识符+ID信息！");
                }
                else
                {
                    if (temp_lable_id.Length > 10)//2,147,483,647
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                    }
                    decimal get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                    if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围！");
                    }
                }
                // Example: "PLID45" gives "PLID,45,,,".
                out_lable_id_batch = "PLID" + "," + temp_lable_id + "," + "" + "," + "" + "," + "";
            }
            else if ((lable_qrcode_type) == "WLID")
            {
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符
                //非数字检查
                if (Common.checkDigit(temp_lable_id) == false)
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，正确扫码的内容应该是4位标识符+ID信息！");
                }
                else
                {
                    if (temp_lable_id.Length > 10)//2,147,483,647
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                    }
                    decimal get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                    if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围！");
                    }
                }
                // Same shape as PLID with the WLID type.
                out_lable_id_batch = "WLID" + "," + temp_lable_id + "," + "" + "," + "" + "," + "";
            }
            else if ((lable_qrcode_type) == "GYMQ")
            {
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符
                //非数字检查
                if (Common.checkDigit(temp_lable_id) == false)
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，正确扫码的内容应该是4位标识符+ID信息！");
                }
                else
                {
                    if (temp_lable_id.Length > 10)//2,147,483,647
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                    }
                    decimal get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                    if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围！");
                    }
                }
                // Same shape with the GYMQ type.
                out_lable_id_batch = "GYMQ" + "," + temp_lable_id + "," + "" + "," + "" + "," + "";
            }
            else if ((lable_qrcode_type) == "RKDH")
            {
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符
                //非数字检查
                if (Common.checkDigit(temp_lable_id) == false)
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，正确扫码的内容应该是4位标识符+ID信息！");
                }
                else
                {
                    if (temp_lable_id.Length > 10)//2,147,483,647
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                    }
                    decimal get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                    if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围！");
                    }
                }
                // Same shape with the RKDH type.
                out_lable_id_batch = "RKDH" + "," + temp_lable_id + "," + "" + "," + "" + "," + "";
            }
            else if ((lable_qrcode_type) == "CKHW")
            {
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符
                //非数字检查
                if (Common.checkDigit(temp_lable_id) == false)
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，正确扫码的内容应该是4位标识符+ID信息！");
                }
                else
                {
                    if (temp_lable_id.Length > 10)//2,147,483,647
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                    }
                    decimal get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                    if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围！");
                    }
                }
                // Same shape with the CKHW type.
                out_lable_id_batch = "CKHW" + "," + temp_lable_id + "," + "" + "," + "" + "," + "";
            }
            else if (Common.Left(lable_qrcode_type, 3) == "MTO")
            {
                // MTO and MTS match on three characters, so the fourth can be anything. The id
                // slot receives the whole scanned text: "MTOX12" gives "MTO,MTOX12,,,".
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符
                out_lable_id_batch = "MTO" + "," + lable_id_info + "," + "" + "," + "" + "," + "";
            }
            else if (Common.Left(lable_qrcode_type, 3) == "MTS")
            {
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符
                // Same as MTO, with MTS in the type slot and the full scan in the id slot.
                out_lable_id_batch = "MTS" + "," + lable_id_info + "," + "" + "," + "" + "," + "";
            }
            else if ((lable_qrcode_type) == "RCHB")
            {
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符
                //非数字检查
                if (Common.checkDigit(temp_lable_id) == false)
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，正确扫码的内容应该是4位标识符+ID信息！");
                }
                else
                {
                    if (temp_lable_id.Length > 10)//2,147,483,647
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                    }
                    decimal get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                    if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围！");
                    }
                }
                // Same id-only shape with the RCHB type.
                out_lable_id_batch = "RCHB" + "," + temp_lable_id + "," + "" + "," + "" + "," + "";
            }
            else if ((lable_qrcode_type) == "HQBQ")
            {
                temp_lable_id = Common.Right(temp_lable_id, temp_lable_id.Length - 4);//去掉4位标识符
                //非数字检查
                if (Common.checkDigit(temp_lable_id) == false)
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，正确扫码的内容应该是4位标识符+ID信息！");
                }
                else
                {
                    if (temp_lable_id.Length > 10)//2,147,483,647
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                    }
                    decimal get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                    if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围！");
                    }
                }
                // Same id-only shape with the HQBQ type.
                out_lable_id_batch = "HQBQ" + "," + temp_lable_id + "," + "" + "," + "" + "," + "";
            }
            else
            {
                //分号隔开的标签内容
                string jxcode_batch_no = "";
                string jxcode_roll_no = "0";
                string jxcode_split_roll_no = "0";
                // Unprefixed text: segment 0 is the numeric id, 4 the batch, 5 the roll and 8 the
                // split roll. Roll and split default to "0".
                if (lable_id_info_array.Length > 0) { temp_lable_id = lable_id_info_array[0]; }
                if (lable_id_info_array.Length > 4) { jxcode_batch_no = lable_id_info_array[4]; }
                if (lable_id_info_array.Length > 5) { jxcode_roll_no = lable_id_info_array[5]; }
                if (lable_id_info_array.Length > 8) { jxcode_split_roll_no = lable_id_info_array[8]; }

                // An empty first segment, as in text starting with ';', is reported below.
                if ((temp_lable_id) + "CS" != "CS")
                {
                    if (Common.checkDigit(temp_lable_id) == false)
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，标签扫码ID=" + temp_lable_id + "，不符合整数要求，请从库存表重新打印标签！");
                    }
                    else
                    {
                        if (temp_lable_id.Length > 10)//2,147,483,647
                        {
                            System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                            Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大10位长度，请从库存表重新打印标签！");
                        }
                        decimal get_int_lable_id = Convert.ToDecimal(temp_lable_id);
                        if (get_int_lable_id > int.MaxValue)//2,147,483,647整型溢出
                        {
                            System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                            Common.AlertEnd("标签二维码内容" + lable_id_info + "ID有误，超出最大数据溢出范围，请从库存表重新打印标签！");
                        }
                    }
                }
                else
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "ID值空，请从库存表重新打印标签！");
                }

                // A batch is mandatory here, unlike QTRK labels, which can fall back to the batch
                // record.
                if ((jxcode_batch_no) + "CS" == "CS")
                {
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                    Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，扫码批号=NULL，不符合批号要求，请从库存表重新打印标签！");
                }
                if ((jxcode_roll_no) + "CS" != "CS")
                {
                    if (Common.checkDigit(jxcode_roll_no) == false)
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，卷号扫码内容=" + jxcode_roll_no + "，不符合整数要求，请从库存表重新打印标签！");
                    }
                }
                if ((jxcode_split_roll_no) + "CS" != "CS")
                {
                    if (Common.checkDigit(jxcode_split_roll_no) == false)
                    {
                        System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\">try{parent.document.getElementById('append_status').value = 0;}catch(err){};</script>");
                        Common.AlertEnd("标签二维码内容" + lable_id_info + "有误，分切卷号扫码内容=" + jxcode_split_roll_no + "，不符合整数要求，请从库存表重新打印标签！");
                    }
                }

                if (jxcode_batch_no.IndexOf(",") > -1)
                {
                    Common.AlertEnd("批号里面" + jxcode_batch_no + "不能使用逗号等特殊符号，本标签无法扫码，请重新新增标签！" + lable_qrcode_type);
                }

                // Same empty type slot as the inline QTRK result. Example: "345;p;q;r;B7;2;s;t;0"
                // gives ",345,B7,2,0".
                out_lable_id_batch = "," + temp_lable_id + "," + jxcode_batch_no + "," + jxcode_roll_no + "," + jxcode_split_roll_no;
            }

            // Holds type, id, batch, roll and split roll separated by commas, with empty slots
            // wherever a branch has no value.
            return out_lable_id_batch;
        }


        //--4-1、物料入库且修改库存明细数量
        public int erp_stock_running_in_update(int run_operating_center_inner_id, int run_warehouse_inner_id, string run_product_code, string run_in_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, int run_stock_list_id, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, decimal run_order_price)
        {

            if (((run_warehouse_inner_id) + "CS") == "CS")
            {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            // Same 255-character remark cut as the outbound methods.
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            //通过仓库ID确定操作中心ID
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                // The centre comes from the warehouse allocation when it is found.
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            // Inbound counterpart of erp_stock_running_out_update: running_type '1', end = begin +
            // quantity, able and sum quantities raised, and the existing detail row raised with
            // soruce set to this order id. Example: total 40 and quantity 6 give begin 40 and end
            // 46. No summary row is created here.
            string erp_sql = "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,in_price) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_in_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','1','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)+(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "');update scm_product_stock set able_quantity=able_quantity+(" + run_quantity + "),sum_quantity=sum_quantity+(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';update scm_product_stock_list set quantity=quantity+(" + run_quantity + "),soruce='" + run_order_id + "',edit_time=getdate(),editor='" + run_name + "' where id='" + run_stock_list_id + "';";
            int run_return_value = mydbconn.ExecSQL(erp_sql);

            // A result of 1 is logged with the SQL text; the value is returned either way.
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(erp_sql, 1)); }

            return run_return_value;
        }

        //--4-2、重量版物料入库且修改库存明细数量与重量
        public int erp_stock_running_weight_in_update(int run_operating_center_inner_id, int run_warehouse_inner_id, string run_product_code, string run_in_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, int run_stock_list_id, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, decimal run_order_price, string run_produce_time, decimal run_product_weight)
        {
            if (((run_warehouse_inner_id) + "CS") == "CS")
            {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            if ((run_produce_time + "CS") == "CS")
            {
                // An empty production date becomes the current timestamp for the running entry.
                run_produce_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            // Weight variant: the running entry records weight, and the detail row gains it with
            // isnull, so a NULL weight starts from 0. Example: weight 18 plus 6 gives 24.
            string erp_sql = "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,in_price,produce_time,running_weight) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_in_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','1','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)+(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "','" + run_product_weight + "');update scm_product_stock set able_quantity=able_quantity+(" + run_quantity + "),sum_quantity=sum_quantity+(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';update scm_product_stock_list set quantity=quantity+(" + run_quantity + "),stock_weight=isnull(stock_weight,0)+(" + run_product_weight + "),soruce='" + run_order_id + "',edit_time=getdate(),editor='" + run_name + "' where id='" + run_stock_list_id + "';";
            int run_return_value = mydbconn.ExecSQL(erp_sql);

            // Logged on 1 and returned unchanged.
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(erp_sql, 1)); }

            return run_return_value;
        }

        //--5-1、物料入库并新增库存明细
        public int erp_stock_running_in_insert(int run_operating_center_inner_id, string run_operating_center_name, int run_warehouse_inner_id, string run_product_code, string run_product_name, string run_in_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, decimal run_order_price, string run_produce_time)
        {
            if (((run_warehouse_inner_id) + "CS") == "CS")
            {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            if ((run_produce_time + "CS") == "CS")
            {
                // An empty production date becomes the current timestamp, stored on both the
                // running entry and the new detail row.
                run_produce_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                // Same centre derivation as the other movement methods.
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            //库存中没有本物料则先插入库存记录
            string stock_sql = "IF NOT EXISTS (SELECT id FROM scm_product_stock WHERE operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "') insert into scm_product_stock (operating_center_inner_id,product_code,product_name,able_quantity,sum_quantity,input_time,inputor) values ('" + run_operating_center_inner_id + "','" + run_product_code + "','" + run_product_name + "','0','0',getdate(),'" + run_name + "');";
            // The summary row must exist before the batch below. Otherwise its UPDATE would change
            // nothing while the running entry still recorded the receipt.
            mydbconn.ExecSQL(stock_sql);

            // Writes the running entry, raises the totals and inserts a new detail row carrying
            // batch, roll, split roll, width, length and quality status. That row's
            // warehouse_location receives run_operating_center_name.
            string erp_sql = "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,in_price,produce_time) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_in_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','1','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)+(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "');update scm_product_stock set able_quantity=able_quantity+(" + run_quantity + "),sum_quantity=sum_quantity+(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';insert into scm_product_stock_list (operating_center_inner_id,warehouse_location,warehouse_inner_id,product_code,product_name,produce_time,enter_warehouse_time,quantity,soruce,input_time,inputor,batch_no,roll_no,split_roll_no,stock_width,stock_length,quality_status) values ('" + run_operating_center_inner_id + "','" + run_operating_center_name + "','" + run_warehouse_inner_id + "','" + run_product_code + "','" + run_product_name + "','" + run_produce_time + "',getdate(),(" + run_quantity + "),'" + run_order_id + "',getdate(),'" + run_name + "','" + run_batch_no + "','" + run_roll_no + "','" + run_split_roll_no + "','" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "');";
            int run_return_value = mydbconn.ExecSQL(erp_sql);

            // Logged on 1 and returned unchanged.
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(erp_sql, 1)); }

            return run_return_value;
        }

        //--5-2、重量版物料入库并新增库存明细
        public int erp_stock_running_weight_in_insert(int run_operating_center_inner_id, string run_operating_center_name, int run_warehouse_inner_id, string run_product_code, string run_product_name, string run_in_stock_type_name, string run_order_id, string run_order_sub_id, string run_batch_no, int run_roll_no, int run_split_roll_no, decimal run_quantity, string run_username, string run_name, decimal run_stock_width, decimal run_stock_length, int run_quality_status, string run_order_sn, string run_row_sn, string run_running_remark, string run_database_table, decimal run_order_price, string run_produce_time, decimal run_product_weight)
        {
            if (((run_warehouse_inner_id) + "CS") == "CS")
            {
                run_warehouse_inner_id = run_operating_center_inner_id;
            }
            if ((run_running_remark ?? "").Length > 255) { run_running_remark = Common.Left(run_running_remark ?? "", 255); }
            if ((run_produce_time + "CS") == "CS")
            {
                run_produce_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string sql_cs = "select all_code from scm_stock_allocation where sid='" + run_warehouse_inner_id + "'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "operationTable");
            getTable = cmdTemp.Tables["operationTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                string warehouse_location = getTable.Rows[0]["all_code"].ToString();
                run_operating_center_inner_id = Convert.ToInt32(Common.ZeroFormat(Common.Right(Common.Left(warehouse_location, 9), 6)));
            }

            //库存中没有本物料则先插入库存记录
            string stock_sql = "IF NOT EXISTS (SELECT id FROM scm_product_stock WHERE operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "') insert into scm_product_stock (operating_center_inner_id,product_code,product_name,able_quantity,sum_quantity,input_time,inputor) values ('" + run_operating_center_inner_id + "','" + run_product_code + "','" + run_product_name + "','0','0',getdate(),'" + run_name + "');";
            // Same summary-row guarantee as the non-weight variant.
            mydbconn.ExecSQL(stock_sql);

            // Like erp_stock_running_in_insert, with weight recorded on the running entry and
            // stored as stock_weight on the new detail row.
            string erp_sql = "declare @begin_quantity decimal(18, 8);select @begin_quantity=sum_quantity from scm_product_stock where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';if @begin_quantity is null begin set @begin_quantity=0 end;insert into scm_product_running_list (operating_center_inner_id,warehouse_inner_id,order_type,database_table,order_code,order_sub_id,batch_no,product_code,running_type,quantity,running_time,operator,operator_name,begin_quantity,end_quantity,running_width,running_length,quality_status,roll_no,split_roll_no,begin_moving_weighted_average_price,moving_weighted_average_price,end_moving_weighted_average_price,order_sn,row_sn,running_remark,in_price,produce_time,running_weight) values ('" + run_operating_center_inner_id + "','" + run_warehouse_inner_id + "','" + run_in_stock_type_name + "','" + run_database_table + "','" + run_order_id + "','" + run_order_sub_id + "','" + run_batch_no + "','" + run_product_code + "','1','" + run_quantity + "',getdate(),'" + run_username + "','" + run_name + "',isnull(@begin_quantity,0),isnull(@begin_quantity,0)+(" + run_quantity + "),'" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "','" + run_roll_no + "','" + run_split_roll_no + "',0,0,0,'" + run_order_sn + "','" + run_row_sn + "','" + run_running_remark + "','" + run_order_price + "','" + run_produce_time + "','" + run_product_weight + "');update scm_product_stock set able_quantity=able_quantity+(" + run_quantity + "),sum_quantity=sum_quantity+(" + run_quantity + "),edit_time=getdate(),editor='" + run_name + "' where operating_center_inner_id='" + run_operating_center_inner_id + "' and product_code='" + run_product_code + "';insert into scm_product_stock_list (operating_center_inner_id,warehouse_location,warehouse_inner_id,product_code,product_name,produce_time,enter_warehouse_time,quantity,stock_weight,soruce,input_time,inputor,batch_no,roll_no,split_roll_no,stock_width,stock_length,quality_status) values ('" + run_operating_center_inner_id + "','" + run_operating_center_name + "','" + run_warehouse_inner_id + "','" + run_product_code + "','" + run_product_name + "','" + run_produce_time + "',getdate(),(" + run_quantity + "),(" + run_product_weight + "),'" + run_order_id + "',getdate(),'" + run_name + "','" + run_batch_no + "','" + run_roll_no + "','" + run_split_roll_no + "','" + run_stock_width + "','" + run_stock_length + "','" + run_quality_status + "');";
            int run_return_value = mydbconn.ExecSQL(erp_sql);

            // Logged on 1 and returned unchanged.
            if ((run_return_value) == 1) { Common.InsertActionLog("ERP操作", run_order_id, "", run_name, "ERP-SQL执行失败", Common.DBC_SBC(erp_sql, 1)); }

            return run_return_value;
        }
        #endregion

        #region 出库前库存检查函数
        //按物料先进先出检查库存是否足够出库
        public int erp_stock_check_fifo(string check_out_product_code_quantity_all, string check_out_stock_username)
        {
            // Returns 0 when stock suffices; a shortfall or bad input is reported through
            // Common.HtmEnd.
            if ((check_out_product_code_quantity_all + "CS") == "CS")
            {
                Common.HtmEnd("[LZQ250313001]未传入物料出库明细及数量！");
            }
            if ((check_out_stock_username + "CS") == "CS")
            {
                Common.HtmEnd("[LZQ250313002]未传入本次出库操作人用户名！");
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            //清理本人及三天前的临时库存数据
            string sql_cs = "delete from scm_product_stock_list_temporary where inputor='" + check_out_stock_username + "' or datediff(day,input_time,getdate())>3;";
            // Clears this user's earlier staging rows and any rows older than three days by
            // input_time, so deductions from a previous check do not carry into this one.
            mydbconn.ExecSQL(sql_cs);
            DataSet cmdTemp;
            DataTable getTable;
            string incepted_status = "";
            string incepted_status_sql = "";
            //查询系统配置的不良品状态组
            sql_cs = "select info_content_0 from all_around_information where interid='100211'";
            cmdTemp = mydbconn.GetDataSet(sql_cs, "tableStock");
            getTable = cmdTemp.Tables["tableStock"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                // The configured list of excluded quality statuses, the same setting the FIFO
                // outbound reads.
                incepted_status = getTable.Rows[0]["info_content_0"].ToString();
            }
            if ((incepted_status + "CS") != "CS")
            {
                incepted_status = incepted_status.Replace(",,", ",");
                // Trimming twice removes up to two leading and two trailing commas after doubled
                // commas are collapsed.
                if (Common.Left(incepted_status, 1) == ",") { incepted_status = Common.Right(incepted_status, incepted_status.Length - 1); }
                if (Common.Right(incepted_status, 1) == ",") { incepted_status = Common.Left(incepted_status, incepted_status.Length - 1); }
                if (Common.Left(incepted_status, 1) == ",") { incepted_status = Common.Right(incepted_status, incepted_status.Length - 1); }
                if (Common.Right(incepted_status, 1) == ",") { incepted_status = Common.Left(incepted_status, incepted_status.Length - 1); }
                // Turns "3,5" into "3' and isnull(…quality_status,0)<>'5". The wrapper further
                // down completes this to (isnull(q,0)<>'3' and isnull(q,0)<>'5'), so a NULL status
                // counts as 0.
                incepted_status_sql = incepted_status.Replace(",", "' and isnull(scm_product_stock_list.quality_status,0)<>'");
            }
            // Items are separated by "&@&"; one leading and one trailing separator are removed.
            if (Common.Left(check_out_product_code_quantity_all, 3) == "&@&") { check_out_product_code_quantity_all = Common.Right(check_out_product_code_quantity_all, check_out_product_code_quantity_all.Length - 3); }
            if (Common.Right(check_out_product_code_quantity_all, 3) == "&@&") { check_out_product_code_quantity_all = Common.Left(check_out_product_code_quantity_all, check_out_product_code_quantity_all.Length - 3); }

            //拼接需要检查的物料与仓库条件
            string product_where = "";
            // Each item's fields are "&|&"-separated: 0 product code, 1 quantity, 2
            // allocation-code prefix, 3 width, 4 batch, 5 quality status, 6 production date.
            string[] product_info_array = check_out_product_code_quantity_all.Split(new string[] { "&@&" }, StringSplitOptions.None);
            for (int i = 0; i < product_info_array.Length; i++)
            {
                string[] product_info = product_info_array[i].Split(new string[] { "&|&" }, StringSplitOptions.None);
                string out_product_code = (product_info[0] ?? "");
                string out_quantity = "";
                if (product_info.Length >= 2) { out_quantity = product_info[1]; }
                if ((out_quantity + "CS") == "CS")
                {
                    Common.HtmEnd(out_product_code + "物料出库数量禁止为空，不传入请录入0");
                }
                string out_allocation_code = "";
                if (product_info.Length >= 3) { out_allocation_code = product_info[2]; }
                if ((out_allocation_code + "CS") == "CS")
                {
                    Common.HtmEnd(out_product_code + "物料出库仓库禁止为空，不传入请录入00_100000");
                }
                // Builds an OR list of product-and-prefix pairs; the trailing " or " is removed
                // just below.
                product_where = product_where + "(scm_product_stock_list.product_code='" + out_product_code + "' and scm_stock_allocation.all_code like '" + out_allocation_code + "%') or ";
            }
            if (Common.Left(product_where, 4) == " or ") { product_where = Common.Right(product_where, product_where.Length - 4); }
            if (Common.Right(product_where, 4) == " or ") { product_where = Common.Left(product_where, product_where.Length - 4); }

            //复制可出库库存到临时表
            string temporary_sql = "insert into scm_product_stock_list_temporary (id, batch_no, product_code, product_name, warehouse_location, warehouse_inner_id, operating_center_inner_id, produce_time, enter_warehouse_time, quality_status, quantity, lend_quantity, input_time, inputor, stock_width, stock_length, roll_no, split_roll_no, supplier_code, supplier_name)";
            // Copies every matching detail row into staging under this username, leaving out
            // excluded statuses. The INNER JOIN leaves out rows without an allocation entry. Items
            // share this one staged copy, so two items for the same product draw from a single
            // pool.
            temporary_sql = temporary_sql + " select scm_product_stock_list.id, scm_product_stock_list.batch_no, scm_product_stock_list.product_code, scm_product_stock_list.product_name, scm_product_stock_list.warehouse_location, scm_product_stock_list.warehouse_inner_id, scm_product_stock_list.operating_center_inner_id, scm_product_stock_list.produce_time, scm_product_stock_list.enter_warehouse_time, scm_product_stock_list.quality_status, scm_product_stock_list.quantity, scm_product_stock_list.lend_quantity, getdate(), '" + check_out_stock_username + "', scm_product_stock_list.stock_width, scm_product_stock_list.stock_length, scm_product_stock_list.roll_no, scm_product_stock_list.split_roll_no, scm_product_stock_list.supplier_code, scm_product_stock_list.supplier_name from scm_product_stock_list INNER JOIN scm_stock_allocation ON scm_product_stock_list.warehouse_inner_id = scm_stock_allocation.sid where (" + product_where + ")";
            if ((incepted_status_sql + "CS") != "CS")
            {
                temporary_sql = temporary_sql + " and (isnull(scm_product_stock_list.quality_status,0)<>'" + incepted_status_sql + "')";
            }
            mydbconn.ExecSQL(temporary_sql);

            //在临时表中按先进先出扣减，检查数量是否足够
            for (int i = 0; i < product_info_array.Length; i++)
            {
                string[] product_info = product_info_array[i].Split(new string[] { "&|&" }, StringSplitOptions.None);
                string out_product_code = (product_info[0] ?? "");
                decimal out_quantity = 0;
                // Convert.ToDecimal throws on non-numeric quantity text; the first loop only
                // checked that it was present.
                if (product_info.Length >= 2) { out_quantity = Convert.ToDecimal(product_info[1]); }
                string out_allocation_code = "";
                if (product_info.Length >= 3) { out_allocation_code = product_info[2]; }
                if ((out_allocation_code + "CS") == "CS")
                {
                    Common.HtmEnd(out_product_code + "物料出库仓库禁止为空，不传入请录入00_100000");
                }
                string out_width = "";
                if (product_info.Length >= 4) { out_width = product_info[3]; }
                string out_batch_no = "";
                if (product_info.Length >= 5) { out_batch_no = product_info[4]; }
                string out_quality_status = "";
                if (product_info.Length >= 6) { out_quality_status = product_info[5]; }
                string out_produce_time = "";
                if (product_info.Length >= 7) { out_produce_time = product_info[6]; }

                // Tracks what is still unmet for this item.
                decimal left_quantity = out_quantity;
                if (left_quantity > 0)
                {
                    // Candidate staged rows for this user, product and prefix, refined by the
                    // optional filters below. Width and status are converted to numbers before
                    // quoting, so non-numeric text throws.
                    string check_sql = "select scm_product_stock_list_temporary.id,scm_product_stock_list_temporary.quantity from scm_product_stock_list_temporary LEFT OUTER JOIN scm_stock_allocation ON scm_product_stock_list_temporary.warehouse_inner_id = scm_stock_allocation.sid where scm_product_stock_list_temporary.inputor='" + check_out_stock_username + "' and scm_stock_allocation.all_code like '" + out_allocation_code + "%' and scm_product_stock_list_temporary.product_code='" + out_product_code + "'";
                    if ((out_width + "CS") != "CS") { check_sql = check_sql + " and scm_product_stock_list_temporary.stock_width='" + Convert.ToDecimal(out_width) + "'"; }
                    if ((out_batch_no + "CS") != "CS") { check_sql = check_sql + " and scm_product_stock_list_temporary.batch_no='" + out_batch_no + "'"; }
                    if ((out_quality_status + "CS") != "CS") { check_sql = check_sql + " and scm_product_stock_list_temporary.quality_status='" + Convert.ToInt32(out_quality_status) + "'"; }
                    if ((out_produce_time + "CS") != "CS") { check_sql = check_sql + " and scm_product_stock_list_temporary.produce_time='" + out_produce_time + "'"; }
                    // Oldest production date first, mirroring erp_stock_running_out_fifo.
                    check_sql = check_sql + " order by scm_product_stock_list_temporary.produce_time asc";
                    cmdTemp = mydbconn.GetDataSet(check_sql, "tableStock");
                    getTable = cmdTemp.Tables["tableStock"];
                    if ((getTable != null && getTable.Rows.Count > 0))
                    {
                        // Example: 12 needed, staged rows 5 and 10. The first is smaller, so it is
                        // deleted and 7 remain; the second covers the rest and drops to 3. A later
                        // item for the same product then sees only those 3.
                        for (int j = 0; j < getTable.Rows.Count; j++)
                        {
                            decimal temporary_quantity = Convert.ToDecimal(getTable.Rows[j]["quantity"].ToString());
                            int temporary_id = Convert.ToInt32(getTable.Rows[j]["id"].ToString());
                            if (left_quantity > 0)
                            {
                                if ((temporary_quantity - left_quantity) >= 0)
                                {
                                    if ((temporary_quantity - left_quantity) == 0)
                                    {
                                        mydbconn.ExecSQL("delete from scm_product_stock_list_temporary where id='" + temporary_id + "' and inputor='" + check_out_stock_username + "';");
                                    }
                                    else
                                    {
                                        mydbconn.ExecSQL("update scm_product_stock_list_temporary set quantity=quantity-(" + left_quantity + "),edit_time=getdate() where id='" + temporary_id + "' and inputor='" + check_out_stock_username + "';");
                                    }
                                    left_quantity = 0;
                                }
                                else
                                {
                                    mydbconn.ExecSQL("delete from scm_product_stock_list_temporary where id='" + temporary_id + "' and inputor='" + check_out_stock_username + "';");
                                    left_quantity = left_quantity - temporary_quantity;
                                }
                            }
                        }
                    }
                }
                // Anything still unmet means stock is short for this item, and the check ends with
                // a message listing the attributes to compare.
                if (left_quantity > 0)
                {
                    Common.HtmEnd(out_product_code + "物料可允许出库质量状态的库存数量不足，禁止出库，请检查库存的数量、质量状态、货位、生产日期、批号、宽度等于出库订单的匹配状况！");
                }
            }
            // Staged rows stay until this user's next check or the three-day cleanup.
            return 0;
        }

        //按库存明细ID检查库存是否足够出库
        public int erp_stock_check_sent_list(string check_out_product_code_quantity_all, string check_out_stock_username)
        {
            if ((check_out_product_code_quantity_all + "CS") == "CS")
            {
                Common.HtmEnd("[LZQ250313003]未传入物料出库明细及数量！");
            }
            if ((check_out_stock_username + "CS") == "CS")
            {
                Common.HtmEnd("[LZQ250313004]未传入本次出库操作人用户名！");
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            //清理本人及三天前的临时库存数据
            string sql_cs = "delete from scm_product_stock_list_temporary where inputor='" + check_out_stock_username + "' or datediff(day,input_time,getdate())>3;";
            // Same cleanup as the FIFO check: this user's staging rows and anything older than
            // three days.
            mydbconn.ExecSQL(sql_cs);
            DataSet cmdTemp;
            DataTable getTable;
            // Items are separated by "&@&"; one leading and one trailing separator are removed.
            if (Common.Left(check_out_product_code_quantity_all, 3) == "&@&") { check_out_product_code_quantity_all = Common.Right(check_out_product_code_quantity_all, check_out_product_code_quantity_all.Length - 3); }
            if (Common.Right(check_out_product_code_quantity_all, 3) == "&@&") { check_out_product_code_quantity_all = Common.Left(check_out_product_code_quantity_all, check_out_product_code_quantity_all.Length - 3); }

            //拼接需要检查的库存明细ID条件
            string stock_list_where = "";
            // Each "&@&" item is a comma list of "id:quantity" entries; all ids are collected into
            // one OR condition.
            string[] stock_info_array = check_out_product_code_quantity_all.Split(new string[] { "&@&" }, StringSplitOptions.None);
            for (int i = 0; i < stock_info_array.Length; i++)
            {
                string stock_info = stock_info_array[i];
                if (Common.Left(stock_info, 1) == ",") { stock_info = Common.Right(stock_info, stock_info.Length - 1); }
                if (Common.Right(stock_info, 1) == ",") { stock_info = Common.Left(stock_info, stock_info.Length - 1); }
                foreach (string stock_list_info in stock_info.Split(new string[] { "," }, StringSplitOptions.None))
                {
                    string[] stock_list_info_array = stock_list_info.Split(new string[] { ":" }, StringSplitOptions.None);
                    string stock_list_id = stock_list_info_array[0];
                    string out_quantity = "";
                    if (stock_list_info_array.Length >= 2) { out_quantity = stock_list_info_array[1]; }
                    if ((out_quantity + "CS") == "CS")
                    {
                        Common.HtmEnd(stock_list_id + "物料出库数量禁止为空，不传入请录入0");
                    }
                    stock_list_where = stock_list_where + "(scm_product_stock_list.id='" + stock_list_id + "') or ";
                }
            }
            if (Common.Left(stock_list_where, 4) == " or ") { stock_list_where = Common.Right(stock_list_where, stock_list_where.Length - 4); }
            if (Common.Right(stock_list_where, 4) == " or ") { stock_list_where = Common.Left(stock_list_where, stock_list_where.Length - 4); }

            //复制库存明细到临时表
            string temporary_sql = "insert into scm_product_stock_list_temporary (id, batch_no, product_code, product_name, warehouse_location, warehouse_inner_id, operating_center_inner_id, produce_time, enter_warehouse_time, quality_status, quantity, lend_quantity, input_time, inputor, stock_width, stock_length, roll_no, split_roll_no, supplier_code, supplier_name)";
            // Copies the named detail rows into staging for this user. The quality exclusion of
            // the FIFO check does not apply here.
            temporary_sql = temporary_sql + " select scm_product_stock_list.id, scm_product_stock_list.batch_no, scm_product_stock_list.product_code, scm_product_stock_list.product_name, scm_product_stock_list.warehouse_location, scm_product_stock_list.warehouse_inner_id, scm_product_stock_list.operating_center_inner_id, scm_product_stock_list.produce_time, scm_product_stock_list.enter_warehouse_time, scm_product_stock_list.quality_status, scm_product_stock_list.quantity, scm_product_stock_list.lend_quantity, getdate(), '" + check_out_stock_username + "', scm_product_stock_list.stock_width, scm_product_stock_list.stock_length, scm_product_stock_list.roll_no, scm_product_stock_list.split_roll_no, scm_product_stock_list.supplier_code, scm_product_stock_list.supplier_name from scm_product_stock_list INNER JOIN scm_stock_allocation ON scm_product_stock_list.warehouse_inner_id = scm_stock_allocation.sid where (" + stock_list_where + ")";
            mydbconn.ExecSQL(temporary_sql);

            //在临时表中扣减，检查数量是否足够
            for (int i = 0; i < stock_info_array.Length; i++)
            {
                string stock_info = stock_info_array[i];
                if (Common.Left(stock_info, 1) == ",") { stock_info = Common.Right(stock_info, stock_info.Length - 1); }
                if (Common.Right(stock_info, 1) == ",") { stock_info = Common.Left(stock_info, stock_info.Length - 1); }
                foreach (string stock_list_info in stock_info.Split(new string[] { "," }, StringSplitOptions.None))
                {
                    string[] stock_list_info_array = stock_list_info.Split(new string[] { ":" }, StringSplitOptions.None);
                    string stock_list_id = stock_list_info_array[0];
                    decimal out_quantity = 0;
                    // Convert.ToDecimal throws on a non-numeric quantity.
                    if (stock_list_info_array.Length >= 2) { out_quantity = Convert.ToDecimal(stock_list_info_array[1]); }
                    decimal left_quantity = out_quantity;
                    string stock_product_code = "";
                    if (left_quantity > 0)
                    {
                        // Reads the staged copy of exactly this id, so a second entry for the same
                        // id sees what the first one left.
                        string check_sql = "select id,quantity,product_code from scm_product_stock_list_temporary where id='" + stock_list_id + "' and inputor='" + check_out_stock_username + "'";
                        check_sql = check_sql + " order by produce_time asc";
                        cmdTemp = mydbconn.GetDataSet(check_sql, "tableStock");
                        getTable = cmdTemp.Tables["tableStock"];
                        if ((getTable != null && getTable.Rows.Count > 0))
                        {
                            // Example: row 7 holds 10, and entries 7:6 and 7:6 arrive. The first
                            // leaves 4; the second deletes the row, still lacks 2 and ends the
                            // check.
                            for (int j = 0; j < getTable.Rows.Count; j++)
                            {
                                decimal temporary_quantity = Convert.ToDecimal(getTable.Rows[j]["quantity"].ToString());
                                int temporary_id = Convert.ToInt32(getTable.Rows[j]["id"].ToString());
                                stock_product_code = getTable.Rows[j]["product_code"].ToString();
                                if (left_quantity > 0)
                                {
                                    if ((temporary_quantity - left_quantity) >= 0)
                                    {
                                        if ((temporary_quantity - left_quantity) == 0)
                                        {
                                            mydbconn.ExecSQL("delete from scm_product_stock_list_temporary where id='" + temporary_id + "' and inputor='" + check_out_stock_username + "';");
                                        }
                                        else
                                        {
                                            mydbconn.ExecSQL("update scm_product_stock_list_temporary set quantity=quantity-(" + left_quantity + "),edit_time=getdate() where id='" + temporary_id + "' and inputor='" + check_out_stock_username + "';");
                                        }
                                        left_quantity = 0;
                                    }
                                    else
                                    {
                                        mydbconn.ExecSQL("delete from scm_product_stock_list_temporary where id='" + temporary_id + "' and inputor='" + check_out_stock_username + "';");
                                        left_quantity = left_quantity - temporary_quantity;
                                    }
                                }
                            }
                        }
                    }
                    // An id not in staging leaves its full quantity unmet and is reported too,
                    // with an empty product code in the message.
                    if (left_quantity > 0)
                    {
                        Common.HtmEnd("库存ID号" + stock_list_id + "的物料" + stock_product_code + "可允许出库的库存数量不足，禁止出库，一般情况由于其他人进行出库造成本次出库库存不足！");
                    }
                }
            }
            // Reached only when every entry was covered.
            return 0;
        }
        #endregion

        #region 库存与流水检查函数
        //检查库存及流水是否逻辑错误（库存数量应该等于明细合计与流水最后一条期末余额）
        public int erp_stock_running_list_check(string check_product_code_all)
        {
            int run_return_value = 0;
            if ((check_product_code_all) + "CS" == "CS")
            {
                Common.HtmEnd("未传入物料编码信息！");
            }
            // A leading or trailing "&|&" is removed before splitting the product codes.
            if (Common.Left(check_product_code_all, 3) == "&|&") { check_product_code_all = Common.Right(check_product_code_all, check_product_code_all.Length - 3); }
            if (Common.Right(check_product_code_all, 3) == "&|&") { check_product_code_all = Common.Left(check_product_code_all, check_product_code_all.Length - 3); }

            //for循环每个物料编码进行库存检查
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string error_info = "";
            string list_check_sql = "";
            string[] product_code_array = check_product_code_all.Split(new string[] { "&|&" }, StringSplitOptions.None);
            for (int i = 0; i <= product_code_array.Length - 1; i ++)
            {
                // First test: for this product, any operating centre whose sum_quantity differs
                // from the sum of its detail rows. The INNER JOIN skips centres with no detail
                // rows. Example: total 40 with details 25 and 10 reports 40 against 35.
                list_check_sql = "SELECT scm_product_stock.product_code, scm_product_stock.operating_center_inner_id,scm_product_stock.sum_quantity,view_scm_product_stock_list.list_quantity FROM scm_product_stock INNER JOIN (select SUM(quantity) as list_quantity,product_code,operating_center_inner_id from scm_product_stock_list group by product_code,operating_center_inner_id) view_scm_product_stock_list ON scm_product_stock.product_code = view_scm_product_stock_list.product_code AND scm_product_stock.operating_center_inner_id = view_scm_product_stock_list.operating_center_inner_id where scm_product_stock.sum_quantity<>view_scm_product_stock_list.list_quantity and scm_product_stock.product_code='" + product_code_array[i] + "'";
                cmdTemp = mydbconn.GetDataSet(list_check_sql, "tableStock");
                getTable = cmdTemp.Tables["tableStock"];
                if ((getTable != null && getTable.Rows.Count > 0))
                {
                    for (int cs_int = 0; cs_int <= getTable.Rows.Count - 1; cs_int ++)
                    {
                        string product_code = getTable.Rows[cs_int]["product_code"].ToString();
                        string sum_quantity = Common.ZeroFormat(getTable.Rows[cs_int]["sum_quantity"].ToString());
                        string list_quantity = Common.ZeroFormat(getTable.Rows[cs_int]["list_quantity"].ToString());
                        // Each mismatch is appended to error_info, prefixed by "；".
                        error_info = error_info + "；APP物料：" + product_code + "，库存总数：" + sum_quantity + "，明细总数：" + list_quantity;
                    }
                }

                // Second test: the total against end_quantity of the newest running entry (highest
                // id) for the same centre and product. A product with no running entry gives NULL,
                // and <> with NULL is never true, so it is not reported.
                list_check_sql = "select * from (select scm_product_stock.id,scm_product_stock.sum_quantity,scm_product_stock.product_code,scm_product_stock.product_name,(select top 1 end_quantity from scm_product_running_list where operating_center_inner_id=scm_product_stock.operating_center_inner_id and product_code=scm_product_stock.product_code order by id desc) as end_quantity from scm_product_stock where scm_product_stock.product_code='" + product_code_array[i] + "') as cs_view where sum_quantity<>end_quantity";
                cmdTemp = mydbconn.GetDataSet(list_check_sql, "tableStock");
                getTable = cmdTemp.Tables["tableStock"];
                if ((getTable != null && getTable.Rows.Count > 0))
                {
                    for (int cs_int = 0; cs_int <= getTable.Rows.Count - 1; cs_int ++)
                    {
                        string product_code = getTable.Rows[cs_int]["product_code"].ToString();
                        string sum_quantity = Common.ZeroFormat(getTable.Rows[cs_int]["sum_quantity"].ToString());
                        string end_quantity = Common.ZeroFormat(getTable.Rows[cs_int]["end_quantity"].ToString());
                        error_info = error_info + "；APP物料：" + product_code + "，库存总数：" + sum_quantity + "，流水最后期末值：" + end_quantity;
                    }
                }
            }
            if ((error_info) + "CS" != "CS")
            {
                string sql_cs = "insert into mis_client_abnormal_log (abnormal_type,abnormal_content,input_time,post_flag) values (@abnormal_type,@abnormal_content,getdate(),'0');";
                string[,] data_id_cs;
                data_id_cs = new string[,] { { "abnormal_type", "ERP流水库存错误" }, { "abnormal_content", error_info } };
                // All mismatches go in as one parameterised row of mis_client_abnormal_log, with
                // post_flag '0'.
                mydbconn.ExecSQL(sql_cs, data_id_cs);
                // The browser is shown an alert; the return value stays 0 either way.
                System.Web.HttpContext.Current.Response.Write("<script language=\"javascript\">alert('库存及流水发生逻辑错误，系统已经记录，请检查!!!');</script>");
            }

            return run_return_value;
        }

        //检查库存及流水是否逻辑错误，并在异常记录中附加页面信息
        public int erp_stock_running_list_check(string check_product_code_all, string check_error_page_content_cscs)
        {
            int run_return_value = 0;
            if ((check_product_code_all) + "CS" == "CS")
            {
                Common.HtmEnd("未传入物料编码信息！");
            }
            if (Common.Left(check_product_code_all, 3) == "&|&") { check_product_code_all = Common.Right(check_product_code_all, check_product_code_all.Length - 3); }
            // A leading or trailing "&|&" is removed as in the other overload.
            if (Common.Right(check_product_code_all, 3) == "&|&") { check_product_code_all = Common.Left(check_product_code_all, check_product_code_all.Length - 3); }

            //for循环每个物料编码进行库存检查
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            DataSet cmdTemp;
            DataTable getTable;
            string error_info = "";
            string list_check_sql = "";
            string[] product_code_array = check_product_code_all.Split(new string[] { "&|&" }, StringSplitOptions.None);
            for (int i = 0; i <= product_code_array.Length - 1; i ++)
            {
                // Same detail-sum test as the other overload, with a slightly different message
                // prefix.
                list_check_sql = "SELECT scm_product_stock.product_code, scm_product_stock.operating_center_inner_id,scm_product_stock.sum_quantity,view_scm_product_stock_list.list_quantity FROM scm_product_stock INNER JOIN (select SUM(quantity) as list_quantity,product_code,operating_center_inner_id from scm_product_stock_list group by product_code,operating_center_inner_id) view_scm_product_stock_list ON scm_product_stock.product_code = view_scm_product_stock_list.product_code AND scm_product_stock.operating_center_inner_id = view_scm_product_stock_list.operating_center_inner_id where scm_product_stock.sum_quantity<>view_scm_product_stock_list.list_quantity and scm_product_stock.product_code='" + product_code_array[i] + "'";
                cmdTemp = mydbconn.GetDataSet(list_check_sql, "tableStock");
                getTable = cmdTemp.Tables["tableStock"];
                if ((getTable != null && getTable.Rows.Count > 0))
                {
                    for (int cs_int = 0; cs_int <= getTable.Rows.Count - 1; cs_int ++)
                    {
                        string product_code = getTable.Rows[cs_int]["product_code"].ToString();
                        string sum_quantity = Common.ZeroFormat(getTable.Rows[cs_int]["sum_quantity"].ToString());
                        string list_quantity = Common.ZeroFormat(getTable.Rows[cs_int]["list_quantity"].ToString());
                        error_info = error_info + "；物料：" + product_code + "，库存总数：" + sum_quantity + "，明细总数：" + list_quantity;
                    }
                }

                // This variant takes the newest running entry per product for one fixed operating
                // centre only, and compares it with that centre's summary row through the join.
                list_check_sql = "SELECT scm_product_stock.id,scm_product_stock.sum_quantity,scm_product_stock.product_code,scm_product_stock.product_name,cs_view.id as running_id,cs_view.end_quantity,cs_view.running_time FROM scm_product_stock RIGHT OUTER JOIN (select operating_center_inner_id,product_code,end_quantity,running_time,id from scm_product_running_list where id in (select max(id) from scm_product_running_list where operating_center_inner_id='100000' and product_code='" + product_code_array[i] + "' group by product_code)) cs_view ON scm_product_stock.product_code = cs_view.product_code AND scm_product_stock.operating_center_inner_id = cs_view.operating_center_inner_id where scm_product_stock.sum_quantity<>cs_view.end_quantity and scm_product_stock.product_code='" + product_code_array[i] + "'";
                cmdTemp = mydbconn.GetDataSet(list_check_sql, "tableStock");
                getTable = cmdTemp.Tables["tableStock"];
                if ((getTable != null && getTable.Rows.Count > 0))
                {
                    for (int cs_int = 0; cs_int <= getTable.Rows.Count - 1; cs_int ++)
                    {
                        string product_code = getTable.Rows[cs_int]["product_code"].ToString();
                        string sum_quantity = Common.ZeroFormat(getTable.Rows[cs_int]["sum_quantity"].ToString());
                        string end_quantity = Common.ZeroFormat(getTable.Rows[cs_int]["end_quantity"].ToString());
                        error_info = error_info + "；物料：" + product_code + "，库存总数：" + sum_quantity + "，流水最后期末值：" + end_quantity;
                    }
                }
            }
            if ((error_info) + "CS" != "CS")
            {
                // The caller's page content is appended after the mismatch list so the log row
                // shows where the check ran.
                error_info = error_info + "，" + check_error_page_content_cscs;
                string sql_mqcs = "insert into mis_client_abnormal_log (abnormal_type,abnormal_content,input_time,post_flag) values (@abnormal_type,@abnormal_content,getdate(),'0');";
                string[,] data_id_cs;
                data_id_cs = new string[,] { { "abnormal_type", "ERP流水库存错误" }, { "abnormal_content", error_info } };
                mydbconn.ExecSQL(sql_mqcs, data_id_cs);
                System.Web.HttpContext.Current.Response.Write("<script language=\"javascript\">alert('库存及流水发生逻辑错误，系统已经记录，请检查!!!');</script>");
            }

            // Always 0.
            return run_return_value;

        }
        #endregion

        #region 蓝牙标签打印
        //按库存明细或打印单号发送蓝牙标签打印内容
        public int print_blue_tooth_lable(string print_type, string temp_stock_list_id, string temp_order_sn, string temp_user_name)
        {
            AllAroundinfoNameSpace.AllAroundinfo allaroundinfo = new AllAroundinfoNameSpace.AllAroundinfo();
            // The configured label style; only the value "mellavo" changes lines three and four.
            string lable_style = allaroundinfo.Get_allaroundinfo(100153, 0);
            int run_return_value = 0;
            string sql_cs = "";
            // "stock" prints one label for a detail row with type KCBQ, whose QR text
            // erp_lable_qrcode_batch_info can decode again. Any other value prints every queued
            // label of a print order.
            if (print_type == "stock")
            {
                // The roll count is quantity divided by length × width for coiled material of type
                // 1 with a non-zero area, otherwise 1. Example: quantity 200, length 100 and width
                // 0.5 give 4.
                sql_cs = "select 'KCBQ' as lable_type, scm_product_stock_list.id as lable_id, scm_product_stock_list.product_code as lable_product_code, scm_product_list.product_model,scm_product_list.product_name, scm_product_list.warehouse_location,scm_product_list.product_unit, scm_product_stock_list.quantity as lable_quantity, (case when scm_product_list.coiled_material=1 and scm_product_list.coiled_material_type=1 and scm_product_stock_list.stock_length*scm_product_stock_list.stock_width<>0 then scm_product_stock_list.quantity/(scm_product_stock_list.stock_length*scm_product_stock_list.stock_width) else 1 end) as lable_roll_quantity, scm_product_stock_list.stock_width as lable_width, scm_product_stock_list.stock_length as lable_length, scm_product_stock_list.batch_no as lable_batch_no, scm_product_stock_list.roll_no as lable_roll_no, scm_product_stock_list.split_roll_no as lable_split_roll_no,  scm_product_stock_list.inputor, scm_product_stock_list.inputor as input_name, scm_product_stock_list.input_time, scm_product_stock_list.produce_time as lable_produce_time, scm_product_stock_list.warehouse_location as lable_warehouse_location, scm_product_list.client_product_code FROM scm_product_stock LEFT OUTER JOIN scm_product_stock_list LEFT OUTER JOIN scm_product_list ON scm_product_stock_list.product_code = scm_product_list.product_code ON scm_product_stock.product_code = scm_product_stock_list.product_code AND scm_product_stock.operating_center_inner_id = scm_product_stock_list.operating_center_inner_id LEFT OUTER JOIN scm_stock_allocation ON scm_product_stock_list.warehouse_inner_id = scm_stock_allocation.sid where scm_product_stock_list.id=@temp_stock_list_id";
            }
            else
            {
                sql_cs = "select scm_blue_tooth_lable_list.lable_type, scm_blue_tooth_lable_list.lable_id, scm_blue_tooth_lable_list.lable_product_code, scm_product_list.product_model,scm_product_list.product_name, scm_product_list.warehouse_location,scm_product_list.product_unit, scm_blue_tooth_lable_list.lable_quantity, scm_blue_tooth_lable_list.lable_roll_quantity, scm_blue_tooth_lable_list.lable_width, scm_blue_tooth_lable_list.lable_length, scm_blue_tooth_lable_list.lable_batch_no, scm_blue_tooth_lable_list.lable_roll_no, scm_blue_tooth_lable_list.lable_split_roll_no, scm_blue_tooth_lable_list.inputor, scm_blue_tooth_lable_list.input_name, scm_blue_tooth_lable_list.input_time, scm_blue_tooth_lable_list.lable_produce_time, scm_stock_allocation.all_name as lable_warehouse_location, scm_product_list.client_product_code  FROM scm_blue_tooth_lable_list LEFT OUTER JOIN scm_stock_allocation ON scm_blue_tooth_lable_list.lable_warehouse_inner_id = scm_stock_allocation.sid LEFT OUTER JOIN scm_product_list ON scm_blue_tooth_lable_list.lable_product_code = scm_product_list.product_code where scm_blue_tooth_lable_list.order_sn=@temp_order_sn";
            }
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            string[,] para_lable = { { "temp_stock_list_id", temp_stock_list_id }, { "temp_order_sn", temp_order_sn }, { "temp_user_name", temp_user_name } };
            DataSet cmdTemp = mydbconn.GetDataSet(sql_cs, "getTable", para_lable);
            DataTable getTable = cmdTemp.Tables["getTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                for (int i = 0; i < getTable.Rows.Count; i++)
                {
                    // The QR text is the label type followed by the id, so KCBQ and 123 give
                    // KCBQ123, the prefix-plus-id form the label parser expects.
                    string lable_qrcode = getTable.Rows[i]["lable_type"].ToString() + Common.ZeroFormat(getTable.Rows[i]["lable_id"].ToString());
                    string lable_content = "";
                    int line_y1 = 5;
                    int line_y2 = line_y1 + 30;
                    int line_y3 = line_y2 + 30;
                    int line_y4 = line_y3 + 30;
                    int line_y5 = line_y4 + 30;
                    int line_y6 = line_y5 + 30;
                    int line_y7 = line_y6 + 30;
                    int line_y8 = line_y7 + 30;
                    int line_y9 = line_y8 + 30;
                    int font_x = 20;
                    int font_size = 1;
                    // Each command is "kind&&x&&y&&text&&size", and commands are joined by "@@".
                    lable_content = lable_content + "text&&" + font_x + "&&" + line_y1 + "&&物料代码：" + getTable.Rows[i]["lable_product_code"].ToString() + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y2 + "&&物料名称：" + getTable.Rows[i]["product_name"].ToString() + "&&" + font_size;
                    if (lable_style == "mellavo")
                    {
                        // mellavo labels show the customer part number, cut to 40 characters, in
                        // place of the model.
                        lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y3 + "&&客户料号：" + Common.Left(getTable.Rows[i]["client_product_code"].ToString() ?? "", 40) + "&&" + font_size;
                    }
                    else
                    {
                        lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y3 + "&&物料型号：" + getTable.Rows[i]["product_model"].ToString() + "&&" + font_size;
                    }
                    if (lable_style == "mellavo")
                    {
                        // They also show the stock's current location instead of the product
                        // master's preset location.
                        lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y4 + "&&当前货位：" + getTable.Rows[i]["lable_warehouse_location"].ToString() + "&&" + font_size;
                    }
                    else
                    {
                        lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y4 + "&&预置货位：" + getTable.Rows[i]["warehouse_location"].ToString() + "&&" + font_size;
                    }
                    // The batch line joins batch, roll and split roll with '-', for example
                    // B01-3-0.
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y5 + "&&批次：" + getTable.Rows[i]["lable_batch_no"].ToString() + "-" + Common.ZeroFormat(getTable.Rows[i]["lable_roll_no"].ToString()) + "-" + Common.ZeroFormat(getTable.Rows[i]["lable_split_roll_no"].ToString()) + "&&" + font_size;
                    // Width is printed in millimetres by multiplying by 1000 (0.5 becomes 500mm),
                    // and length in metres.
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y6 + "&&规格：" + Common.ZeroFormat((Convert.ToDecimal(Common.ZeroFormat(getTable.Rows[i]["lable_width"].ToString())) * 1000).ToString()) + "mm*" + Common.ZeroFormat(getTable.Rows[i]["lable_length"].ToString()) + "m&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y7 + "&&生产日期：" + Common.DateFormat(getTable.Rows[i]["lable_produce_time"].ToString()) + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y8 + "&&数量：" + Common.ZeroFormat(getTable.Rows[i]["lable_quantity"].ToString()) + "-" + getTable.Rows[i]["product_unit"].ToString() + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y9 + "&&卷/片：" + Common.ZeroFormat(getTable.Rows[i]["lable_roll_quantity"].ToString()) + "-R&&" + font_size;
                    // The QR code sits at x 330, level with the sixth text line (y 155).
                    lable_content = lable_content + "@@qrcode&&330&&" + line_y6 + "&&" + lable_qrcode + "&&5";
                    // Each label goes to window.frist_js.send_lable inside try/catch, so a page
                    // without that object just swallows the error. JavaScriptStringEncode keeps
                    // quotes or line breaks from ending the single-quoted string.
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">try { window.frist_js.send_lable(1, 60, 40, '" + System.Web.HttpUtility.JavaScriptStringEncode(lable_content) + "'); } catch (err) { };</script>");
                }
            }
            // Only print-order labels are stamped as printed; a detail-row label leaves
            // scm_blue_tooth_lable_list unchanged.
            if (!(print_type == "stock"))
            {
                string update_sql = "update scm_blue_tooth_lable_list set lable_print_status=1, lable_last_print_name=@temp_user_name, lable_last_print_time=getdate() where order_sn=@temp_order_sn";
                mydbconn.ExecSQL(update_sql, para_lable);
            }
            // Always 0.
            return run_return_value;
        }

        //按打印单号发送蓝牙标签打印内容
        public int print_blue_tooth_lable(string temp_order_sn, string temp_user_name)
        {
            int run_return_value = 0;
            // Print-order-only variant with no style switch, so lines three and four always show
            // the model and the preset location.
            string sql_cs = "select scm_blue_tooth_lable_list.lable_type, scm_blue_tooth_lable_list.lable_id, scm_blue_tooth_lable_list.lable_product_code, scm_product_list.product_name,scm_product_list.warehouse_location,scm_product_list.product_model,scm_product_list.client_product_code, scm_product_list.product_unit, scm_blue_tooth_lable_list.lable_quantity, scm_blue_tooth_lable_list.lable_roll_quantity, scm_blue_tooth_lable_list.lable_width, scm_blue_tooth_lable_list.lable_length, scm_blue_tooth_lable_list.lable_batch_no, scm_blue_tooth_lable_list.lable_roll_no, scm_blue_tooth_lable_list.lable_split_roll_no, scm_blue_tooth_lable_list.inputor, scm_blue_tooth_lable_list.input_name, scm_blue_tooth_lable_list.input_time, scm_blue_tooth_lable_list.lable_produce_time from scm_blue_tooth_lable_list LEFT JOIN scm_product_list ON scm_blue_tooth_lable_list.lable_product_code=scm_product_list.product_code where scm_blue_tooth_lable_list.order_sn=@temp_order_sn";
            DbConnNameSpace.DbConn mydbconn = new DbConnNameSpace.DbConn();
            string[,] para_lable = { { "temp_order_sn", temp_order_sn }, { "temp_user_name", temp_user_name } };
            DataSet cmdTemp = mydbconn.GetDataSet(sql_cs, "getTable", para_lable);
            DataTable getTable = cmdTemp.Tables["getTable"];
            if ((getTable != null && getTable.Rows.Count > 0))
            {
                for (int i = 0; i < getTable.Rows.Count; i++)
                {
                    string lable_qrcode = getTable.Rows[i]["lable_type"].ToString() + Common.ZeroFormat(getTable.Rows[i]["lable_id"].ToString());
                    string lable_content = "";
                    int line_y1 = 5;
                    int line_y2 = line_y1 + 30;
                    int line_y3 = line_y2 + 30;
                    int line_y4 = line_y3 + 30;
                    int line_y5 = line_y4 + 30;
                    int line_y6 = line_y5 + 30;
                    int line_y7 = line_y6 + 30;
                    int line_y8 = line_y7 + 30;
                    int line_y9 = line_y8 + 30;
                    int font_x = 20;
                    int font_size = 1;
                    lable_content = lable_content + "text&&" + font_x + "&&" + line_y1 + "&&物料代码：" + getTable.Rows[i]["lable_product_code"].ToString() + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y2 + "&&物料名称：" + getTable.Rows[i]["product_name"].ToString() + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y3 + "&&物料型号：" + getTable.Rows[i]["product_model"].ToString() + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y4 + "&&预置货位：" + getTable.Rows[i]["warehouse_location"].ToString() + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y5 + "&&批次：" + getTable.Rows[i]["lable_batch_no"].ToString() + "-" + Common.ZeroFormat(getTable.Rows[i]["lable_roll_no"].ToString()) + "-" + Common.ZeroFormat(getTable.Rows[i]["lable_split_roll_no"].ToString()) + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y6 + "&&规格：" + Common.ZeroFormat((Convert.ToDecimal(Common.ZeroFormat(getTable.Rows[i]["lable_width"].ToString())) * 1000).ToString()) + "mm*" + Common.ZeroFormat(getTable.Rows[i]["lable_length"].ToString()) + "m&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y7 + "&&生产日期：" + Common.DateFormat(getTable.Rows[i]["lable_produce_time"].ToString()) + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y8 + "&&数量：" + Common.ZeroFormat(getTable.Rows[i]["lable_quantity"].ToString()) + "-" + getTable.Rows[i]["product_unit"].ToString() + "&&" + font_size;
                    lable_content = lable_content + "@@text&&" + font_x + "&&" + line_y9 + "&&卷/片：" + Common.ZeroFormat(getTable.Rows[i]["lable_roll_quantity"].ToString()) + "-R&&" + font_size;
                    // Same QR placement and command format as the other overload.
                    lable_content = lable_content + "@@qrcode&&330&&" + line_y6 + "&&" + lable_qrcode + "&&5";
                    System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">try { window.frist_js.send_lable(1, 60, 40, '" + System.Web.HttpUtility.JavaScriptStringEncode(lable_content) + "'); } catch (err) { };</script>");
                }
            }
            // Every label of the order is marked printed by this user, even when the query
            // returned no rows.
            string update_sql = "update scm_blue_tooth_lable_list set lable_print_status=1, lable_last_print_name=@temp_user_name, lable_last_print_time=getdate() where order_sn=@temp_order_sn";
            mydbconn.ExecSQL(update_sql, para_lable);
            // Always 0.
            return run_return_value;
        }
        #endregion
    }
}
