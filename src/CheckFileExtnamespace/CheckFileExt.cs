/*
 * Validates upload file extensions against a blacklist and an allow-list. Both CheckErrorFileExt
 * overloads build the allow-list from the setting read for 100035, normalised to a comma-wrapped,
 * lowercase, dot-free list. They remove a fixed set of script and executable extensions from it
 * and add fixed document, image and archive defaults. They call checkBlackListExt first, which
 * logs any hit through saveSQLlog, and report extensions missing from the allow-list only when
 * nothing was blacklisted. An empty return means every extension passed.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CheckFileExtnamespace;
using AllAroundinfoNameSpace;
using DbConnNameSpace;

namespace CheckFileExtnamespace
{
    public class CheckFileExt
    {
        public CheckFileExt()
        {
        }

        /// <summary>
        /// 检查文件后缀合法性
        /// </summary>
        /// <returns></returns>
        public string CheckErrorFileExt(string extArray)
        {
            string oEr = "";
            if (extArray != "")
            {
                // Dots anywhere are stripped and case is folded, so .JPG and jpg both become jpg.
                extArray = extArray.Replace(".", "").ToLower();
                //获取特殊后缀
                AllAroundinfo pAllAd = new AllAroundinfo();
                string allAroundInfo = pAllAd.Get_allaroundinfo(100035, 0).ToLower();
                allAroundInfo = allAroundInfo.Replace(" ", "");
                allAroundInfo = allAroundInfo.Replace(".", "");
                // Wrapping in commas lets Contains match whole entries: a setting of "JPG, .png"
                // becomes ,jpg,png, and a check for ,jp, does not match.
                allAroundInfo = "," + allAroundInfo.Trim(new Char[] { ',' }) + ",";
                //去除允许后缀中的“aspx,ashx,ash,asp,asa,shtml,htm,cs,js,bat,exe,pif,sys,com,vbs,cmd,scr,cer,cdx,php,jsp,cgi,dll”
                allAroundInfo = allAroundInfo.Replace(",aspx," ,",");
                allAroundInfo = allAroundInfo.Replace(",ashx," , ",");
                allAroundInfo = allAroundInfo.Replace(",ash," , ",");
                allAroundInfo = allAroundInfo.Replace(",asp," , ",");
                allAroundInfo = allAroundInfo.Replace(",asa," , ",");
                allAroundInfo = allAroundInfo.Replace(",shtml," , ",");
                allAroundInfo = allAroundInfo.Replace(",html," , ",");
                allAroundInfo = allAroundInfo.Replace(",htm," , ",");
                allAroundInfo = allAroundInfo.Replace(",cs," , ",");
                allAroundInfo = allAroundInfo.Replace(",js," ,",");
                allAroundInfo = allAroundInfo.Replace(",bat," , ",");
                allAroundInfo = allAroundInfo.Replace(",exe," , ",");
                allAroundInfo = allAroundInfo.Replace(",pif," , ",");
                allAroundInfo = allAroundInfo.Replace(",sys," , ",");
                allAroundInfo = allAroundInfo.Replace(",com," , ",");
                allAroundInfo = allAroundInfo.Replace(",vbs," , ",");
                allAroundInfo = allAroundInfo.Replace(",cmd," , ",");
                allAroundInfo = allAroundInfo.Replace(",scr," , ",");
                allAroundInfo = allAroundInfo.Replace(",cer," , ",");
                allAroundInfo = allAroundInfo.Replace(",cdx," , ",");
                allAroundInfo = allAroundInfo.Replace(",php," , ",");
                allAroundInfo = allAroundInfo.Replace(",jsp," , ",");
                allAroundInfo = allAroundInfo.Replace(",cgi," , ",");
                allAroundInfo = allAroundInfo.Replace(",dll," , ",");

                // Missing defaults are appended, each in its own commas; ,png, plus jpg gives
                // ,png,,jpg,, and the doubled comma does not affect the ,ext, checks.
                string allowExtInfo = "jpg/gif/png/txt/pdf/doc/xls/ppt/docx/xlsx/pptx/rar/zip/7z";
         
                string[] allowExtInfoArray = allowExtInfo.Split(new string[] { "/" }, StringSplitOptions.None);
                for (int i = 0; i < allowExtInfoArray.Length; i++)
                {
                    if (!allAroundInfo.Contains("," + allowExtInfoArray[i] + ","))
                    {
                        allAroundInfo = allAroundInfo + "," + allowExtInfoArray[i] + ",";
                    }
                }
                //检查是否在黑名单后缀中
                oEr = checkBlackListExt(new string[] { extArray });
                // A blacklisted extension is returned as checkBlackListExt reports it. The
                // allow-list is consulted only when that result is empty, so the two kinds of
                // rejection never mix.
                if (oEr == "" && !allAroundInfo.Contains("," + extArray + ","))
                {
                    oEr = oEr + "," + extArray;
                }
                // Drops the leading comma added above, so a rejected mp4 returns mp4.
                oEr = oEr.Trim(new Char[] { ',' });
            }
            return oEr;
        }

        /// <summary>
        /// 检查文件后缀合法性
        /// </summary>
        /// <returns></returns>
        public string CheckErrorFileExt(string[] extArray)
        {
            string oEr = "";
            // An empty array returns an empty string without any database read.
            if (extArray.Length > 0)
            {
                //获取特殊后缀
                AllAroundinfo pAllAd = new AllAroundinfo();
                string allAroundInfo = pAllAd.Get_allaroundinfo(100035, 0).ToLower();
                allAroundInfo = allAroundInfo.Replace(" ", "");
                allAroundInfo = allAroundInfo.Replace(".", "");
                allAroundInfo = "," + allAroundInfo.Trim(new Char[] { ',' }) + ",";
                //去除允许后缀中的“aspx,ashx,ash,asp,asa,shtml,htm,cs,js,bat,exe,pif,sys,com,vbs,cmd,scr,cer,cdx,php,jsp,cgi,dll”
                allAroundInfo = allAroundInfo.Replace(",aspx,", ",");
                allAroundInfo = allAroundInfo.Replace(",ashx,", ",");
                allAroundInfo = allAroundInfo.Replace(",ash,", ",");
                allAroundInfo = allAroundInfo.Replace(",asp,", ",");
                allAroundInfo = allAroundInfo.Replace(",asa,", ",");
                allAroundInfo = allAroundInfo.Replace(",shtml,", ",");
                allAroundInfo = allAroundInfo.Replace(",html,", ",");
                allAroundInfo = allAroundInfo.Replace(",htm,", ",");
                allAroundInfo = allAroundInfo.Replace(",cs,", ",");
                allAroundInfo = allAroundInfo.Replace(",js,", ",");
                allAroundInfo = allAroundInfo.Replace(",bat,", ",");
                allAroundInfo = allAroundInfo.Replace(",exe,", ",");
                allAroundInfo = allAroundInfo.Replace(",pif,", ",");
                allAroundInfo = allAroundInfo.Replace(",sys,", ",");
                allAroundInfo = allAroundInfo.Replace(",com,", ",");
                allAroundInfo = allAroundInfo.Replace(",vbs,", ",");
                allAroundInfo = allAroundInfo.Replace(",cmd,", ",");
                allAroundInfo = allAroundInfo.Replace(",scr,", ",");
                allAroundInfo = allAroundInfo.Replace(",cer,", ",");
                allAroundInfo = allAroundInfo.Replace(",cdx,", ",");
                allAroundInfo = allAroundInfo.Replace(",php,", ",");
                allAroundInfo = allAroundInfo.Replace(",jsp,", ",");
                allAroundInfo = allAroundInfo.Replace(",cgi,", ",");
                allAroundInfo = allAroundInfo.Replace(",dll,", ",");

                string allowExtInfo = "jpg/gif/png/txt/pdf/doc/xls/ppt/docx/xlsx/pptx/rar/zip/7z";
                string[] allowExtInfoArray = allowExtInfo.Split(new string[] { "/" }, StringSplitOptions.None);
                for (int i = 0; i < allowExtInfoArray.Length; i++)
                {
                    if (!allAroundInfo.Contains("," + allowExtInfoArray[i] + ","))
                    {
                        allAroundInfo = allAroundInfo + "," + allowExtInfoArray[i] + ",";
                    }
                }
                //检查是否在黑名单后缀中
                oEr = checkBlackListExt(extArray);
                //检查是否允许的后缀
                if (oEr == "")
                {
                    for (int i = 0; i < extArray.Length; i++)
                    {
                        // Normalises the caller's array in place, so after the call its entries
                        // are lowercase and dot-free.
                        extArray[i] = extArray[i].Replace(".", "").ToLower();
                        if (!allAroundInfo.Contains("," + extArray[i] + ","))
                        {
                            // On this path the result keeps a leading comma, so {mp4, avi} returns
                            // ,mp4,avi.
                            oEr = oEr + "," + extArray[i];
                        }
                    }
                }
            }
            return oEr;
        }

        /// <summary>
        /// 检查文件后缀是否在黑名单中
        /// </summary>
        /// <returns></returns>
        public string checkBlackListExt(string[] extArray)
        {
            string oEr = "";
            //取黑名单中后缀
            string blackExtInfo = "aspx,ashx,ash,asp,asa,shtml,htm,cs,js,bat,exe,pif,sys,com,vbs,cmd,scr,cer,cdx,php,jsp,cgi,dll";
            DbConn pDbConn = new DbConn();
            string errStr = "";
            string sql = "select info_content_0_bak from all_around_information where interid=100035";
            DataTable dt = pDbConn.GetDataSet(sql, "dtblack").Tables["dtblack"];
            // With no row or an empty column, only the fixed list applies. Configured entries have
            // spaces, dots and edge commas removed, but they are not lowercased.
            if (dt != null && dt.Rows.Count > 0)
            {
                errStr = dt.Rows[0]["info_content_0_bak"].ToString();
            }
            errStr = errStr.Trim(new Char[] { ',' }).Replace(" ", "").Replace(".", "");
            if ((errStr + "CS") != "CS")
            {
                blackExtInfo = blackExtInfo + "," + errStr;
            }
            string[] blackExtInfoArray = blackExtInfo.Split(new Char[] { ',' });
            for (int i = 0; i < extArray.Length; i++)
            {
                for (int j = 0; j < blackExtInfoArray.Length; j++)
                {
                    // Each input is normalised only for this comparison, and the reported value
                    // keeps its original form. break stops at the first match, so each occurrence
                    // of an input is listed once.
                    if (extArray[i].Replace(".", "").ToLower().Equals(blackExtInfoArray[j]))
                    {
                        oEr = oEr + "," + extArray[i];
                        break;
                    }
                }
            }
            // Any hit is logged with type 5 before the trimmed list is returned.
            if (oEr != "")
            {
                oEr = oEr.Trim(new char[] { ',' });
                saveSQLlog("5", "上传含黑名单后缀文件：" + oEr);
            }
            return oEr;
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <returns></returns>
        public string saveSQLlog(string log_type,string log)
        {
            DbConnNameSpace.DbConn pDbConn = new DbConnNameSpace.DbConn();
            // Reads the request URL from HttpContext.Current, so this needs a live request; both
            // statements use named parameters.
            string outIP=Common.GetIP();
            string ScriptName = System.Web.HttpContext.Current.Request.ServerVariables["url"];
            string sql = "insert into mis_invade_record (from_url,invade_ip,invade_type_id,invade_qstring) values (@from_url,@invade_ip,@invade_type_id,@invade_qstring);";
            string[,] sqlPra = { { "from_url",ScriptName }, { "invade_ip", outIP }, { "invade_type_id", log_type }, { "invade_qstring", log } };
            pDbConn.ExecSQL(sql,sqlPra);
            // Adds the client IP to mis_black_list, with C appended to the name cookie. It then
            // deletes every row whose id is not the lowest for its IP, so each IP keeps a single
            // row.
            sql = "insert into mis_black_list (IP,banner_name,banner_username) values (@IP,@banner_name,@banner_username);"
                + "delete from mis_black_list where id not in (select min(id) from mis_black_list group by IP);";
            string[,] pra = { { "IP",outIP},{"banner_name",Common.GetCookie("oabusyname")+"C"},{ "banner_username",Common.GetCookie("oabusyusername")} };
            int ols=pDbConn.ExecSQL(sql ,pra);
            // Returns the second ExecSQL result as a string.
            return ols.ToString();            
        }       
    }
}
