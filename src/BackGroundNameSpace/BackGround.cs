/*
 * Builds the HTML strings for page chrome: a title bar with help and back buttons, a
 * search-condition box, a search-result box, a plain frame, and a popup header and footer. Each
 * *_up method and Small_index_top returns markup that opens a table and leaves a content cell (or,
 * for the popup, a scrolling div) open. Only the matching *_down method closes it, so callers must
 * emit the pair in order with their own content in between. Index_top and Get_motto read the
 * database through DbConn, and Small_index_down calls Get_motto on every render.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DbConnNameSpace;

namespace BackGroundNameSpace
{
    public class BackGround
    {
        /// <summary>
        /// 返回目录，结构如下：
        /// 图标  标题  考勤（绿色）
        /// 医生    翻译（绿色）本页面帮助  本模块帮助     返回
        /// </summary>
        /// <param name="title"></param>
        /// <param name="bbs_id"></param>
        /// <param name="page_help_id"></param>
        /// <param name="model_help_id"></param>
        /// <returns></returns>
        public string Index_top(string title, string site, string bbs_id, string page_help_id, string model_help_id)
        {
            // Header bar with the title, the site, up to three help buttons and a back button. An
            // empty id produces no button, only its &nbsp; spacer.
            string oEr = "";
            // These hold the help numbers read from popedom_table, and they replace the incoming
            // ids only when they are non-empty.
            string model_help_noID = "";
            string page_help_noID = "";
            string siteURLStr = "";
            string siteURL = "";
            //读取论坛地址
            string sqlStr = "select info_content_0 from all_around_information where interid='100144'";
            DbConnNameSpace.DbConn pDbConn = new DbConnNameSpace.DbConn();
            DataSet ds = pDbConn.GetDataSet(sqlStr, "infoTable");
            if (ds.Tables["infoTable"].Rows.Count > 0)
            {
                siteURLStr = ds.Tables["infoTable"].Rows[0]["info_content_0"].ToString();
            }
            else
            {
                // With no row, a fixed host is used, so the help buttons still get an absolute
                // address.
                siteURLStr = "www.helpsite.example";
            }

            // Only Index_top uses this absolute address; Small_index_top builds relative /mis/help
            // links instead.
            siteURL = "http://" + siteURLStr;


            //如果传输过来为help_inner_id则到菜单表中查到help_no
            if (page_help_id + "CS" == "help_inneridCS")
            {
                // Reached when page_help_id is the literal marker help_innerid. model_help_id is
                // then used as a Y_shortInterID key into popedom_table, and the row's page and
                // module help numbers can take over both ids. Single quotes are doubled so the key
                // stays inside the SQL literal.
                string sql = "SELECT page_help_no,module_help_no FROM popedom_table WHERE Y_shortInterID='" + (model_help_id ?? "").Replace("'", "''") + "'";
                DbConnNameSpace.DbConn pDbConn2 = new DbConnNameSpace.DbConn();
                DataSet ds_help = pDbConn.GetDataSet(sql, "helpTable");
                // Only the first matching row is used; with no row, both ids keep their incoming
                // values.
                if (ds_help.Tables["helpTable"].Rows.Count > 0)
                {
                    page_help_noID = ds_help.Tables["helpTable"].Rows[0]["page_help_no"].ToString();
                    // Appending CS makes null and empty compare alike, so only a non-empty help
                    // number overwrites the id.
                    if (page_help_noID + "CS" != "CS")
                    {
                        page_help_id = page_help_noID;
                    }
                    model_help_noID = ds_help.Tables["helpTable"].Rows[0]["module_help_no"].ToString();
                    if (model_help_noID + "CS" != "CS")
                    {
                        model_help_id = model_help_noID;
                    }
                }
            }
            // From here each id parameter is reused to hold its button markup, so after these
            // three blocks they carry HTML, not ids. The forum button opens showbbs.asp on the
            // help site.
            if (bbs_id != "")
            {
                bbs_id = "<input type=\"button\" value=\"示例论坛帮助\" onclick=\"window.open('" + @siteURL + "/mis/bbs/showbbs.asp?id=" + @bbs_id + "','_blank','left=50,top=50,width=750,height=500,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\" class=\"button_80px\" style=\"padding-left:4px;white-space:nowrap;\" onmouseout=\"this.style.backgroundPosition='0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px';\">";
            }
            // Page help opens showhelpinf.asp with id, and module help below opens helpinf.asp
            // with help_menu_inner_id, both in a 750x500 window placed at 50,50.
            if (page_help_id != "")
            {
                page_help_id = "<input type=\"button\" value=\"本页面帮助\" onclick=\"window.open('" + @siteURL + "/mis/help/showhelpinf.asp?id=" + @page_help_id + "','_blank','left=50,top=50,width=750,height=500,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\" class=\"button_80px\" onmouseout=\"this.style.backgroundPosition='0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px';\">";
            }

            if (model_help_id != "")
            {
                model_help_id = "<input type=\"button\" value=\"本模块帮助\" onclick=\"window.open('" + @siteURL + "/mis/help/helpinf.asp?help_menu_inner_id=" + @model_help_id + "','_blank','left=50,top=50,width=750,height=500,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\" class=\"button_80px\" onmouseout=\"this.style.backgroundPosition='0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px';\">";
            }

            // The left 60% cell shows the icon, the title and the grey site text over the
            // background image. The right cell holds the forum, page and module buttons, then a
            // back button that runs history.go(-1). Hover handlers shift each button background
            // 21px up and back. The two zero-size images load the 60px and 80px button images
            // without showing them.
            oEr = "<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\" align=\"center\"><tr><td width=\"60%\" height=\"41\" nowrap background=\"/mis/images/desktop_center_background.gif\"><div style=\"Z-INDEX: 1;position:absolute; top:0px; left:0px; height:37px; width:500px; margin-top:4px; margin-left:4px; background:url(/mis/images/office_32.gif); background-repeat:no-repeat\"><span style=\"font-size: 14pt;color:#003366;font-weight: bold;font-family:'微软雅黑';position:relative;top:11px;left:40px;\">" + title + "</span>&nbsp;&nbsp;&nbsp;&nbsp;<span style=\"font-size:12px;color:gray;position:relative;top:12px;left:40px;\">" + site + "</span></div></td><td width=\"40%\" align=\"right\" nowrap style=\"top:0px; right:0px; height:41px; background:url(/mis/images/desktop_right_hand.gif) no-repeat right;padding-top:10px;padding-right:120px;\">" + bbs_id + "&nbsp;" + page_help_id + "&nbsp;" + model_help_id + "&nbsp;<input type=\"button\" value=\"返回\" onclick=\"history.go(-1);\" class=\"button_40px\" onmouseout=\"this.style.backgroundPosition='0 0';\" onmouseover=\"this.style.backgroundPosition='0 -21px';\"><img src=\"/mis/images/obtn_60.gif\" width=\"0px\" height=\"0px\"><img src=\"/mis/images/obtn_80.gif\" width=\"0px\" height=\"0px\"></td></tr></table><br />";
            return oEr;
        }

        /// <summary>
        /// 查询框顶部
        /// </summary>
        /// <param name="title">标题，如果没有传则为“查询条件”</param>
        /// <returns></returns>
        public string Search_term_up(string title)
        {
            string oEr = "";
            // An empty title falls back to the default caption; a null title is not replaced and
            // concatenates as empty.
            if (title == "")
            {
                title = "查询条件";
            }
            // Emits a three-column table with a 28px header row holding the caption. The next row
            // has a complete left border cell and a 98% middle cell left open for the caller's
            // search controls, which Search_term_down closes.
            oEr = "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" align=\"center\" style=\"width:98%;height:28px;font-size:12px;\"><tr><td colspan=\"3\" style=\"background:url(/mis/images/serach_term_top_center.gif); background-repeat:repeat-x;\"><div style=\"background:url(/mis/images/serach_term_top_left.gif); background-repeat:no-repeat; float:left;height:28px; width:231px;\"><span style=\"margin-left:35px; height:28px; line-height:28px; font-weight:bold;\">" + title + "</span></div><div style=\"background:url(/mis/images/serach_term_top_right.gif); background-repeat:no-repeat; float:right;height:28px; width:10px; background-position:bottom\"></div></td></tr><tr><td style=\"background:url(/mis/images/serach_term_middle_left.gif); background-repeat:repeat-y; background-position:left;\" width=\"1%\"><img src=\"/mis/images/pline.gif\" width=\"8px\" height=\"1px\"></td><td height=\"50\" align=\"center\" style=\"background:url(/mis/images/serach_term_middle_center.gif);\" width=\"98%\">";
            return oEr;
        }

        public string Search_term_up_T(string title, string t_width, string t_align)
        {
            string tmpstr;
            tmpstr = Search_term_up(title);

            return tmpstr;
        }

        /// <summary>
        /// 
        /// 查询框底部
        /// </summary>
        /// <returns></returns>
        public string Search_term_down()
        {
            string oEr = "";
            // Closes the cell left open by Search_term_up, adds the right border cell and a 17px
            // bottom row, then ends the table.
            oEr = "</td><td style=\"background:url(/mis/images/serach_term_middle_right.gif); background-repeat:repeat-y; background-position:right;\" width=\"1%\"><img src=\"/mis/images/pline.gif\" width=\"8px\" height=\"1px\"></td></tr><tr><td colspan=\"3\" height=\"17\" style=\"background:url(/mis/images/serach_term_bottom_center.gif); background-repeat:repeat-x;\"><div style=\"background:url(/mis/images/serach_term_bottom_left.gif); background-repeat:no-repeat; float:left; height:17px; width:10px; background-position:left; background-position:top;\"></div><div style=\"background:url(/mis/images/serach_term_bottom_right.gif); background-repeat:no-repeat; float:right;height:17px; width:63px; background-position:right; background-position:top;\"></div></td></tr></table>";
            return oEr;
        }

        /// <summary>
        /// 查询结果上部
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="button">按钮</param>
        /// <returns></returns>
        public string Search_result_up(string title, string button)
        {
            string oEr = "";
            // Like Search_term_up, but with the result-box images, a top-aligned content cell, no
            // default title, and the caller's button markup floated right in the header, followed
            // by a 5px spacer image.
            oEr = "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"98%\" align=\"center\" style=\"font-size:12px;\"><tr><td colspan=\"3\" style=\"background:url(/mis/images/serach_result_top_center.gif); background-repeat:repeat-x;\" height=\"28px\"><div style=\"background:url(/mis/images/serach_result_top_left.gif); background-repeat:no-repeat; float:left; height:28px; width:240px;\"><span style=\"margin-left:35px; height:28px; line-height:28px; font-weight:bold;\">" + title + "</span></div><div style=\"background:url(/mis/images/serach_result_top_right.gif); background-repeat:no-repeat; float:right;height:28px; width:135px; background-position:bottom\"></div><div style=\"float:right;margin-top:1px;\">" + button + "<img src=\"/mis/images/pline.gif\" width=\"5px\" height=\"10px\"></div></td></tr><tr><td style=\"background:url(/mis/images/serach_result_middle_left.gif); background-repeat:repeat-y;background-position:left;\" width=\"1%\"><img src=\"/mis/images/pline.gif\" width=\"8px\" height=\"1px\"></td><td height=\"50\" align=\"center\" valign=\"top\" style=\"background:url(/mis/images/serach_result_middle_center.gif);\" width=\"98%\">";
            return oEr;
        }

        public string Search_result_up_t(string title, string t_width, string t_align, string button)
        {
            string tmpstr;
            tmpstr = Search_result_up(title, button);

            return tmpstr;
        }

        /// <summary>
        /// 查询结果下部
        /// </summary>
        /// <returns></returns>
        public string Search_result_down()
        {
            string oEr = "";
            // Closes the content cell opened by Search_result_up, adds a 9px bottom row and ends
            // with a <br /> that spaces the next block.
            oEr = "</td><td style=\"background:url(/mis/images/serach_result_middle_right.gif); background-repeat:repeat-y; background-position:right;\" width=\"1%\"><img src=\"/mis/images/pline.gif\" width=\"8px\" height=\"1px\"></td></tr><tr><td colspan=\"3\" height=\"9\" style=\"background:url(/mis/images/serach_result_bottom_center.gif); background-repeat:repeat-x;\"><div style=\"background:url(/mis/images/serach_result_bottom_left.gif); background-repeat:no-repeat; float:left; height:9px; width:9px; background-position:left; background-position:top;\"></div><div style=\"background:url(/mis/images/serach_result_bottom_right.gif); background-repeat:no-repeat; float:right;height:9px; width:8px; background-position:right; background-position:top;\"></div></td></tr></table><br />";
            return oEr;
        }

        /// <summary>
        /// 一般页面框架上部
        /// </summary>
        /// <param name="title">标题</param>
        /// <returns></returns>
        public string Normal_frame_up(string title, string t_width, string t_align)
        {
            string oEr = "";
            // An empty width or alignment falls back to 98% and center, matching the fixed width
            // of the other boxes. Non-empty values are inserted into the table attributes as
            // given.
            if (t_width == "")
            {
                t_width = "98%";
            }
            if (t_align == "")
            {
                t_align = "center";
            }
            // Uses the no-term header images with the result-box side and centre images. The
            // vertically centred content cell is left open for Normal_frame_down.
            oEr = "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"" + t_width + "\" align=\"" + t_align + "\" style=\"font-size:12px;\"><tr><td colspan=\"3\" style=\"background:url(/mis/images/serach_no_term_top_center.gif); background-repeat:repeat-x;\" height=\"28px\"><div style=\"background:url(/mis/images/serach_no_term_top_left.gif); background-repeat:no-repeat; float:left; height:28px; width:235px;\"><span style=\"margin-left:35px; height:28px; line-height:28px; font-weight:bold;\">" + title + "</span></div><div style=\"background:url(/mis/images/serach_no_term_top_right.gif); background-repeat:no-repeat; float:right;height:28px; width:18px; background-position:bottom\"></div></td></tr><tr><td style=\"background:url(/mis/images/serach_result_middle_left.gif); background-repeat:repeat-y; background-position:left;\" width=\"1%\"><img src=\"/mis/images/pline.gif\" width=\"8px\" height=\"1px\"></td><td height=\"50\" align=\"center\" style=\"background:url(/mis/images/serach_result_middle_center.gif);\" width=\"98%\">";
            return oEr;
        }

        /// <summary>
        /// 一般页面框架下部
        /// </summary>
        /// <returns></returns>
        public string Normal_frame_down()
        {
            string oEr = "";
            // Emits the same markup as Search_result_down, so either closer fits a Normal_frame_up
            // block.
            oEr = "</td><td style=\"background:url(/mis/images/serach_result_middle_right.gif); background-repeat:repeat-y; background-position:right;\" width=\"1%\"><img src=\"/mis/images/pline.gif\" width=\"8px\" height=\"1px\"></td></tr><tr><td colspan=\"3\" height=\"9\" style=\"background:url(/mis/images/serach_result_bottom_center.gif); background-repeat:repeat-x;\"><div style=\"background:url(/mis/images/serach_result_bottom_left.gif); background-repeat:no-repeat; float:left; height:9px; width:9px; background-position:left; background-position:top;\"></div><div style=\"background:url(/mis/images/serach_result_bottom_right.gif); background-repeat:no-repeat; float:right;height:9px; width:8px; background-position:right; background-position:top;\"></div></td></tr></table><br />";
            return oEr;
        }
        /// <summary>
        /// 
        /// 弹出页面头部
        /// </summary>
        /// <param name="title"></param>
        /// <param name="page_help_id"></param>
        /// <param name="model_help_id"></param>
        /// <returns></returns>
        public string Small_index_top(string title, string page_help_id, string model_help_id)
        {
            string oEr = "";
            // Unlike Index_top, these buttons use relative /mis/help paths, so they open on the
            // current host, and there is no forum or back button.
            if (page_help_id != "")
            {
                page_help_id = "<input type=\"button\" value=\"本页面帮助\" onclick=\"window.open('/mis/help/showhelpinf.asp?id=" + @page_help_id + "','_blank','left=50,top=50,width=750,height=500,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\" class=\"button_80px\" onmouseout = \"this.style.backgroundPosition = '0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px';\">";
            }

            if (model_help_id != "")
            {
                model_help_id = "<input type=\"button\" value=\"本模块帮助\" onclick=\"window.open('/mis/help/helpinf.asp?help_menu_inner_id=" + @model_help_id + "','_blank','left=50,top=50,width=750,height=500,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\" class=\"button_80px\" onmouseout=\"this.style.backgroundPosition='0 0';\" onmouseover=\"this.style.backgroundPosition = '0 -21px';\">";
            }

            // Builds a full-height table: a 26px title row with an icon, the caption and
            // absolutely positioned help buttons on the right. A 100% row follows, whose div
            // scrolls both ways and stays open until Small_index_down closes the div, cell, row
            // and table.
            oEr = "<table width=\"100%\" height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\"><tr height=\"26px\"><td><div style=\"position:absolute; top:0px; left:0px; height:26px; width:250px; margin-top:2px; margin-left:2px; background:url(/mis/images/office_24.gif); background-repeat:no-repeat\"><span class=\"my_desk\">" + @title + "</span></div><div style=\"position:absolute; top:0px; right:0px; width:300px; height:30px; background:url(/mis/images/desktop_right_hand_30.gif) no-repeat right;padding-top:4px;padding-right:90px;text-align:right;\">" + page_help_id + "&nbsp;" + model_help_id + "</div><div style=\"background: url(/mis/images/desktop_center_background_30.gif); height:30px; width:100%; top:0px;\" align=\"center\" >&nbsp;</div></td></tr><tr height=\"100%\"><td><div style=\"height:100%;width:100%;overFlow-y:auto;overFlow-x:auto;\" align=\"center\"><br>";
            return oEr;
        }

        /// <summary>
        /// 随机获取一条格言
        /// </summary>
        /// <returns></returns>
        public string Get_motto()
        {
            string oEr = "";
            Random rd = new Random();
            int minNumber = 1;
            int maxNumber = 486;
            int randomNumber = 1;
            // The loop leaves randomNumber at its last draw; because the upper bound of Next is
            // exclusive, the id lies between 1 and 485.
            for (int j = minNumber; j < maxNumber; j++)
            {
                randomNumber = rd.Next(minNumber, maxNumber);
            }
            // The integer id is formatted into the quoted literal; when no motto row has that id,
            // the method returns an empty string.
            string sqlStr = "select motto_content from motto where motto_id='" + randomNumber + "'";
            DbConnNameSpace.DbConn pDbConn = new DbConnNameSpace.DbConn();
            DataSet ds = pDbConn.GetDataSet(sqlStr, "getmottoTable");
            if (ds.Tables["getmottoTable"].Rows.Count > 0)
            {
                oEr = ds.Tables["getmottoTable"].Rows[0]["motto_content"].ToString();
            }
            return oEr;
        }

        /// <summary>
        /// 一般页面包括弹出页面尾部
        /// </summary>
        /// <returns></returns>
        public string Small_index_down(string button)
        {
            string oEr = "";
            string str = "";
            // Every footer render runs one motto query.
            str = Get_motto();
            // An empty button argument gets a default close button that calls cancel() on the
            // parent window, so that parent must define the function.
            if (button == "")
            {
                button = "<input type=\"button\" value=\"关 闭\" class=\"button_60px\" onmouseout = \"this.style.backgroundPosition = '0 0';\" onMouseOver=\"this.style.backgroundPosition = '0 -21px';\" onclick=\"window.parent.cancel();\">";
            }
            // Closes the scrolling div, cell and row opened by Small_index_top, then adds a 30px
            // bottom row. That row has a 160px left box that clips the lamp icon and motto with an
            // ellipsis, and a right-aligned button area.
            oEr = "</div></td></tr><tr height=\"30px\"><td height=\"30px\" style=\"background:url(/mis/images/index_bottom_background_30.gif); background-repeat:repeat-x;\"><div style=\"width:160px; font-size:12px; float:left;margin-top:7px; margin-left:2px; height:18px;overflow:hidden;text-overflow:ellipsis;white-space:nowrap;\"><img src=\"/mis/images/lamp_16.gif\" alt=\"提醒\" width=\"16px\" height=\"16px\" align=\"absbottom\" /><span class=\"bottom_text\" title=" + str + "><font color=\"#dddddd\">" + str + "</font><span></div><div style=\"width:250px; font-size:12px; float:right;margin-top:4px; margin-right:5px;height:21px;\" align=\"right\">" + button + "</div></td></tr></table>";
            return oEr;
        }
    }

}
