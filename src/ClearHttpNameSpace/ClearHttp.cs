/*
 * Removes this site's own http and https host prefix from text, and drops the /mis/simple_editor/
 * path prefix while leaving emoticon paths under /mis/simple_editor/emot/ as they were.
 */
using System;
using System.Web;

namespace ClearHttpNameSpace
{
    public class ClearHttp
    {
        public ClearHttp()
        { }
        //处理http
        public string GetClearHttp(string info)
        {
            if (info + "CS" != "CS")
            {
                info = info.Replace("http://" + HttpContext.Current.Request.ServerVariables["http_host"], "");
                info = info.Replace("https://" + HttpContext.Current.Request.ServerVariables["http_host"], "");
                // Emoticon paths are moved under /mis_bak/ so the next removal skips them, then
                // moved back. Without this, they would lose their /mis/simple_editor/ part.
                info = info.Replace("/mis/simple_editor/emot/", "/mis_bak/simple_editor/emot/");
                info = info.Replace("/mis/simple_editor/", "");
                info = info.Replace("/mis_bak/simple_editor/emot/", "/mis/simple_editor/emot/");
            }
            return info;
        }
    }
}
