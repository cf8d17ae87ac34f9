/*
 * Builds HTML fragments for back-office pages: the stylesheet links for the user's skin, the page
 * header with help links and a breadcrumb, and the opening and closing markup of content boxes.
 * Each constructor stores the plain or white choice in background_UI_white, which the header and
 * box-opening methods read, and then runs SkinFile, whose result goes into the per-thread
 * skin_file_response field. The *_up and *_top methods open nested divs that the matching *_down
 * method closes, so a page emits each pair in order around its own content. Settings come from
 * cookies and small tables read through DbConn, and most arguments go into the markup as given.
 */
using DbConnNameSpace;
using System.Data;
using System.Web;

namespace BackgroundUINameSpace
{
    /// <summary>
    /// Construction may query and insert into the personal settings table through SkinFile, so each
    /// new instance can touch the database and rewrite the skin cookie.
    /// </summary>
    public class BackgroundUI
    {
        /// <summary>
        /// 默认的构造函数
        /// </summary>
        public BackgroundUI()
        {
            // Keeps the default styling; the header and box methods add white background styles
            // only when this flag is true.
            background_UI_white = false;
            skin_file_response = this.SkinFile();
        }

        /// <summary>
        /// 传入界面类型的构造函数
        /// </summary>
        /// <param name="useBackgroundUIWhite">界面类型，true：使用纯白界面；false：不使用纯白界面</param>
        public BackgroundUI(bool useBackgroundUIWhite)
        {
            // Works the same as assigning the argument directly; no member other than the
            // constructors writes the flag, so it is fixed for the object's lifetime.
            if (true == useBackgroundUIWhite)
            {
                background_UI_white = true;
            }
            else
            {
                background_UI_white = false;
            }
            // Runs after the flag is set, though SkinFile does not read the flag.
            skin_file_response = this.SkinFile();
        }

        /// <summary>
        /// Read by Index_top, Search_term_up, Search_result_up and Normal_frame_up; Small_index_top
        /// ignores it.
        /// </summary>
        protected bool background_UI_white;

        /// <summary>
        /// Marked thread-static, so each request thread sees the link markup from the last instance
        /// constructed on that thread, and a page that reads it must construct an instance first.
        /// </summary>
        [System.ThreadStatic]
        public static string skin_file_response = "";

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal, e.g. a'b
            // becomes a''b; null is returned as null, which concatenates as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        #region 文件引用区域
        /// <summary>
        /// 引用皮肤文件
        /// </summary>
        /// <returns></returns>
        public string SkinFile()
        {
            #region 读取 皮肤信息 的数据
            string SkinName = "";
            // The username cookie decides whether the per-user setting is consulted; the skin
            // cookie is only the fallback and the value stored for a user who has no row yet.
            string username = Common.GetCookie("oabusyusername");
            string skinname = Common.GetCookie("oabusySkinName");
            // Appending "CS" and comparing is a non-empty test that also treats null as empty,
            // because null + "CS" is "CS".
            if ((username + "CS") != "CS")
            {
                DbConn conn_skinname = new DbConn();

                //判断是否已存在
                string SQLstr_skinname = "select T_value from all_personal_value where info_code='T100350' and username='"
                    + SqlEscape(username) + "'";
                // Setting T100350 holds the user's skin; when a row exists its value overrides the
                // cookie.
                DataSet Ds_skinname = conn_skinname.GetDataSet(SQLstr_skinname, "dt");
                DataTable Dt_skinname = Ds_skinname.Tables["dt"];
                if (Dt_skinname != null && Dt_skinname.Rows.Count > 0)
                {
                    skinname = Dt_skinname.Rows[0]["T_value"].ToString();
                }
                else //不存在
                {
                    // On a user's first visit a row is inserted holding the cookie's skin name,
                    // possibly empty, with N_value 0, so later calls take the branch above.
                    string information = "insert into all_personal_value"
                        + " (info_code,username,T_value,N_value)"
                        + " values ('T100350','" + SqlEscape(username) + "','" + SqlEscape(skinname) + "',0)";
                    conn_skinname.ExecSQL(information);
                }
                //保存COOKIE值
                Common.SaveCookie("oabusySkinName", skinname);
            }
            // When both the cookie and the table give nothing, the skin falls back to default,
            // which loads skin_default.css.
            if ((skinname + "CS") == "CS")
            {
                skinname = "default";
            }
            #endregion

            string result = "";

            result += "<link rel=\"stylesheet\" type=\"text/css\" href=\"/mis/cs_oa_newui/css/main.css\">";
            result += "<link rel=\"stylesheet\" type=\"text/css\" href=\"/mis/cs_oa_newui/font-awesome/css/font-awesome.min.css\"/>";
            // The skin name selects css/skin_<name>.css, so skin blue loads skin_blue.css; it is
            // attribute-encoded because it comes from a cookie or the database, and the link gets
            // the fixed id skincss.
            result += "<link rel=\"stylesheet\" type=\"text/css\" href=\"/mis/cs_oa_newui/css/skin_" + HttpUtility.HtmlAttributeEncode(skinname) + ".css\" id=\"skincss\" />";

            return result;
        }
        #endregion

        #region 标题区域
        /// <summary>
        /// 首页标题
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="site">site</param>
        /// <param name="bbs_id">bbs_id</param>
        /// <param name="page_help_id">page_help_id</param>
        /// <param name="model_help_id">model_help_id</param>
        /// <returns>字符串</returns>
        public string Index_top(string title, string site, string bbs_id, string page_help_id, string model_help_id)
        {
            // Assembles a header with the title, up to three help links and a breadcrumb that
            // starts with a back item; the title and the breadcrumb text are inserted without
            // encoding.
            string result = "";
            string model_help_id2 = "";
            string page_help_id2 = "";
            string url_path = "";

            string SQLTemp = "select info_content_0 from all_around_information where interid='100144'";
            DbConn AroundUseConn = new DbConn();
            DataSet myDs = AroundUseConn.GetDataSet(SQLTemp, "infoTable");
            if (myDs.Tables["infoTable"].Rows.Count > 0)
            {
                url_path = myDs.Tables["infoTable"].Rows[0]["info_content_0"].ToString();
            }
            else
            {
                url_path = "www.oavendor.example";
            }
            url_path = "http://" + url_path;

            // 获取帮助id
            if (page_help_id + "CS" == "help_inneridCS")
            {
                // When the caller passes the marker help_innerid as page_help_id, both help ids
                // are looked up by the module id in model_help_id, and each one is replaced only
                // if the table holds a non-empty value.
                string SQLstr = "SELECT page_help_no,module_help_no FROM popedom_table WHERE Y_shortInterID='"
                + SqlEscape(model_help_id) + "'";
                new DbConn();
                // The query runs on the connection created for the host lookup.
                DataSet ds = AroundUseConn.GetDataSet(SQLstr, "helpTable");
                if (ds.Tables["helpTable"].Rows.Count > 0)
                {
                    page_help_id2 = ds.Tables["helpTable"].Rows[0]["page_help_no"].ToString();
                    if (page_help_id2 + "CS" != "CS")
                    {
                        page_help_id = page_help_id2;
                    }
                    model_help_id2 = ds.Tables["helpTable"].Rows[0]["module_help_no"].ToString();
                    if (model_help_id2 + "CS" != "CS")
                    {
                        model_help_id = model_help_id2;
                    }
                }
            }
            // Each non-empty id becomes an anchor that opens the help page in a new window on the
            // help host; an empty id stays empty and adds nothing to the small element.
            if (bbs_id != "")
            {
                bbs_id = "<a href=\"javascript:void(0)\" onclick=\"window.open('"
                + url_path + "/mis/bbs/showbbs.asp?id=" + bbs_id
                + "','_blank','left=50,top=50,width=1050,height=600,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\" ><i class=\"fa fa-angle-double-right\" style=\"margin-right:3px\"></i>官方论坛帮助</a>";
            }
            if (page_help_id != "")
            {
                page_help_id = "<a href=\"javascript:void(0)\" style=\"margin-left:8px;\" onclick=\"window.open('"
                    + url_path + "/mis/help/showhelpinf.asp?id=" + page_help_id
                    + "','_blank','left=50,top=50,width=1050,height=600,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\"><i class=\"fa fa-angle-double-right\" style=\"margin-right:3px\"></i>本页面帮助</a>";
            }
            if (model_help_id != "")
            {
                model_help_id = "<a href=\"javascript:void(0)\" style=\"margin-left:8px;\" onclick=\"window.open('"
                    + url_path + "/mis/help/helpinf.asp?help_menu_inner_id=" + model_help_id
                    + "','_blank','left=50,top=50,width=750,height=500,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\"><i class=\"fa fa-angle-double-right\" style=\"margin-right:3px\"></i>本模块帮助</a>";
            }

            // The breadcrumb always begins with a back item that runs history.go(-1).
            result = "<li style=\"background:none;padding-right:4px;\"><span style=\"cursor:pointer\" onmouseover=\"this.style.color='#337ab7'\""
                + " onmouseout=\"this.style.color='black'\" onclick=\"history.go(-1)\"><i class=\"fa fa-caret-left\" style=\"margin-right:4px\"></i>后退</span></li>";
            //  当前位置：办公用品管理—>用品支出管理

            string[] temp_sitetitle = new string[] { };
            if ((site + "CS") != "CS")
            {
                // Normalises the site path by dropping the prefix and turning both arrow forms
                // into —》 before splitting, e.g. 当前位置：A->B gives the items A and B.
                site = site.Replace("当前位置：", "");
                site = site.Replace("&nbsp：", "");
                site = site.Replace("->", "—》");
                temp_sitetitle = site.Split(new string[] { "—》" }, System.StringSplitOptions.None);
                if (temp_sitetitle.Length > 0)
                {
                    for (int i = 0; i < temp_sitetitle.Length; i++)
                    {
                        result += "<li class=\"active\">" + temp_sitetitle[i] + "</li>";
                    }
                }
            }

            string tempStr = "";
            if (true == background_UI_white)
            {
                tempStr = " style=\"background-color:#fff;\"";
            }

            string temp_result = "";
            // The help links sit in a small element after the title, and the breadcrumb follows as
            // an ordered list.
            temp_result += "<div class=\"content-header\" " + tempStr + ">";
            temp_result += "  <div class=\"page-title\">" + title;
            temp_result += "    <small>" + bbs_id + page_help_id + model_help_id + "</small>";
            temp_result += "  </div>";
            temp_result += "  <ol class=\"cite\">" + result + "</ol>";
            temp_result += "</div>";

            return temp_result;
        }

        #endregion

        #region 查询条件相关区域
        /// <summary>
        /// 查询条件的开头
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public string Search_term_up(string title)
        {
            // White mode makes the outer page white and the box grey (#ecf0f5); otherwise both
            // colours come from the stylesheet.
            string tempStr = "";
            string tempStr2 = "";
            if (true == background_UI_white)
            {
                tempStr = " style=\"background-color:#fff;\"";
                tempStr2 = "background-color:#ecf0f5;";
            }

            string result = "";
            // Opens three divs (page, box and box-body) that Search_term_down closes; the header
            // with the title appears only when title is non-empty.
            result += "<div class=\"content-page\" " + tempStr + ">";
            result += "  <div class=\"box box-default\" style=\"width:100%;margin-bottom:0px;" + tempStr2 + "\">";
            if ((title + "CS") != "CS")
            {
                result += "    <div class=\"box-header\">";
                result += "      <h3 class=\"box-title\">" + title + "</h3>";
                result += "    </div>";
            }
            result += "    <div class=\"box-body\" style=\"padding:0px 10px 10px 10px\">";
            return result;
        }

        /// <summary>
        /// 查询条件的开头
        /// </summary>
        /// <param name="title"></param>
        /// <param name="t_width"></param>
        /// <param name="t_align"></param>
        /// <returns></returns>
        public string Search_term_up_T(string title, string t_width, string t_align)
        {
            // 将t_width, t_align截掉不用了，表格默认满屏、居中
            return Search_term_up(title);
        }

        /// <summary>
        /// 查询条件的结尾
        /// </summary>
        /// <returns></returns>
        public string Search_term_down()
        {
            string result = "";
            // Closes exactly the three divs left open by Search_term_up, Search_result_up or
            // Normal_frame_up, so it must follow one of them once.
            result = "</div></div></div>";
            return result;
        }
        #endregion

        #region 查询结果相关区域
        /// <summary>
        /// 查询结果的开头
        /// </summary>
        /// <param name="title"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        public string Search_result_up(string title, string button)
        {
            // Same structure as Search_term_up plus a right-aligned tool area for the button
            // markup; the button is emitted only inside the header, so an empty title drops the
            // button as well.
            string tempStr = "";
            string tempStr2 = "";
            if (true == background_UI_white)
            {
                tempStr = " style=\"background-color:#fff;\"";
                tempStr2 = "background-color:#ecf0f5;";
            }

            string result = "";
            result += "<div class=\"content-page\" " + tempStr + ">";
            result += "  <div class=\"box box-default\" style=\"width:100%;margin-bottom:0px;" + tempStr2 + "\">";
            if ((title + "CS") != "CS")
            {
                result += "    <div class=\"box-header\">";
                result += "      <h3 class=\"box-title\">" + title + "</h3>";
                result += "      <div class=\"box-tools pull-right\">" + button + "</div>";
                result += "    </div>";
            }
            result += "    <div class=\"box-body\" style=\"padding:0px 10px 10px 10px\">";
            return result;
        }
        /// <summary>
        /// 查询结果的开头
        /// </summary>
        /// <param name="title"></param>
        /// <param name="t_width"></param>
        /// <param name="t_align"></param>
        /// <returns></returns>
        public string Search_result_up_t(string title, string t_width, string t_align, string button)
        {
            // 将t_width, t_align截掉不用了，表格默认满屏、居中
            return Search_result_up(title, button);
        }

        /// <summary>
        /// 查询结果的结尾
        /// </summary>
        /// <returns></returns>
        public string Search_result_down()
        {
            // Shares the closing markup because the result box opens the same three divs.
            return this.Search_term_down();
        }
        #endregion

        #region 无查询条件查询结果
        /// <summary>
        /// 主框架的开头
        /// </summary>
        /// <param name="title"></param>
        /// <param name="t_width"></param>
        /// <param name="t_align"></param>
        /// <returns></returns>
        public string Normal_frame_up(string title, string t_width, string t_align)
        {
            // Only an empty string is defaulted, to full width and centred text; any other value
            // goes straight into the inline styles.
            if (t_width == "")
            {
                t_width = "100%";
            }
            if (t_align == "")
            {
                t_align = "center";
            }

            string tempStr = "";
            string tempStr2 = "";
            if (true == background_UI_white)
            {
                tempStr = " style=\"background-color:#fff;\"";
                tempStr2 = "background-color:#ecf0f5;";
            }

            string result = "";
            result += "<div class=\"content-page\" " + tempStr + ">";
            result += "  <div class=\"box box-default\" style=\"width:" + t_width + ";margin-bottom:0px;" + tempStr2 + "\">";
            if ((title + "CS") != "CS")
            {
                result += "    <div class=\"box-header\">";
                result += "      <h3 class=\"box-title\">" + title + "</h3>";
                result += "    </div>";
            }
            result += "    <div class=\"box-body\" style=\"padding:0px 10px 10px 10px;text-align:" + t_align + "\">";
            return result;
        }

        /// <summary>
        /// 无查询条件查询结果的结尾
        /// </summary>
        /// <returns></returns>
        public string Normal_frame_down()
        {
            // Shares the closing markup because this frame opens the same three divs.
            return this.Search_term_down();
        }
        #endregion

        #region 小头布局
        /// <summary>
        /// 小头布局头部
        /// </summary>
        /// <param name="title"></param>
        /// <param name="page_help_id"></param>
        /// <param name="model_help_id"></param>
        /// <returns></returns>
        public string Small_index_top(string title, string page_help_id, string model_help_id)
        {
            // Help links here use site-relative paths instead of the configured help host, and no
            // help-id lookup is done.
            if (page_help_id != "")
            {
                page_help_id = "<a href=\"javascript:void(0)\" style=\"margin-left:8px;\" onclick=\"window.open('"
                   + "/mis/help/showhelpinf.asp?id=" + page_help_id
                   + "','_blank','left=50,top=50,width=1050,height=600,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\"><i class=\"fa fa-angle-double-right\" style=\"margin-right:3px\"></i>本页面帮助</a>";
            }
            if (model_help_id != "")
            {
                model_help_id = "<a href=\"javascript:void(0)\" style=\"margin-left:8px;\" onclick=\"window.open('"
                    + "/mis/help/helpinf.asp?help_menu_inner_id=" + model_help_id
                    + "','_blank','left=50,top=50,width=1050,height=600,status=no,resizable=yes,toolbar=no,menubar=no,scrollbars=yes');\" ><i class=\"fa fa-angle-double-right\" style=\"margin-right:3px\"></i>本页面帮助</a>";
            }

            string temp_result = "";
            // The title header is self-contained; the box that follows is absolutely positioned to
            // fill the parent, with a bottom margin that leaves room for the bar from
            // Small_index_down.
            temp_result += "<div class=\"content-header\" style=\"padding: 4px 10px 0 10px;\">";
            temp_result += "  <div class=\"page-title\" style=\"font-size:15px;\">" + title;
            temp_result += "    <small>" + page_help_id + model_help_id + "</small>";
            temp_result += "  </div>";
            temp_result += "</div>";
            // Leaves three divs open (box, box-body and the scrolling area), and Small_index_down
            // closes them.
            temp_result += " <div class=\"box box-default\" style=\"margin: 24px 10px 30px 10px;position: absolute;left: 0;right: 0;bottom: 0;top: 0;\">"
                        + "   <div class=\"box-body\">"
                        + "     <div style=\"position:absolute;top: 12px;left: 10px;right: 10px;bottom: 12px;overflow:auto;\">";
            return temp_result;
        }

        /// <summary>
        /// 小头布局尾部
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public string Small_index_down(string button)
        {
            string result = "";
            // An empty button string is replaced by a close button whose script tries
            // window.parent.cancel(), then the top window's modal-close and loading functions,
            // then window.close().
            if (button == "")
            {
                button = "<input type=\"button\" value=\"关 闭\" class=\"button_60px\" onclick=\"javascript:try{window.parent.cancel();}"
                    + "catch(e){try{window.top.closeModalWindow();window.top.close_loading()}catch(err){window.close();}}\">";
            }

            // Closes the three divs from Small_index_top and puts the buttons in a 22px bar pinned
            // to the bottom.
            result = "</div></div></div><div style=\"margin:4px auto;text-align:center;position: absolute;bottom: 0;height: 22px;width: 100%;\">"
                + button + "</div>";
            return result;
        }
        #endregion
    }
}
