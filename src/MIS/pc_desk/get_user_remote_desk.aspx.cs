/*
 * Replies with a bare marker string: it counts rows in all_personal_value with info_code N100300
 * and N_value 1, and writes :OK: if there are any, else :error:.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

public partial class MIS_pc_desk_get_user_remote_desk : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
	    string res=":error:";//需要返回的数据为 无远程桌面权限
	    DbConnNameSpace.DbConn _DbConn = new DbConnNameSpace.DbConn();
		string selectSQL="";
		DataSet _DataSet;
		DataTable _DataTable;
		int _CountNumber=0;
	 
		selectSQL="SELECT id FROM all_personal_value WHERE info_code='N100300' and N_value=1";
		_DataSet=_DbConn.GetDataSet(selectSQL,"user_infTable");
		_DataTable=_DataSet.Tables["user_infTable"]; 
		_CountNumber=_DataTable.Rows.Count; //符合条件统计数
	    
		// One matching row is as good as many; zero rows keeps the default marker.
		if(_CountNumber>0)
		  {
		    res=":OK:";//需要返回的数据为 通过验证
		  }

	   // The marker becomes the raw response body.
	   Response.Write(res);
    }

}
