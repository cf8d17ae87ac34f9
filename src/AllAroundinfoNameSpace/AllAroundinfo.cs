/*
 * Reads one text cell from table all_around_information: the column named info_content_ plus
 * infoid, in the row whose interid matches. It returns an empty string when no row matches.
 */
using System.Data;
using System.Web;
using System.Data.SqlClient;
using DbConnNameSpace;

namespace AllAroundinfoNameSpace
{
    /// <summary>
    /// AllAroundinfo 的摘要说明
    /// </summary>
    public class AllAroundinfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AllAroundinfo()
        {

        }
        /// <summary>
        /// 获得某一条记录
        /// </summary>
        /// <param name="interid"></param>
        /// <param name="infoid"></param>
        /// <returns></returns>
        public string Get_allaroundinfo(int interid, int infoid)
        {
            string allaroundinfo = "";
            string qinfo = "info_content_" + infoid;
            // The column name comes from infoid, so infoid 3 reads info_content_3. interid is
            // compared as a quoted string literal.
            string sqlStr = "select " + qinfo + " from all_around_information where interid='" + interid + "'";
            DbConn myconn = new DbConn();
            DataSet ds = myconn.GetDataSet(sqlStr, "allaroundTable");
            if (ds.Tables["allaroundTable"].Rows.Count > 0)
            {
                // Only the first matching row is read. A NULL cell comes back as an empty string,
                // because DBNull converts to empty text.
                allaroundinfo = ds.Tables["allaroundTable"].Rows[0][qinfo].ToString();
            }
            else
            {
                allaroundinfo = "";
            }
            return allaroundinfo;
        }
    }

}
