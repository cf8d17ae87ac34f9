/*
 * Recomputes derived stock and order figures in a SQL Server ERP database from the documents that
 * feed them: in-transit quantity, outstanding delivery quantity and outstanding customer-order
 * quantity per product and operating center, plus the per-line received, returned and status
 * values of one purchase order. Each public method normalises its inputs, builds T-SQL text by
 * concatenation, reads aggregates through DbConn.GetDataSet and writes results through
 * DbConn.ExecSQL. The methods share no state; each creates its own DbConn and returns 0. The
 * purchase-order refresh stores return_order_quantity as a negative number, and the purchase
 * in-transit sum depends on that when it adds the column.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Cryptography;

using System.Net.Mail;
using System.Data.SqlClient;

using System.IO.Ports;
using System.Web.Mail;

namespace ErpReloadStockNameSpace
{
    /// <summary>
    /// Stateless holder of the refresh routines; callers create an instance and call whichever
    /// refresh matches the figure that changed.
    /// </summary>
    public class ErpReloadStock
    {
        public ErpReloadStock()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' T-SQL literal. Null is
        /// returned as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 在途库存调整
        ///(reload_stock_operating_center_inner_id_cs,运营中心,空为总部,100000
        ///reload_stock_product_code_all_cs,产品代码,&|&分隔
        ///)
        /// </summary>
        public int erp_reload_stock_into_quantity(string reload_stock_operating_center_inner_id_cs, string reload_stock_product_code_all_cs)
        {
            // Appending "CS" makes null and empty behave alike (null + "CS" is "CS"), so this one
            // test covers both missing cases before Common.HtmEnd is called.
            if (reload_stock_product_code_all_cs + "CS" == "CS")
            {
                Common.HtmEnd("未传入物料编码信息！");
            }

            // The same null-or-empty test. The default center code then filters the purchase query
            // and picks the stock row to update.
            if (reload_stock_operating_center_inner_id_cs + "CS" == "CS")
            {
                reload_stock_operating_center_inner_id_cs = "100000";
            }

            // Drops one leading and one trailing separator so Split does not yield empty first or
            // last entries. For example, "&|&A&|&B&|&" becomes "A&|&B" and then ["A","B"].
            if (Common.Left(reload_stock_product_code_all_cs, 3) == "&|&")
            {
                reload_stock_product_code_all_cs = Common.Right(reload_stock_product_code_all_cs, reload_stock_product_code_all_cs.Length - 3);
            }

            if (Common.Right(reload_stock_product_code_all_cs, 3) == "&|&")
            {
                reload_stock_product_code_all_cs = Common.Left(reload_stock_product_code_all_cs, reload_stock_product_code_all_cs.Length - 3);
            }

            // Quotes are doubled on the whole joined list before splitting. The separator holds no
            // quote, so each code comes out of Split already escaped.
            reload_stock_operating_center_inner_id_cs = SqlText(reload_stock_operating_center_inner_id_cs);
            reload_stock_product_code_all_cs = SqlText(reload_stock_product_code_all_cs);

            DbConnNameSpace.DbConn DbConnClass = new DbConnNameSpace.DbConn();
            DataSet ds;
            DataTable myTable;

            string sql_cs = "";
            // StringSplitOptions.None keeps empty entries, so a doubled separator such as
            // "A&|&&|&B" yields an empty code that is processed like any other.
            string[] reload_stock_product_code_array = reload_stock_product_code_all_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            for (int reload_i = 0; reload_i < reload_stock_product_code_array.Length; reload_i++)
            {
                // The total is reset for each product. Three separate sums are added into it
                // before the single update for that product.
                decimal all_into_quantity_cs = 0;

                //采购在途
                sql_cs = "SELECT sum(scm_purchase_order_list.order_quantity-scm_purchase_order_list.delete_order_quantity-scm_purchase_order_list.into_stock_quantity-(-scm_purchase_order_list.return_order_quantity)) as all_purchase_into_quantity FROM scm_purchase_order_list LEFT OUTER JOIN scm_product_list ON scm_purchase_order_list.product_code = scm_product_list.product_code RIGHT OUTER JOIN scm_purchase_order ON scm_purchase_order_list.order_ID = scm_purchase_order.order_id WHERE (scm_purchase_order_list.product_code='" + reload_stock_product_code_array[reload_i] + "') and (scm_purchase_order_list.order_quantity-scm_purchase_order_list.delete_order_quantity-(-scm_purchase_order_list.return_order_quantity)>scm_purchase_order_list.into_stock_quantity) and (scm_purchase_order_list.orderstat<>1 and scm_purchase_order_list.orderstat<>5 and scm_purchase_order_list.orderstat<>4) and scm_purchase_order_list.operating_center_inner_id='" + reload_stock_operating_center_inner_id_cs + "'";
                // Purchase lines count only while order minus deleted minus received plus
                // return_order_quantity is still positive, their status is not 1, 4 or 5, and they
                // belong to this center. Because the purchase refresh stores returns negated,
                // adding the column subtracts them. Example: order 100, deleted 10, received 50,
                // stored return -5 gives 35.
                ds = DbConnClass.GetDataSet(sql_cs, "tableStock");
                myTable = ds.Tables["tableStock"];
                // SQL SUM over no matching rows still returns one row holding NULL. The value
                // therefore goes through Common.ZeroFormat before Convert.ToDecimal, and the
                // row-count test alone does not separate "no lines" from "lines found".
                if (myTable != null && myTable.Rows.Count > 0)
                {
                    decimal all_purchase_into_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(myTable.Rows[0]["all_purchase_into_quantity"].ToString()));
                    // A negative aggregate is clamped to zero so it cannot reduce the quantities
                    // from the other two sources.
                    if (all_purchase_into_quantity_cs < 0)
                    {
                        all_purchase_into_quantity_cs = 0;
                    }
                    // Subtracting the negation is plain addition: 0 - (-30) gives 30.
                    all_into_quantity_cs = all_into_quantity_cs - (-all_purchase_into_quantity_cs);
                }

                //制令单在途
                sql_cs = "SELECT sum(scm_produce_plan_order_list.order_quantity-scm_produce_plan_order_list.delete_order_quantity-scm_produce_plan_order_list.into_stock_quantity) as all_produce_into_quantity FROM scm_produce_plan_order_list LEFT OUTER JOIN scm_product_list ON scm_produce_plan_order_list.product_code = scm_product_list.product_code RIGHT OUTER JOIN scm_produce_plan_order ON scm_produce_plan_order_list.order_ID = scm_produce_plan_order.order_id WHERE (scm_produce_plan_order_list.product_code='" + reload_stock_product_code_array[reload_i] + "') and  (scm_produce_plan_order_list.order_quantity-scm_produce_plan_order_list.delete_order_quantity>scm_produce_plan_order_list.into_stock_quantity) and (scm_produce_plan_order_list.orderstat<>1 and scm_produce_plan_order_list.orderstat<>5 and scm_produce_plan_order_list.orderstat<>4)";
                // Production-plan lines use order minus deleted minus received, with the same
                // status exclusions. This query has no center filter, so it sums every center, yet
                // the result is written to the single center's row below.
                ds = DbConnClass.GetDataSet(sql_cs, "tableStock");
                myTable = ds.Tables["tableStock"];
                if (myTable != null && myTable.Rows.Count > 0)
                {
                    decimal all_produce_into_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(myTable.Rows[0]["all_produce_into_quantity"].ToString()));
                    if (all_produce_into_quantity_cs < 0)
                    {
                        all_produce_into_quantity_cs = 0;
                    }
                    all_into_quantity_cs = all_into_quantity_cs - (-all_produce_into_quantity_cs);
                }

                //委外在途
                sql_cs = "SELECT sum(scm_consigned_processing_list.order_quantity-scm_consigned_processing_list.into_stock_quantity) as all_processing_into_quantity FROM scm_consigned_processing_list LEFT OUTER JOIN scm_product_list ON scm_consigned_processing_list.product_code = scm_product_list.product_code RIGHT OUTER JOIN scm_consigned_processing ON scm_consigned_processing_list.order_ID = scm_consigned_processing.order_id WHERE (scm_consigned_processing_list.product_code='" + reload_stock_product_code_array[reload_i] + "' ) and  (scm_consigned_processing_list.order_quantity-scm_consigned_processing_list.into_stock_quantity>0) and (scm_consigned_processing_list.orderstat<>1 and scm_consigned_processing_list.orderstat<>4)";
                // Outsourced-processing lines use order minus received and keep only positive
                // remainders. Only statuses 1 and 4 are excluded here, so status 5 lines still
                // count. This query also has no center filter.
                ds = DbConnClass.GetDataSet(sql_cs, "tableStock");
                myTable = ds.Tables["tableStock"];
                if (myTable != null && myTable.Rows.Count > 0)
                {
                    decimal all_processing_into_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(myTable.Rows[0]["all_processing_into_quantity"].ToString()));
                    if (all_processing_into_quantity_cs < 0)
                    {
                        all_processing_into_quantity_cs = 0;
                    }
                    // Worked total: purchase 30, production -5 (clamped to 0) and processing 12
                    // give an into_quantity of 42.
                    all_into_quantity_cs = all_into_quantity_cs - (-all_processing_into_quantity_cs);
                }
                // The update only changes an existing stock row for this product and center. If
                // that row is absent, no row is inserted and the computed total is not stored.
                sql_cs = "update scm_product_stock set into_quantity='" + all_into_quantity_cs + "' where product_code='" + reload_stock_product_code_array[reload_i] + "' and operating_center_inner_id='" + reload_stock_operating_center_inner_id_cs + "';";
                if (sql_cs + "CS" != "CS")
                {
                    // Each product's update runs in its own batch that rolls back when @@error is
                    // non-zero, so a failure for one product does not undo earlier products.
                    DbConnClass.ExecSQL("begin tran \r\n" + sql_cs + "if @@error<>0 begin rollback end \r\ncommit tran \r\n");
                }
            }
            return 0;
        }

        /// <summary>
        /// 重新刷新在途的送货入库数量出库数，重新刷新客户订单出库数量
        ///(reload_stock_product_code_all_cs,产品代码,&|&分隔
        ///reload_other1_all_cs,为返回出库数量的showreload_total_sum_stock_quantityout_quantity
        ///)
        /// </summary>
        public int erp_reload_stock_delivery_order_quantity(string reload_stock_product_code_all_cs, string reload_other1_all_cs)
        {
            // Same null-or-empty product test as the in-transit refresh. This refresh takes no
            // center parameter because it works across every center.
            if (reload_stock_product_code_all_cs + "CS" == "CS")
            {
                Common.HtmEnd("未传入物料编码信息！");
            }

            // Trims one leading and one trailing separator before splitting, as in the other
            // list-based refreshes.
            if (Common.Left(reload_stock_product_code_all_cs, 3) == "&|&")
            {
                reload_stock_product_code_all_cs = Common.Right(reload_stock_product_code_all_cs, reload_stock_product_code_all_cs.Length - 3);
            }

            if (Common.Right(reload_stock_product_code_all_cs, 3) == "&|&")
            {
                reload_stock_product_code_all_cs = Common.Left(reload_stock_product_code_all_cs, reload_stock_product_code_all_cs.Length - 3);
            }

            // Quotes are doubled before the split, so every code taken from the array is already
            // escaped.
            reload_stock_product_code_all_cs = SqlText(reload_stock_product_code_all_cs);

            string[] reload_stock_product_code_array = reload_stock_product_code_all_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            DbConnNameSpace.DbConn DbConnClass = new DbConnNameSpace.DbConn();
            for (int reload_i = 0; reload_i < reload_stock_product_code_array.Length; reload_i++)
            {
                string sql_cs = "";
                // The reset batch zeroes the stock figure for this code in all centers. It also
                // zeroes three groups of contract lines: direct matches, coiled materials whose
                // semi-product code is this code, and lines that name it as the replacement
                // product. The reset is executed before the additive updates below, which assume a
                // zero base.
                sql_cs = "update scm_product_stock set delivery_order_quantity=0 where product_code='" + reload_stock_product_code_array[reload_i] + "';";
                sql_cs = sql_cs + "update scm_client_order_contract_list set delivery_order_quantity=0 where delivery_order_quantity<>0 and product_code='" + reload_stock_product_code_array[reload_i] + "';";
                sql_cs = sql_cs + "update scm_client_order_contract_list set delivery_order_quantity=0 where delivery_order_quantity<>0 and product_code in (SELECT product_code from scm_product_list where coiled_material=1 and product_semi_code='" + reload_stock_product_code_array[reload_i] + "');";
                sql_cs = sql_cs + "update scm_client_order_contract_list set delivery_order_quantity=0 where delivery_order_quantity<>0 and replace_send_product_code='" + reload_stock_product_code_array[reload_i] + "';";
                DbConnClass.ExecSQL(sql_cs);


                sql_cs = "";
                string sql_cs_sql = "SELECT scm_deliver_goods_order.operating_center_inner_id,scm_deliver_goods_order.send_operating_center_inner_id,scm_deliver_goods_order_list.product_code,scm_deliver_goods_order_list.pre_quantity,scm_deliver_goods_order_list.contract_sub_id FROM scm_deliver_goods_order INNER JOIN scm_deliver_goods_order_list ON scm_deliver_goods_order.order_id = scm_deliver_goods_order_list.order_id where (scm_deliver_goods_order_list.orderstat=0 or scm_deliver_goods_order_list.orderstat=2 or scm_deliver_goods_order_list.orderstat=3) and sended=0 and scm_deliver_goods_order_list.product_code='" + reload_stock_product_code_array[reload_i] + "'";
                // Re-reads delivery lines still unsent (sended=0) with status 0, 2 or 3 for this
                // product; their pre_quantity values are summed back in.
                DataSet reload_stock_ds = DbConnClass.GetDataSet(sql_cs_sql, "tableStock");
                DataTable reload_stock_myTable = reload_stock_ds.Tables["tableStock"];

                if (reload_stock_myTable != null && reload_stock_myTable.Rows.Count > 0)
                {
                    for (int reload_k = 0; reload_k < reload_stock_myTable.Rows.Count; reload_k++)
                    {
                        // contract_sub_id is the id of the customer contract line that each
                        // delivery line charges.
                        string contract_sub_id_cs = Common.ZeroFormat(reload_stock_myTable.Rows[reload_k]["contract_sub_id"].ToString());
                        string operating_center_inner_id = Common.ZeroFormat(reload_stock_myTable.Rows[reload_k]["operating_center_inner_id"].ToString());
                        string send_operating_center_inner_id = Common.ZeroFormat(reload_stock_myTable.Rows[reload_k]["send_operating_center_inner_id"].ToString());
                        // When the send center reads as "0", the quantity is charged to the
                        // delivery order's own center.
                        if (send_operating_center_inner_id + "CS" == "0CS")
                        {
                            send_operating_center_inner_id = operating_center_inner_id;
                        }
                        decimal pre_quantity = Convert.ToDecimal(Common.ZeroFormat(reload_stock_myTable.Rows[reload_k]["pre_quantity"].ToString()));
                        // Negative pre_quantity is treated as zero so it cannot lower either
                        // running figure.
                        if (pre_quantity < 0)
                        {
                            pre_quantity = 0;
                        }
                        string product_code_out_cs = reload_stock_myTable.Rows[reload_k]["product_code"].ToString();
                        // Updates accumulate additively. Example: two unsent lines of 5 and 3 for
                        // the same center and product leave stock delivery_order_quantity at 0 + 5
                        // + 3 = 8.
                        sql_cs += "update scm_product_stock set delivery_order_quantity=delivery_order_quantity+" + pre_quantity + " where operating_center_inner_id='" + SqlText(send_operating_center_inner_id) + "' and product_code='" + SqlText(product_code_out_cs) + "';";
                        sql_cs += "update scm_client_order_contract_list set delivery_order_quantity=delivery_order_quantity+" + pre_quantity + " where id='" + SqlText(contract_sub_id_cs) + "';";
                    }
                }
                // If no unsent lines exist, the figures stay at the zero written by the reset
                // batch.
                if (sql_cs != "")
                {
                    DbConnClass.ExecSQL(sql_cs);
                }
            }
            // Always returns 0; errors are not reported through the return value.
            return 0;
        }

        /// <summary>
        /// 刷新采购单的入库情况
        ///(purchase_order_id_cscs,采购单编号
        ///)
        /// </summary>
        public int erp_reload_stock_purchase_order_quantity(string purchase_order_id_cscs)
        {
            // show_sql_cs collects the text of every query run, so the action log shows the inputs
            // behind each update.
            string show_sql_cs = "";
            string sql_cs = "";
            // Header status starts at 100. It is then overwritten by the line roll-up, or set to 4
            // when the order has no lines.
            int purchase_statues_cs = 100;
            int cancel99_total_cs = 0;
            int cancel100_total_cs = 0;
            int receive0_total_cs = 0;
            int receive1_total_cs = 0;
            int receive2_total_cs = 0;
            int receive4_total_cs = 0;
            // all_quantity_cs holds the line count that each roll-up test compares its tally
            // against.
            int all_quantity_cs = 0;
            DbConnNameSpace.DbConn DbConnClass = new DbConnNameSpace.DbConn();
            //重新刷新采购单
            string fresh_sql_cs = "select id, order_quantity, real_into_stock_quantity, into_stock_quantity, into_stock_quantity_weight, delete_order_quantity, return_order_quantity, orderstat, into_stock_order_ID, into_stock_time, edit_time, editor from scm_purchase_order_list where order_id='" + SqlText(purchase_order_id_cscs) + "'";
            // One row per purchase line. Only id, order_quantity and delete_order_quantity are
            // read from it; every other written value is recomputed from receipt documents.
            DataSet fresh_ds = DbConnClass.GetDataSet(fresh_sql_cs, "tableStock");
            DataTable fresh_myTable = fresh_ds.Tables["tableStock"];
            if (fresh_myTable != null && fresh_myTable.Rows.Count > 0)
            {
                all_quantity_cs = fresh_myTable.Rows.Count;

                for (int k = 0; k < fresh_myTable.Rows.Count; k++)
                {
                    // id_cs comes from the database and is placed into the queries and the final
                    // update without SqlText.
                    string id_cs = Common.ZeroFormat(fresh_myTable.Rows[k]["id"].ToString());
                    decimal order_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(fresh_myTable.Rows[k]["order_quantity"].ToString()));

                    decimal real_into_stock_quantity_cs = 0;
                    decimal into_stock_quantity_cs = 0;
                    decimal return_order_quantity_cs = 0;
                    decimal into_stock_quantity_weight_cs = 0;
                    decimal delete_order_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(fresh_myTable.Rows[k]["delete_order_quantity"].ToString()));

                    decimal into_receive_quantity_cs = 0;
                    decimal into_delivery_order_quantity_cs = 0;
                    decimal into_return_quantity_cs = 0;
                    decimal into_delete_quantity_cs = 0;
                    decimal into_into_stock_weight_cs = 0;

                    decimal product_into_stock_sum_quantity_cs = 0;
                    decimal into_delivery_order_Sum_quantity_cs = 0;

                    //采购单生成的 入库单(入库单的进料单)
                    string show_into_stock_sql_cs = "select sum(CASE WHEN scm_materiel_into_stock_order_list.orderstat=1 THEN scm_materiel_into_stock_order_list.receive_quantity else 0 END) as all_into_receive_quantity, sum(CASE WHEN scm_materiel_into_stock_order_list.orderstat=0 THEN scm_materiel_into_stock_order_list.consignment_quantity else 0 END) as all_into_delivery_order_quantity, sum(scm_materiel_into_stock_order_list.return_quantity) as all_into_return_quantity, sum(scm_materiel_into_stock_order_list.delete_quantity) as all_into_delete_quantity, sum(scm_materiel_into_stock_order_list.into_stock_weight) as all_into_into_stock_weight from scm_materiel_into_stock_order_list inner join scm_materiel_into_stock_order on scm_materiel_into_stock_order_list.order_id=scm_materiel_into_stock_order.order_id where isnull(scm_materiel_into_stock_order_list.orderstat,0)<>4 and isnull(scm_materiel_into_stock_order.orderstat,0)<>4 and scm_materiel_into_stock_order_list.purchase_order_sub_id='" + id_cs + "' AND scm_materiel_into_stock_order.order_sort='MR'";
                    // MR receipts sum receive_quantity for lines in status 1 and
                    // consignment_quantity for lines in status 0. Receipts cancelled with status
                    // 4, on either the line or the header, are ignored.
                    show_sql_cs += show_into_stock_sql_cs;
                    DataSet into_stock_ds = DbConnClass.GetDataSet(show_into_stock_sql_cs, "intoStock");
                    DataTable into_stock_myTable = into_stock_ds.Tables["intoStock"];
                    if (into_stock_myTable != null && into_stock_myTable.Rows.Count > 0)
                    {
                        into_receive_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(into_stock_myTable.Rows[0]["all_into_receive_quantity"].ToString()));
                        into_delivery_order_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(into_stock_myTable.Rows[0]["all_into_delivery_order_quantity"].ToString()));
                        into_delete_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(into_stock_myTable.Rows[0]["all_into_delete_quantity"].ToString()));
                        into_into_stock_weight_cs = Convert.ToDecimal(Common.ZeroFormat(into_stock_myTable.Rows[0]["all_into_into_stock_weight"].ToString()));
                    }

                    //采购单生成的 退料单(入库单的退料单)
                    show_into_stock_sql_cs = "select sum(scm_materiel_into_stock_order_list.receive_quantity) as all_into_return_quantity from scm_materiel_into_stock_order_list inner join scm_materiel_into_stock_order on scm_materiel_into_stock_order_list.order_id=scm_materiel_into_stock_order.order_id where isnull(scm_materiel_into_stock_order_list.orderstat,0)<>4 and isnull(scm_materiel_into_stock_order.orderstat,0)<>4 and scm_materiel_into_stock_order_list.purchase_order_sub_id='" + id_cs + "' AND scm_materiel_into_stock_order.order_sort='TH'";
                    // TH documents are returns. Their receive_quantity sum becomes the line's
                    // returned amount, stored negated as return_order_quantity.
                    show_sql_cs += show_into_stock_sql_cs;
                    into_stock_ds = DbConnClass.GetDataSet(show_into_stock_sql_cs, "intoStock");
                    into_stock_myTable = into_stock_ds.Tables["intoStock"];

                    if (into_stock_myTable != null && into_stock_myTable.Rows.Count > 0)
                    {
                        into_return_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(into_stock_myTable.Rows[0]["all_into_return_quantity"].ToString()));
                    }

                    //采购单已在途数量 = 采购单生成的 入库单(入库单的进料单)数量
                    product_into_stock_sum_quantity_cs = into_receive_quantity_cs;
                    // Real and booked into-stock quantities are both set to the received sum from
                    // MR receipts.
                    real_into_stock_quantity_cs = product_into_stock_sum_quantity_cs;

                    //采购单已退料数量 = 采购单生成的 退料单(入库单的退料单)数量
                    return_order_quantity_cs = 0 - into_return_quantity_cs;
                    //采购单已转交仓储重量
                    into_stock_quantity_weight_cs = into_into_stock_weight_cs;
                    //采购单已送货数量
                    into_delivery_order_Sum_quantity_cs = into_delivery_order_quantity_cs;

                    //判断修正状态
                    int orderstat_cs = 0;

                    // Line status: any receipt gives 2. A receipt that also leaves a remainder of
                    // at most 0.0001 gives 1. No receipt with nothing left gives 4. Otherwise the
                    // status is 0. Example: order 100, received 60, deleted 0 leaves 40, so the
                    // status is 2; with 100 received it is 1.
                    if (product_into_stock_sum_quantity_cs > 0)
                    {
                        orderstat_cs = 2;
                    }
                    // Because return_order_quantity_cs is negative, -(-return) subtracts returns.
                    // Example: order 100, received 80, deleted 10, returned 10 leaves 0, so the
                    // status is 1. The 0.0001 tolerance absorbs decimal residue.
                    if (product_into_stock_sum_quantity_cs > 0 && (order_quantity_cs - product_into_stock_sum_quantity_cs - delete_order_quantity_cs - (-return_order_quantity_cs)) <= 0.0001m)
                    {
                        orderstat_cs = 1;
                    }
                    // When nothing was received and deletions plus returns cover the whole order,
                    // the line counts as closed.
                    if (product_into_stock_sum_quantity_cs == 0 && (order_quantity_cs - product_into_stock_sum_quantity_cs - delete_order_quantity_cs - (-return_order_quantity_cs)) <= 0.0001m)
                    {
                        orderstat_cs = 4;
                    }

                    // Appends one update per line to a single batch. id is written unquoted as a
                    // number.
                    sql_cs += "update scm_purchase_order_list set real_into_stock_quantity=" + real_into_stock_quantity_cs + ", into_stock_quantity=" + product_into_stock_sum_quantity_cs + ", return_order_quantity=" + return_order_quantity_cs + ", into_stock_quantity_weight=" + into_stock_quantity_weight_cs + ", orderstat=" + orderstat_cs + ", delivery_order_quantity=" + into_delivery_order_Sum_quantity_cs + " where id = " + id_cs + ";";
                    //统计状态
                    if (("" + orderstat_cs + "CS") == "98CS" || ("" + orderstat_cs + "CS") == "99CS")
                    {
                        // Status is compared as text by appending "CS", so each counter matches
                        // exact codes only.
                        cancel99_total_cs = cancel99_total_cs + 1;
                    }
                    if (("" + orderstat_cs + "CS") == "100CS")
                    {
                        cancel100_total_cs = cancel100_total_cs + 1;
                    }
                    if (("" + orderstat_cs + "CS") == "0CS" || ("" + orderstat_cs + "CS") == "7CS")
                    {
                        receive0_total_cs = receive0_total_cs + 1;
                    }
                    if (("" + orderstat_cs + "CS") == "1CS")
                    {
                        receive1_total_cs = receive1_total_cs + 1;
                    }
                    if (("" + orderstat_cs + "CS") == "2CS")
                    {
                        receive2_total_cs = receive2_total_cs + 1;
                    }
                    if (("" + orderstat_cs + "CS") == "4CS")
                    {
                        receive4_total_cs = receive4_total_cs + 1;
                    }
                }

                // The roll-up tests run in a fixed order (99, 100, 1, 4, 0, 2), and a later match
                // overwrites an earlier one. Example: three lines with statuses 1, 4 and 4 match
                // the status-1 test (1 + 2 - 3 = 0) and nothing later, so the header gets 1.
                if ((cancel99_total_cs - all_quantity_cs == 0 || (cancel99_total_cs > 0 && (cancel99_total_cs - (-receive4_total_cs) - all_quantity_cs == 0))))
                {
                    purchase_statues_cs = 99;
                }
                if ((cancel100_total_cs - all_quantity_cs == 0 || (cancel100_total_cs > 0 && (cancel100_total_cs - (-receive4_total_cs) - all_quantity_cs == 0))))
                {
                    purchase_statues_cs = 100;
                }
                if ((receive1_total_cs - all_quantity_cs == 0 || (receive1_total_cs > 0 && (receive1_total_cs - (-receive4_total_cs) - all_quantity_cs == 0))))
                {
                    purchase_statues_cs = 1;
                }
                if ((receive4_total_cs - all_quantity_cs == 0))
                {//所有行都是结案的
                    purchase_statues_cs = 4;
                }
                if ((receive0_total_cs - all_quantity_cs == 0 || (receive0_total_cs > 0 && (receive0_total_cs - (-receive4_total_cs) - (-cancel100_total_cs) - (-receive1_total_cs) - all_quantity_cs == 0))))
                {
                    purchase_statues_cs = 0;
                }
                // A single line in status 2 is enough to make the header 2, whatever the other
                // tests chose.
                if ((receive2_total_cs - all_quantity_cs == 0 || receive2_total_cs > 0))
                {
                    purchase_statues_cs = 2;
                }
            }
            else
            {
                // An order with no lines is set to 4.
                purchase_statues_cs = 4;
            }
            // The header update is always appended after all line updates, so it runs in the same
            // batch.
            sql_cs += "update scm_purchase_order set orderstat=" + purchase_statues_cs + " where order_id = '" + SqlText(purchase_order_id_cscs) + "';";

            if (sql_cs != "")
            {
                // The logged text is the query text plus the updates, passed through Common.ToSBC
                // and recorded with the cookie user name before the batch executes.
                string show_sql1_cs = Common.ToSBC(show_sql_cs + sql_cs);
                Common.InsertActionLog("ERP操作", purchase_order_id_cscs, "", Common.GetCookie("oabusyusername"), "扫码入库重新刷新采购单信息", show_sql1_cs);
                // Line and header updates run in one ExecSQL call, without the begin/commit
                // wrapper used by the in-transit refresh.
                DbConnClass.ExecSQL(sql_cs);
            }
            return 0;
        }

        /// <summary>
        /// 重新刷新出库数
        ///(reload_stock_operating_center_inner_id_cs,运营中心,空时是总部,100000
        ///reload_stock_product_code_all_cs,产品代码,&|&分隔
        ///)
        /// </summary>
        public int erp_reload_stock_out_quantity(string reload_stock_operating_center_inner_id_cs, string reload_stock_product_code_all_cs)
        {
            // Two batches are built: one sets out_quantity and able_quantity, the other
            // recalculates able_quantity from stored columns.
            string sql_cs = "";
            string fresh_out_quantity_sql = "";
            // Same null-or-empty product test as the other list-based refreshes.
            if (reload_stock_product_code_all_cs + "CS" == "CS")
            {
                Common.HtmEnd("未传入物料编码信息！");
            }

            // An empty center defaults to "100000".
            if (reload_stock_operating_center_inner_id_cs + "CS" == "CS")
            {
                reload_stock_operating_center_inner_id_cs = "100000";
            }

            // Trims one leading and one trailing separator before splitting.
            if (Common.Left(reload_stock_product_code_all_cs, 3) == "&|&")
            {
                reload_stock_product_code_all_cs = Common.Right(reload_stock_product_code_all_cs, reload_stock_product_code_all_cs.Length - 3);
            }

            if (Common.Right(reload_stock_product_code_all_cs, 3) == "&|&")
            {
                reload_stock_product_code_all_cs = Common.Left(reload_stock_product_code_all_cs, reload_stock_product_code_all_cs.Length - 3);
            }
            reload_stock_operating_center_inner_id_cs = SqlText(reload_stock_operating_center_inner_id_cs);
            reload_stock_product_code_all_cs = SqlText(reload_stock_product_code_all_cs);
            DbConnNameSpace.DbConn DbConnClass = new DbConnNameSpace.DbConn();
            DataSet ds;
            DataTable myTable;
            string sql = "";
            string[] product_code_array = reload_stock_product_code_all_cs.Split(new string[] { "&|&" }, StringSplitOptions.None);
            for (int i = 0; i < product_code_array.Length; i++)
            {
                decimal all_left_order_quantity_cs = 0;
                sql = "SELECT sum(scm_client_order_contract_list.order_quantity-scm_client_order_contract_list.finished_order_quantity-scm_client_order_contract_list.delete_order_quantity+scm_client_order_contract_list.return_order_quantity) as all_left_order_quantity FROM scm_client_order_contract_list LEFT OUTER JOIN scm_product_stock ON scm_client_order_contract_list.operating_center_inner_id = scm_product_stock.operating_center_inner_id AND scm_client_order_contract_list.product_code = scm_product_stock.product_code LEFT OUTER JOIN scm_product_list ON scm_client_order_contract_list.product_code = scm_product_list.product_code RIGHT OUTER JOIN scm_client_order_contract ON scm_client_order_contract_list.contract_id = scm_client_order_contract.contract_id  WHERE scm_client_order_contract_list.operating_center_inner_id='" + reload_stock_operating_center_inner_id_cs + "' and scm_client_order_contract_list.product_code='" + product_code_array[i] + "' and (scm_client_order_contract_list.orderstat<>1 and scm_client_order_contract_list.orderstat<>5 and scm_client_order_contract_list.orderstat<>4)";
                // Sums the open remainder of customer contract lines for this center and product
                // (order minus finished minus deleted plus returned), skipping statuses 1, 4 and
                // 5. Unlike the in-transit refresh, the sum is not clamped at zero.
                ds = DbConnClass.GetDataSet(sql, "tableStock");
                myTable = ds.Tables["tableStock"];
                if (myTable != null && myTable.Rows.Count > 0)
                {
                    all_left_order_quantity_cs = Convert.ToDecimal(Common.ZeroFormat(myTable.Rows[0]["all_left_order_quantity"].ToString()));
                }
                // The update applies only if a stock row exists. Example: sum_quantity 100 and an
                // open remainder of 30 give out_quantity 30 and able_quantity 70. The editor name
                // comes from the "oabusyname" cookie.
                sql_cs = sql_cs + "if exists (select id from scm_product_stock where operating_center_inner_id='" + reload_stock_operating_center_inner_id_cs + "' and product_code='" + product_code_array[i] + "') update scm_product_stock set able_quantity=sum_quantity-(" + all_left_order_quantity_cs + "),out_quantity=" + all_left_order_quantity_cs + ",edit_time=getdate(),editor='" + SqlText(Common.GetCookie("oabusyname")) + "' where operating_center_inner_id='" + reload_stock_operating_center_inner_id_cs + "' and product_code='" + product_code_array[i] + "';";
                // This batch recomputes able_quantity from the stored sum_quantity and
                // out_quantity. It must run after the first batch so it reads the newly written
                // out_quantity.
                fresh_out_quantity_sql = fresh_out_quantity_sql + "update scm_product_stock set able_quantity=sum_quantity-out_quantity where operating_center_inner_id='" + reload_stock_operating_center_inner_id_cs + "' and product_code='" + product_code_array[i] + "';";
            }
            if (sql_cs != "")
            {
                // Runs all conditional updates first, then the able_quantity recalculation, as two
                // separate ExecSQL calls.
                DbConnClass.ExecSQL(sql_cs);
            }
            if (fresh_out_quantity_sql != "")
            {
                DbConnClass.ExecSQL(fresh_out_quantity_sql);
            }
            // Always returns 0.
            return 0;
        }
    }
}
