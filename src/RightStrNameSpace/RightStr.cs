/*
 * Returns the last length characters of a string, or the whole string when it is not longer than
 * that; Right("abcdef", 2) gives "ef".
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace RightStrNameSpace
{
    public class RightStr
    {
        public static string Right(string param, int length)
        {
            string result = param;
            if (param.Length > length)
            {
                result = param.Substring(param.Length - length, length);

            }
            return result;
        }
    }
}
