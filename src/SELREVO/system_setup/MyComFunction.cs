// Page-specific types named by load_goods_time: MyComFunction (a helper object its
// Session login creates and never calls) and DBO (hands out a connection to the site database, appSettings connString).
using System.Configuration;
using System.Data.SqlClient;

public class MyComFunction
{
    public MyComFunction(bool init) { }
}

public class DBO
{
    public static DBO CreateInstance() { return new DBO(); }

    public SqlConnection createconn() { return new SqlConnection(ConfigurationManager.AppSettings["connString"]); }
}
