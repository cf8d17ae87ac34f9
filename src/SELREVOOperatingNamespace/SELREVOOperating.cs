/*
 * Supplies a fixed two-column string table that pairs six-digit codes with place names, returned
 * by return_arry; SELREVOOperating holds only an empty constructor.
 */
using System.Web;
using DbConnNameSpace;

namespace SELREVOOperatingNamespace
{
    public class SELREVOOperating
    {
        public SELREVOOperating()
        {
        }
    }

    public class SELREVOOperatingInf
    {
        public string[,] return_arry()
        {
            string[,] arry_keys;
            string[,] arry_keys_value = { {"100000","佛山"},{"100001","天津"}
                                          ,{"100002","黄石"},{"100003","重庆"}
                                          ,{"100004","渭南"}};

            arry_keys = arry_keys_value;
            return arry_keys;
        }
    }
}
