// Stand-in for the tenant store that get_real_ip reads (the name says an Access .mdb through OleDb, which
// does not run here): the same queries go to a database served by the SQL Server stand-in, named by the
// appSettings setting mdbString.
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace DbmdbConnNameSpace
{
    public class Dbmdbconn
    {
        SqlConnection GetConnection()
        {
            return new SqlConnection(ConfigurationManager.AppSettings["mdbString"]);
        }

        public int ExecSQL(string sqlStr)
        {
            using (SqlConnection myConn = GetConnection())
            {
                myConn.Open();
                try { new SqlCommand(sqlStr, myConn).ExecuteNonQuery(); }
                catch { return 1; }
            }
            return 0;
        }

        public DataSet GetDataSet(string sqlStr, string tableName)
        {
            DataSet myDs = new DataSet();
            using (SqlConnection myConn = GetConnection())
            {
                new SqlDataAdapter(sqlStr, myConn).Fill(myDs, tableName);
            }
            return myDs;
        }
    }
}
