/*
 * Writes a user's stored hardware code as the whole response body. The username and password are
 * read from the request and passed through the word filter, the password is hashed, and both are
 * matched against userinf; otherwise a fixed fallback string is written.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DbConnNameSpace;
using FilterWordNameSpace;
using CSHashNamespace;

public partial class MIS_pc_desk_get_user_cpu_sn : System.Web.UI.Page
{
  protected void Page_Load(object sender, EventArgs e)
  {
    CSHashNamespace.CSHash cshash=new CSHashNamespace.CSHash();
    FilterWordNameSpace.FilterWord filter=new FilterWordNameSpace.FilterWord();
    string new_user_name=filter.GetFilterWord(Request["username"]??"");
    string new_password=filter.GetFilterWord(Request["password"]??"");
    new_password=cshash.GetCSHash(new_password??"");
    
    string maked_cpu_sn="jalnevik";
    // Appending "CS" turns a null or empty value into exactly "CS", so this rejects missing
    // fields; names over 25 characters skip the query.
    if ((new_user_name+"CS"!="CS")&&(new_password+"CS"!="CS")&&(new_user_name.Length<=25))
    {
      DbConnNameSpace.DbConn conn=new DbConnNameSpace.DbConn();
      string SQL;
      DataSet dataset;
      DataTable dataTable;
      int rowCount;
        
      // Single quotes are doubled so each value stays inside its quoted literal.
      SQL="SELECT hardware_code FROM userinf WHERE username='"+new_user_name.Replace("'","''")+"' and password='"+new_password.Replace("'","''")+"'";
      dataset=conn.GetDataSet(SQL,"user_infTable");
      dataTable=dataset.Tables["user_infTable"];
      rowCount=dataTable.Rows.Count;
      if(dataTable!=null&&rowCount>0)
      {
       // If several rows match, only the first is used.
       maked_cpu_sn=dataTable.Rows[0]["hardware_code"].ToString();
      }
     }
     Response.Write(maked_cpu_sn);
  }
  //根据用户名获取对应机器码
}
