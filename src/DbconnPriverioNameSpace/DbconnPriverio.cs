/*
 * Runs SQL on a second database whose connection string is the priverioString app setting. Each
 * method gets a fresh unopened connection from GetConnection, opens it, runs one command with a
 * 300-second timeout and closes it. ExecSQL overloads return 0 on success and 1 on a command
 * error, while GetDataSet and GetDataSetPage close in finally and rethrow.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Data;
using System.Data.Common;


namespace DbconnPriverioNameSpace
{

    public class DbconnPriverio
    {

        public SqlConnection GetConnection()
        {
            // The setting is read on every call, and there is no constructor check. If the setting
            // is missing, the failure only shows when a caller opens the connection.
            string connstring = System.Configuration.ConfigurationManager.AppSettings["priverioString"];

            SqlConnection myConn = new SqlConnection(connstring);

            return myConn;
        }

        public int ExecSQL(string sqlStr)
        {
            SqlConnection myConn = GetConnection();
            // Open is outside the try, so an unreachable server throws rather than returning 1.
            myConn.Open();
            SqlCommand myCmm = new SqlCommand(sqlStr, myConn);
            myCmm.CommandTimeout = 300;
            try
            {
                myCmm.ExecuteNonQuery();
                myConn.Close();
            }
            catch
            {
                myConn.Close();
                return 1;
            }
            return 0;
        }


        /// <summary>
        /// out forces the variable to be assigned: "" on success and the exception message on
        /// failure.
        /// </summary>
        public int ExecSQL(string sqlStr, out string errMessage)
        {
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
            catch (System.Exception e)
            {
                myConn.Close();
                errMessage = e.Message;
                return 1;
            }
            return 0;
        }


        public int ExecSQL(string sqlStr, string[,] arrStr)
        {
            SqlConnection myConn = GetConnection();
            myConn.Open();
            List<SqlParameter> _params = new List<SqlParameter>();

            // Each row becomes "@" + name with its value, and null is sent as "". A null array
            // throws before the command is built.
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
            catch
            {
                myConn.Close();
                return 1;
            }
            return 0;
        }




        public DataSet GetDataSet(string sqlStr, string tableName)
        {
            SqlConnection myConn = GetConnection();
            myConn.Open();
            SqlDataAdapter myAdpter = new SqlDataAdapter(sqlStr, myConn);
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
        /// The third Fill argument is a record count, so endRow works as a page size. startRow 0
        /// with endRow 25 returns the first 25 records.
        /// </summary>
        public DataSet GetDataSetPage(string sqlStr, int startRow, int endRow, string tableName)
        {
            SqlConnection myConn = GetConnection();
            myConn.Open();
            SqlDataAdapter myAdpter = new SqlDataAdapter(sqlStr, myConn);
            myAdpter.SelectCommand.CommandTimeout = 300;
            DataSet ds = new DataSet();
            try
            {
                myAdpter.Fill(ds, startRow, endRow, tableName);
            }
            finally
            {
                myConn.Close();
            }
            return ds;
        }
    }
}
