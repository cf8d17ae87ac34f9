// The connection that displaysmallworkrec uses (its declaration is not in this fragment of the first commit).
public partial class MIS_weixin_oa_work_log_sub
{
    public DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();
}
