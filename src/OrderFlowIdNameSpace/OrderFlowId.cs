/*
 * Hands out document serial numbers kept per order_sort in mis_order_flow_id. Get_max_flow_id
 * loads the row and resets its counter to 0 when the year, month or day it tracks has changed.
 * When no row exists, it inserts one with a new CS prefix and makes the browser reload.
 * Get_flow_id must call it first. It then increments the counter in SQL, parks the row's values as
 * a comma list in userinf.user_order_serial for the user, and reads them back to build prefix +
 * date part + zero-padded serial.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using DbConnNameSpace;

namespace OrderFlowIdNameSpace
{
    public class OrderFlowId
    {





        /// <summary>
        /// No state is held: each method creates its own DbConn, which re-runs the connection and
        /// block-list checks.
        /// </summary>
        public OrderFlowId()
        {

        }



        // 根据类型参数获取单据的下一个流水单号

        // 参数 order_sort：请参见数据库定义 mis_order_flow_id 表；

        // 返回：LX09030101；



        public string Right(string param, int length)
        {
            //get Right some chars
            //create a new string
            string result = param.Substring(param.Length - length, length);
            //return the result of the operation
            return result;
        }
        /// <summary>
        /// Computes the number the next issue would get and, as a side effect, applies any period
        /// reset or creates a missing row. Get_flow_id relies on these side effects.
        /// </summary>
        public string Get_max_flow_id(string order_sort)
        {
            // 根据类型参数获取单据的下一个流水单号的最大号

            // 参数 order_sort：请参见数据库定义 mis_order_flow_id 表；

            // 返回：LX09030101;

            string max_flow_id = "", order_serial_2 = "", format_order_serial = "";
            int order_serial = 0;
            string order_prefix = "", order_serial_mode = "";
            int order_serial_len = 0;

            string year = "", month = "", day = "";
            int add_new = 0;
            string add_numbert = "";



            DbConn myconn = new DbConn();
            string[,] sortParam = new string[,] { { "order_sort", order_sort } };
            // Stores the year as four digits and the month and day unpadded, for example "3"
            // rather than "03". The period checks below compare against values in the same form.
            string order_flow_id_sql_write = "update mis_order_flow_id set order_serial=0,order_year='" + System.DateTime.Now.ToString("yyyy") + "',order_month='" + System.DateTime.Now.Month.ToString()
            + "',order_day='" + System.DateTime.Now.Day.ToString() + "' where order_sort=@order_sort";

            string order_flow_id_sql = "select * from mis_order_flow_id where order_sort=@order_sort";
            DataSet ds = myconn.GetDataSet(order_flow_id_sql, "current_id_Table", sortParam);
            DataTable current_id_Table = ds.Tables["current_id_Table"];




            // Only the first row for order_sort is used, and order_serial and order_serial_len
            // must hold integers or Convert throws.
            if (current_id_Table != null && current_id_Table.Rows.Count > 0)
            {
                order_serial = Convert.ToInt32(current_id_Table.Rows[0]["order_serial"].ToString());
                order_prefix = current_id_Table.Rows[0]["order_prefix"].ToString();
                order_serial_mode = current_id_Table.Rows[0]["order_serial_mode"].ToString();
                order_serial_len = Convert.ToInt32(current_id_Table.Rows[0]["order_serial_len"].ToString());
                year = current_id_Table.Rows[0]["order_year"].ToString();
                month = current_id_Table.Rows[0]["order_month"].ToString();
                day = current_id_Table.Rows[0]["order_day"].ToString();


                // Mode "0" resets yearly with a yy date part, "1" monthly with yymm, and "2" daily
                // with yymmdd. Any other mode adds no date part and never resets.
                if (order_serial_mode + "CS" == "0CS")
                {
                    if (System.DateTime.Now.ToString("yyyy") != year)
                    {
                        add_new = 1;
                    }
                    // Right("0" + four-digit year, 2) keeps the year's last two digits. For the
                    // month, Right("0"+"3",2) gives "03" and Right("0"+"11",2) gives "11".
                    add_numbert = Right("0" + System.DateTime.Now.ToString("yyyy"), 2);
                }
                if (order_serial_mode + "CS" == "1CS")
                {
                    if (System.DateTime.Now.ToString("yyyy") != year || System.DateTime.Now.Month.ToString() != month)
                    {
                        add_new = 1;
                    }

                    add_numbert = Right("0" + System.DateTime.Now.ToString("yyyy"), 2) + Right("0" + System.DateTime.Now.Month.ToString(), 2);
                }
                if (order_serial_mode + "CS" == "2CS")
                {
                    if (System.DateTime.Now.ToString("yyyy") != year || System.DateTime.Now.Month.ToString() != month || System.DateTime.Now.Day.ToString() != day)
                    {
                        add_new = 1;
                    }

                    add_numbert = Right("0" + System.DateTime.Now.ToString("yyyy"), 2) + Right("0" + System.DateTime.Now.Month.ToString(), 2) + Right("0" + System.DateTime.Now.Day.ToString(), 2);
                }
                // The reset is written to the database at once, so the stored counter goes back to
                // 0 even though this method only previews the number.
                if (add_new == 1)
                {
                    myconn.ExecSQL(order_flow_id_sql_write, sortParam);
                    order_serial = 0;
                }
                order_serial = order_serial + 1;
                // Pads up to order_serial_len digits: serial 7 with length 3 gives
                // Right("0000000007",3) = "007". A serial already as long as the length, such as
                // 1234 with length 3, is kept whole.
                if (order_serial.ToString().Length < order_serial_len)
                {
                    format_order_serial = Right("0000000000" + Convert.ToString(order_serial), order_serial_len);
                }
                else
                {
                    format_order_serial = Convert.ToString(order_serial);
                }

                max_flow_id = order_prefix + add_numbert + format_order_serial;

            }
            else
            {
                string max_order_prefix = "", new_order_prefix = "";
                // Picks the prefix that sorts highest as text among prefixes of the form "CS"
                // followed by digits. The ordering is string ordering, not numeric.
                string maxOrderIdSQL = "select top 1 * from mis_order_flow_id where left(order_prefix,2) = 'CS' and isnumeric(right(order_prefix,len(order_prefix)-2))=1 order by order_prefix desc";
                DataSet maxOrderIdDS = myconn.GetDataSet(maxOrderIdSQL, "flow_id_Table");
                DataTable flow_id_Table = maxOrderIdDS.Tables["flow_id_Table"];
                if (flow_id_Table != null && flow_id_Table.Rows.Count > 0)
                {
                    max_order_prefix = flow_id_Table.Rows[0]["order_prefix"].ToString();
                    // Adds one to the last two digits and keeps two: "CS07" becomes "CS08", and
                    // "CS99" gives 100, so Right("00100",2) yields "CS00".
                    new_order_prefix = "CS" + Right("00" + (Convert.ToInt32(Right(max_order_prefix, 2)) + 1), 2);
                }
                else
                {
                    new_order_prefix = "CS01";
                }
                // The new row starts at serial 0 with mode '2', daily reset, and serial length 3.
                string flowSql = "insert into mis_order_flow_id (soruce_sort,description,order_sort,order_serial,order_year,order_month,order_day,order_prefix,order_serial_mode,order_serial_len,inputor,input_time) Values ('ERP模块','点晴自动流水号',@order_sort,'0','" + System.DateTime.Now.ToString("yyyy") + "','" + System.DateTime.Now.Month.ToString() + "','" + System.DateTime.Now.Day.ToString() + "','" + new_order_prefix + "','2','3','admin','" + System.DateTime.Now.ToString("yyyy-M-d") + "')";
                myconn.ExecSQL(flowSql, sortParam);
                // The reload script and Response.End stop this request, so this branch never
                // reaches the return. The reloaded page finds the new row.
                System.Web.HttpContext.Current.Response.Write("<script type=\"text/javascript\" language=\"javascript\">window.self.location.reload();</script>");
                System.Web.HttpContext.Current.Response.End();
            }


            return max_flow_id;

        }
        public string Get_flow_id(string username, string order_sort)
        {
            // The return value is ignored; the call runs only for the reset and row-creation side
            // effects.
            this.Get_max_flow_id(order_sort);
            

            //获取当前流水号
            string updateOrderIdSql = "";
            // In one UPDATE, the incremented serial is both written and captured in a variable,
            // together with the row's other settings. The second statement stores them for
            // username as "serial,year,month,day,mode,len,prefix". A comma inside order_prefix
            // would shift the split fields read back below.
            updateOrderIdSql = "declare @order_serial int , @order_year int , @order_month int , @order_day int , @order_serial_mode int , @order_serial_len int , @order_prefix nvarchar(50);update mis_order_flow_id set @order_serial = order_serial+1 , order_serial = @order_serial , @order_year = order_year , @order_month = order_month , @order_day = order_day , @order_serial_mode = order_serial_mode , @order_serial_len = order_serial_len , @order_prefix = order_prefix where order_sort=@order_sort; update userinf set user_order_serial = ltrim(@order_serial) + ',' + ltrim(@order_year) + ',' + ltrim(@order_month) + ',' + ltrim(@order_day) + ',' + ltrim(@order_serial_mode) + ',' + ltrim(@order_serial_len) + ',' + ltrim(@order_prefix) where username=@username;";
            DbConn myconn = new DbConn();
            myconn.ExecSQL(updateOrderIdSql, new string[,] { { "order_sort", order_sort }, { "username", username } });

            string FlowId = "";
            string userSql = "select user_order_serial from userinf where username=@username";
            DataSet myDS = myconn.GetDataSet(userSql, "user_flow_Table", new string[,] { { "username", username } });
            DataTable user_flow_Table = myDS.Tables["user_flow_Table"];
            // If username has no row, FlowId stays "". Splitting it yields one element, so reading
            // FlowIdArray[1] throws.
            if (user_flow_Table != null && user_flow_Table.Rows.Count > 0)
            {
                FlowId = user_flow_Table.Rows[0]["user_order_serial"].ToString();

            }

            string[] FlowIdArray = FlowId.Split(',');
            string order_serial = FlowIdArray[0].ToString();
            string yesr = FlowIdArray[1].ToString();
            string month = FlowIdArray[2].ToString();
            string day = FlowIdArray[3].ToString();
            string order_serial_mode = FlowIdArray[4].ToString();
            string order_serial_len = FlowIdArray[5].ToString();
            string order_prefix = FlowIdArray[6].ToString();
            string midTemp = "";


            // Same padding rule as in Get_max_flow_id: serial "8" with length 3 becomes "008".
            if (order_serial.Length < Convert.ToInt32(order_serial_len))
            {
                order_serial = Right("0000000000" + order_serial, Convert.ToInt32(order_serial_len));
            }
            // The date part comes from the stored year, month and day, not the clock. The reset
            // already applied keeps them in the current period. A stored month "3" becomes "03".
            if (order_serial_mode + "CS" == "0CS")
            {
                midTemp = Right("0" + yesr, 2);
            }
            if (order_serial_mode + "CS" == "1CS")
            {
                midTemp = Right("0" + yesr, 2) + Right("0" + month, 2);
            }
            if (order_serial_mode + "CS" == "2CS")
            {
                midTemp = Right("0" + yesr, 2) + Right("0" + month, 2) + Right("0" + day, 2);
            }
            // For example, prefix "LX", mode "1" and serial "008" give "LX" + yy + mm + "008".
            string result = order_prefix + midTemp + order_serial;

            return result;
        }

    }
}
