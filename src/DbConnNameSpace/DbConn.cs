/*
 * Wraps SQL Server access around the connection string held in client_connstring. The
 * parameterless constructor, or the bool one given true, reads connString from app settings,
 * throws if it is missing, and runs checkBlack. checkBlack may write a blocking page and end the
 * HTTP response before the caller gets the object. Every query method takes an unopened connection
 * from GetConnection, opens it, runs one command with a 300-second timeout and closes it, so no
 * connection outlives a call. ExecSQL variants turn command errors into a return of 1, while
 * GetDataSet variants close in finally and let errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace DbConnNameSpace
{
    public class DbConn
    {
        //标记系统是否云版本
        private bool dbconn_iscloud_server;

        //CSC客户端登陆真实IP地址
        string login_ip_addr = "";

        /// <summary>
        /// Read from the oabusyusername cookie when the object is created, with null turned into
        /// "". checkBlack compares it against its list of exempt user names.
        /// </summary>
        string login_checkusername = Common.GetCookie("oabusyusername") ?? "";

        //数据库外挂参数
        public string oabusyopendbname = "";

        //CSC客户端登陆连接字符串
        public string client_connstring = "";

        // 构造函数

        public DbConn()
        {
            // If GetIP throws, login_ip_addr keeps its initial "" and construction goes on.
            try
            {
                //初始化Comomn中login_ip_addr变量
                this.login_ip_addr = Common.GetIP();
            }
            catch(Exception e)
            {

            }


            //初始化DbConn中client_connstring变量
            this.client_connstring = System.Configuration.ConfigurationManager.AppSettings["connString"];
            // A missing or empty setting stops construction here, so no instance ever holds an
            // empty connection string from this constructor.
            if (string.IsNullOrEmpty(this.client_connstring)) throw new ApplicationException("系统初始化失败DbConn：Web.config 中缺少 connString 配置。");
            // Runs after client_connstring is set because checkBlack's second query reads the
            // field rather than its parameter.
            checkBlack(this.client_connstring);
        }

        /// <summary>
        /// With useBase_db false, client_connstring stays "" and no block-list check runs. The
        /// caller must assign client_connstring before any query method, or opening the connection
        /// fails.
        /// </summary>
        public DbConn(bool useBase_db)
        {
            try
            {
                //初始化Comomn中login_ip_addr变量
                this.login_ip_addr = Common.GetIP();
            }
            catch(Exception e)
            {}

            // The steps here are the same as in the parameterless constructor, so both forms load
            // and check the connection the same way.
            if (useBase_db)
            {
                //初始化DbConn中client_connstring变量
                this.client_connstring = System.Configuration.ConfigurationManager.AppSettings["connString"];
                if (string.IsNullOrEmpty(this.client_connstring)) throw new ApplicationException("系统初始化失败DbConn：Web.config 中缺少 connString 配置。");
                checkBlack(this.client_connstring);
            }


        }




        /// <summary>
        /// Reads the allowed-IP list from a single settings row, then looks the client IP up in
        /// mis_black_list. On a hit, it ends the whole request with a block page.
        /// </summary>
        private void checkBlack(string connString)
        {
            string client_connstring = connString;
            string allow_ip = "";
            string lock_max_times = "";
            
            SqlConnection myConn = new SqlConnection(client_connstring);
            myConn.Open();
            // Only the first returned row is used. If no row comes back, allow_ip stays "" and
            // lock_max_times keeps its initial "".
            string str_sql = "SELECT info_content_0,info_content_2,info_content_2_bak FROM all_around_information WHERE interid=100292";
            SqlDataAdapter myAdpter = new SqlDataAdapter(str_sql, myConn);
            myAdpter.SelectCommand.CommandTimeout = 300;
            DataSet ds = new DataSet();
            myAdpter.Fill(ds, "allaround_cTable");
            myConn.Close();
            DataTable allaround_cTable = ds.Tables["allaround_cTable"];
            if (allaround_cTable != null && allaround_cTable.Rows.Count > 0)
            {
                allow_ip = allaround_cTable.Rows[0]["info_content_0"].ToString();
                string iprangestr = allaround_cTable.Rows[0]["info_content_2"].ToString();//本参数已弃用，不再使用逗号分隔方式，以兼容ipv6地址
                lock_max_times = allaround_cTable.Rows[0]["info_content_2_bak"].ToString();
                // Appending "CS" makes an empty value compare as "CS", so both an empty value and
                // "0" become the default "15".
                if (lock_max_times + "CS" == "CS" || lock_max_times + "CS" == "0CS") lock_max_times = "15";
            }
            if (",admin,sysop,devuser,support,".IndexOf("," + this.login_checkusername + ",") < 0 && this.login_ip_addr != "127.0.0.1" && ("," + allow_ip + ",").IndexOf("," + this.login_ip_addr + ",") < 0)
            {
                // Creates the table only when it does not exist yet. Any error from this statement
                // is swallowed, so the following select still runs.
                string strSQLblack = "if not exists (select * from dbo.sysobjects where id=object_id(N'[dbo].[mis_black_list]') and OBJECTPROPERTY(id, N'IsUserTable')=1) CREATE TABLE [dbo].[mis_black_list]([id] [int] IDENTITY(1,1) NOT NULL,[IP] [nvarchar](100),[invade_item] [nvarchar](100),[banner_name] [nvarchar](50),[banner_username] [nvarchar](50),[banner_type] [tinyint] DEFAULT ((0)),[banner_time] [datetime] DEFAULT (getdate()),CONSTRAINT [PK_mis_black_list] PRIMARY KEY CLUSTERED ([id] ASC)WITH (IGNORE_DUP_KEY = OFF) ON [PRIMARY]) ON [PRIMARY];";
                string client_connstring1 = this.client_connstring;
                SqlConnection myConn1 = new SqlConnection(client_connstring1);
                myConn1.Open();
                SqlCommand myCmm1 = new SqlCommand(strSQLblack, myConn1);
                myCmm1.CommandTimeout = 300;
                try
                {
                    myCmm1.ExecuteNonQuery();
                }
                catch
                {
                    
                }
                string str_sql1 = "select id from mis_black_list where IP=@ip";
                SqlDataAdapter myAdpter1 = new SqlDataAdapter(str_sql1, myConn1);
                // The IP is bound as a parameter, and null becomes "". Any matching row,
                // regardless of the other columns, counts as blocked.
                myAdpter1.SelectCommand.Parameters.AddWithValue("@ip", this.login_ip_addr ?? "");
                myAdpter1.SelectCommand.CommandTimeout = 300;
                DataSet ds1 = new DataSet();
                myAdpter1.Fill(ds1, "blackTable");
                myConn1.Close();
                DataTable blackTable = ds1.Tables["blackTable"];
                if (blackTable != null && blackTable.Rows.Count > 0)
                {
                    // Writes a full HTML page and an alert straight to the current response.
                    // HttpContext.Current must therefore exist, so the check only works inside a
                    // web request.
                    System.Web.HttpContext.Current.Response.Write("<html><body bgcolor=\"#000000\"><p align=\"center\" style=\"font-size:10.5pt;color:#FFFFFF;font-weight:bold;\"><br><br><br><br>"
                        +"<img src=\"/mis/images/network-error.png\" width=\"128\" height=\"128\" border=\"0\"><br><br>当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员。"
                        + "</p><script language=\"javascript\">alert('当前账号疑似非法攻击，已被系统拦截，如需继续访问，请联系管理员NET。');</script></body></html>");
                    // Response.End stops the request, so the constructor that called checkBlack
                    // never returns to its caller.
                    System.Web.HttpContext.Current.Response.End();
                }

            }
            
        }


        /// <summary>
        /// 判断部署服务器是否是云服务器（CSC 客户端登陆时有参数标识）
        /// </summary>
        /// <returns></returns>
        public bool IsCscloudServer()
        {
            bool iscscServer = false;

            return iscscServer;
        }


        /// <summary> 
        /// 获取数据库连接 
        /// </summary> 
        /// <returns></returns> 
        public SqlConnection GetConnection()
        {
            // The connection is returned unopened, and the caller owns opening and closing it.
            // Each call builds a new SqlConnection from the current field value.
            string connstring = client_connstring;

            SqlConnection myConn = new SqlConnection(connstring);

            return myConn;
        }
        /// <summary> 
        /// 执行SQL语句 
        /// </summary> 
        /// <param name="sqlStr">SQL语句</param>  
        /// <returns></returns> 
        public int ExecSQL(string sqlStr)
        {
            // Open is outside the try, so a connection failure throws to the caller instead of
            // returning 1.
            SqlConnection myConn = GetConnection();
            myConn.Open();
            SqlCommand myCmm = new SqlCommand(sqlStr, myConn);
            myCmm.CommandTimeout = 300;
            try
            {
                // Only the ExecuteNonQuery outcome decides the result: 0 when it completes, 1 when
                // it throws. The affected row count is discarded.
                myCmm.ExecuteNonQuery();
                myConn.Close();
            }
            catch (Exception e)
            {
                myConn.Close();
                return 1;
            }
            return 0;
        }

        /// <summary> 
        /// 执行SQL语句  字符串型参数
        /// </summary> 
        /// <param name="sqlStr">SQL语句</param>  
        /// <param name="errMessage">返回的错误信息</param>  
        /// <returns></returns>
        /// 调用方以 ref 传入（C# 不允许仅以 ref/out 区分的重载，故本方法取 ref）
        public int ExecSQL(string sqlStr, ref string errMessage)
        {
            // Cleared first, so a successful call always leaves errMessage empty. On failure it
            // carries the exception message.
            errMessage = "";
            SqlConnection myConn = GetConnection();
            myConn.Open();
            SqlCommand myCmm = new SqlCommand(sqlStr, myConn);
            myCmm.CommandTimeout = 300;
            try
            {
                myCmm.ExecuteNonQuery();
                myConn.Close();
            }
            catch (Exception e)
            {
                myConn.Close();
                errMessage = e.Message;
                return 1;
            }
            return 0;
        }



        /// <summary> 
        /// 执行SQL语句  字符串型参数
        /// </summary> 
        /// <param name="sqlStr">SQL语句</param>  
        /// <param name="arrStr">字符串命名参数值</param>  
        /// <returns></returns> 
        public int ExecSQL(string sqlStr, string[,] arrStr)
        {
            SqlConnection myConn = GetConnection();
            myConn.Open();
            List<SqlParameter> _params = new List<SqlParameter>();
            //设置字符串参数值
            for (int i = 0; i < arrStr.GetLength(0); i++)
            {
                _params.Add(new SqlParameter("@" + arrStr[i, 0], arrStr[i, 1] ?? ""));
            }

            SqlParameter[] myParameters = _params.ToArray();
            SqlCommand myCmm = new SqlCommand(sqlStr, myConn);
            myCmm.CommandTimeout = 300;
            if (myParameters != null)
            {
                foreach (SqlParameter parameter in myParameters)
                    myCmm.Parameters.Add(parameter);
            }
            try
            {

                myCmm.ExecuteNonQuery();
                myConn.Close();
            }
            catch (Exception e)
            {
                myConn.Close();
                // Same 0/1 contract as the other ExecSQL overloads. Errors in building parameters
                // before the try still throw.
                return 1;
            }
            return 0;
        }
      
      

        /// <summary>
        /// 返回相应表的数据结构
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public DataSet GetDataSet(string sqlStr, string tableName)
        {
            SqlConnection myConn = GetConnection();
            myConn.Open();
            // sqlStr runs as given, so any values inside it must already be safe SQL text; use the
            // arrStr overload for values.
            SqlDataAdapter myAdpter = new SqlDataAdapter(sqlStr, myConn);
            myAdpter.SelectCommand.CommandTimeout = 300;
            DataSet ds = new DataSet();
            try
            {
                // Fill creates a DataTable named tableName, and callers read it back through
                // ds.Tables[tableName]. If Fill throws, finally still closes the connection and
                // the exception reaches the caller.
                myAdpter.Fill(ds, tableName);
            }
            finally
            {
                myConn.Close();
            }
            return ds;
        }

        /// <summary>
        /// 返回相应表的数据结构
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <param name="tableName"></param>
        /// <param name="arrStr">字符串命名参数值</param>
        /// <returns></returns>
        public DataSet GetDataSet(string sqlStr, string tableName, string[,] arrStr)
        {
            SqlConnection myConn = GetConnection();
            myConn.Open();
            List<SqlParameter> _params = new List<SqlParameter>();
            //设置字符串参数值
            for (int i = 0; i < arrStr.GetLength(0); i++)
            {
                // Same name/value conversion as ExecSQL(string, string[,]): a "@" prefix on each
                // name and null values sent as "".
                _params.Add(new SqlParameter("@" + arrStr[i, 0], arrStr[i, 1] ?? ""));
            }

            SqlParameter[] myParameters = _params.ToArray();

            SqlCommand myCmm = new SqlCommand(sqlStr, myConn);

            if (myParameters != null)
            {
                foreach (SqlParameter parameter in myParameters)
                    myCmm.Parameters.Add(parameter);
            }



            // The adapter is built empty and given the parameterised command as SelectCommand, so
            // Fill binds the parameters. The 300-second timeout is set on that same command.
            SqlDataAdapter myAdpter = new SqlDataAdapter();
            myAdpter.SelectCommand = myCmm;
            myAdpter.SelectCommand.CommandTimeout = 300;


            DataSet ds = new DataSet();
            try
            {
                myAdpter.Fill(ds, tableName);
            }
            finally
            {
                myConn.Close();
            }
            return ds;
        }


        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <param name="startRow"></param>
        /// <param name="endRow"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public DataSet GetDataSetPage(string sqlStr, int startRow, int endRow, string tableName)
        {
            SqlConnection myConn = GetConnection();
            myConn.Open();
            SqlDataAdapter myAdpter = new SqlDataAdapter(sqlStr, myConn);
            myAdpter.SelectCommand.CommandTimeout = 300;
            DataSet ds = new DataSet();
            try
            {
                // The third argument of Fill is a maximum record count, not an end position, so
                // endRow acts as a page size. For example, startRow 20 and endRow 10 return
                // zero-based records 20 to 29. Records before startRow are still read from the
                // server and skipped.
                myAdpter.Fill(ds, startRow, endRow, tableName);
            }
            finally
            {
                myConn.Close();
            }
            return ds;
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <param name="startRow"></param>
        /// <param name="endRow"></param>
        /// <param name="tableName"></param>
        /// <param name="arrStr">字符串命名参数值</param>
        /// <returns></returns>
        public DataSet GetDataSetPage(string sqlStr, int startRow, int endRow, string tableName, string[,] arrStr)
        {
            SqlConnection myConn = GetConnection();
            myConn.Open();
            List<SqlParameter> _params = new List<SqlParameter>();
            //设置字符串参数值
            for (int i = 0; i < arrStr.GetLength(0); i++)
            {
                _params.Add(new SqlParameter("@" + arrStr[i, 0], arrStr[i, 1] ?? ""));
            }

            SqlParameter[] myParameters = _params.ToArray();

            SqlCommand myCmm = new SqlCommand(sqlStr, myConn);

            if (myParameters != null)
            {
                foreach (SqlParameter parameter in myParameters)
                    myCmm.Parameters.Add(parameter);
            }



            SqlDataAdapter myAdpter = new SqlDataAdapter();
            myAdpter.SelectCommand = myCmm;
            myAdpter.SelectCommand.CommandTimeout = 300;


            DataSet ds = new DataSet();
            try
            {
                // Same startRow and count behaviour as the overload above, with the parameters
                // bound on the command.
                myAdpter.Fill(ds, startRow, endRow, tableName);
            }
            finally
            {
                myConn.Close();
            }
            return ds;

        }

        /// <summary>
        /// 执行SQL语句（同 ExecSQL，emp_work_arrange 以此名调用）
        /// </summary>
        public int Execute(string sqlStr)
        {
            // Returns ExecSQL's 0 or 1 unchanged, so the same error handling applies.
            return ExecSQL(sqlStr);
        }

        /// <summary>
        /// 每次执行都自行打开、关闭连接，无可释放之物
        /// </summary>
        public void Dispose()
        {
        }
    }
}
