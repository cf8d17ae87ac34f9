/*
 * Moves a user's files from their folder under /files/webfile into the database-backed personal
 * netdisk in four steps, each run as a separate request to this handler. ProcessRequest checks the
 * move flag and the username cookie, then dispatches on the step parameter. Every step reads and
 * advances a progress row in all_personal_value: N_value '1' while a migration runs, and T_value
 * holds the last finished step. Each step answers with script that updates the parent page and
 * redirects the iframe to the next step. Step 1 walks the directory tree into
 * mis_netdisk_personal_convertlist, step 2 copies files and creates netdisk rows in batches of
 * 100, step 3 relinks parents in batches of 100, and step 4 fills in node paths.
 */
using DbConnNameSpace;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;

public class netdisk_personal_update : IHttpHandler
{
    /// <summary>
    /// Stored so the step methods can reach Request, Response and Server without passing the
    /// context around.
    /// </summary>
    protected HttpContext hc;
    /// <summary>
    /// Each step method opens its own connection here before its first query; getAllPath queries
    /// through it and so depends on a step having set it first.
    /// </summary>
    protected DbConn connf;

    /// <summary>
    /// From here to file_create_time, the fields describe the entry WalkDirectoryTree is visiting;
    /// it overwrites them for each file or folder and addRowConvertList reads them, so a value only
    /// holds until the next entry.
    /// </summary>
    protected string username = "";
    protected string file_name = "";
    protected string file_physical_path = "";
    protected string file_size = "";
    protected string file_type = "";
    protected string parent_node = "";
    protected string file_node_path = "";
    protected string file_id = "";

    /// <summary>
    /// Collects one insert per file and folder during the directory walk; step1 runs the whole
    /// batch in one ExecSQL call, and an empty value means the folder held nothing to migrate.
    /// </summary>
    protected string newsql = "";

    /// <summary>
    /// Base URL for the client-side redirects between steps; it carries move=yes because
    /// ProcessRequest ends any request without it.
    /// </summary>
    protected string redirectUrl = "netdisk_personal_update.ashx?move=yes";

    protected string inputor = "";
    protected string visitcode = "";
    protected string uploadlog_code = "";
    protected string file_ext = "";
    protected string file_hash_name = "";
    protected string pathphy = "";
    protected string pathvir = "";
    protected string MD5_value = "";
    protected string file_create_time = "";
    /// <summary>
    /// Numbers walked entries starting at 1; an entry's number becomes its old_id and the parent
    /// number of everything inside it, with 0 standing for the user's top folder.
    /// </summary>
    protected int file_count = 0;

    protected List<string> list_id = new List<string>();
    protected List<string> list_phypath = new List<string>();
    protected List<string> list_pid = new List<string>();

    /// <summary>
    /// A request without move=yes or without a username cookie ends with no output, and a step
    /// value other than 1 to 4 gets an empty response. An exception inside a step is reported by
    /// script that blanks the hidden iframe and appends the message to deal_text on the parent
    /// page. Such exceptions include a failed int.Parse of the progress value or a failed file
    /// copy.
    /// </summary>
    public void ProcessRequest(HttpContext context)
    {
        UserEfficacyNameSpace.UserEfficacy getuserefficacy = new UserEfficacyNameSpace.UserEfficacy();
        getuserefficacy.GetUserEfficacy();

        hc = context;

        //安全检查
        username = Common.FilterWord(Common.GetCookie("oabusyusername"));
        // Passes only when move is exactly "yes"; appending a suffix to both sides also turns a
        // null value into a plain string, a pattern repeated for every string comparison in this
        // class.
        if (hc.Request["move"] + "CS" != "yesCS")
        {
            // Response.End stops the request here, so no step runs without the flag or a user.
            hc.Response.End();
        }
        if (username == "")
        {
            hc.Response.End();
        }
        //安全检查 end

        //step 迁移步骤代码
        string step_number = hc.Request["step"] == null ? "" : hc.Request["step"];
        
        try
        {

            // Each request runs exactly one step; the steps chain only through the redirect URLs
            // their scripts write.
            if (step_number + "CS" == "1CS")
            {
                step1();
            }
            else if (step_number + "CS" == "2CS")
            {
                step2();
            }
            else if (step_number + "CS" == "3CS")
            {
                step3();
            }
            else if (step_number + "CS" == "4CS")
            {
                step4();
            }
        }
        catch (Exception exception)
        {
            hc.Response.Write("<script type=\"text/javascript\">");
            hc.Response.Write("window.parent.document.getElementById('hidden_iframe').src = '/mis/function/blank.asp';");
            hc.Response.Write("window.parent.document.getElementById('deal_text').innerHTML=window.parent.document.getElementById('deal_text').innerHTML+'。出现错误：" + exception.Message.Replace("'", "'") + "';");
            hc.Response.Write("</script>");
        }

    }

    /// <summary>
    /// 第一步：将文件和文件夹的数据，复制到转换列表mis_netdisk_personal_convertlist中
    /// </summary>
    private void step1()
    {
        //连接数据库
        connf = new DbConn();

        //进度验证
        string sql_state = "select id,N_value,T_value from all_personal_value where info_code='N100425' and username='" + username + "'";
        // Reads this user's progress row; only the first returned row is looked at.
        DataTable data_state = connf.GetDataSet(sql_state, "dto").Tables["dto"];
        if (data_state != null && data_state.Rows.Count > 0)
        {
            string N_value = data_state.Rows[0]["N_value"].ToString();
            // An empty or null T_value counts as "0", meaning no step has finished; a non-numeric
            // value makes int.Parse below throw, which ProcessRequest reports.
            string T_value = data_state.Rows[0]["T_value"].ToString() + "CS" == "CS" ? "0" : data_state.Rows[0]["T_value"].ToString();
            string id_value = data_state.Rows[0]["id"].ToString();

            //如果现在正进行迁移步骤1，测查上次迁移是否完成
            if (N_value + "CS" == "1CS")
            {
                // With a migration already in progress, T_value of 1 or more means the walk was
                // done before, so the step reports completion and ends instead of inserting the
                // tree again.
                if (int.Parse(T_value) >= 1)
                {
                    hc.Response.Write("save_ok.步骤1已完成");
                    hc.Response.End();
                }
            }
            else
            {
                // Any other N_value starts a new migration by marking the row in progress; T_value
                // is overwritten when this step finishes.
                string sql = "update all_personal_value set N_value='1' where id='" + id_value + "'";
                connf.ExecSQL(sql);
            }
        }
        else//新建记录
        {
            // First migration for this user: the new row has N_value '1' and no T_value, which the
            // checks read as "0".
            string sql_reset = "insert into all_personal_value(N_value,username,info_code)values('1','" + username + "','N100425')";
            connf.ExecSQL(sql_reset);
        }

        string uploadpath = "/files/webfile/" + username;
        string path = uploadpath;
        string dirpath = path.TrimStart('/').Replace("/", "\\");
        uploadpath = hc.Server.MapPath("~") + dirpath;
        System.IO.DirectoryInfo uploader = new System.IO.DirectoryInfo(uploadpath);

        // Fills newsql with one convert-list insert per file and folder, numbering them through
        // file_count.
        WalkDirectoryTree(uploader);

        //files下所有文件插入到数据表中，为下一步文件copy做准备
        
        //插入转换记录
        if (newsql != "")
        {
            // The inserts and the T_value '1' update go out as one batch, so the step is recorded
            // as done in the same call that stores the list.
            connf.ExecSQL(newsql + "update all_personal_value set T_value='1' where info_code='N100425' and username='" + username + "';");

            //获取总计件数
            string all_sum = "0";
            // Counts the user's still-unconverted convert-list rows to show as the total on the
            // parent page.
            string sql_all_sum = "select count(id) as all_deal_number from mis_netdisk_personal_convertlist where master='" + username + "' and (convert_state='0' or convert_state is null)";
            DataTable dtsum_all_sum = connf.GetDataSet(sql_all_sum, "dtsum").Tables["dtsum"];
            if (dtsum_all_sum != null && dtsum_all_sum.Rows.Count > 0)
            {
                all_sum = dtsum_all_sum.Rows[0]["all_deal_number"].ToString();
            }

            hc.Response.Write("<br>save_ok");
            hc.Response.Write("<script type=\"text/javascript\">");
            hc.Response.Write("window.parent.document.getElementById('total_num').innerHTML='" + all_sum + "';");
            hc.Response.Write("window.parent.document.getElementById('deal_text').innerHTML='正在迁移（2 / 4）';");
            // Redirecting the iframe to step=2 issues the next request.
            hc.Response.Write("location.href='" + redirectUrl + "&step=2';");
            hc.Response.Write("</script>");
        }
        else
        {
            // Nothing was found under the folder, so T_value jumps to '4' to mark the migration
            // finished, and the script closes the dialog without running steps 2 to 4.
            connf.ExecSQL(newsql + "update all_personal_value set T_value='4' where info_code='N100425' and username='" + username + "';");

            hc.Response.Write("<br>save_ok");
            hc.Response.Write("<script type=\"text/javascript\">");
            hc.Response.Write("window.parent.document.getElementById('hidden_iframe').src = '/mis/function/blank.asp';");
            hc.Response.Write("window.parent.document.getElementById('show_diloging').style.display = 'none';");
            hc.Response.Write("</script>");
        }
    }

    /// <summary>
    /// Runs repeatedly. Each request turns up to 100 unconverted convert-list rows into netdisk
    /// rows and, for files, copies the physical file and records it in the uploader tables. It
    /// requires a migration in progress and ends early once T_value reaches 2. Otherwise it
    /// redirects to itself until a batch returns fewer than 100 rows.
    /// </summary>
    private void step2()
    {
        //连接数据库
        connf = new DbConn();

        //进度验证
        string sql_state = "select id,N_value,T_value from all_personal_value where info_code='N100425' and username='" + username + "'";
        DataTable data_state = connf.GetDataSet(sql_state, "dto").Tables["dto"];
        if (data_state != null && data_state.Rows.Count > 0)
        {
            string N_value = data_state.Rows[0]["N_value"].ToString();
            string T_value = data_state.Rows[0]["T_value"].ToString() + "CS" == "CS" ? "0" : data_state.Rows[0]["T_value"].ToString();
            string id_value = data_state.Rows[0]["id"].ToString();

            //检查当前步骤，和前一步骤是否完成
            if (N_value + "CS" == "1CS")
            {
                // T_value 2 or more means every batch has already been converted.
                if (int.Parse(T_value) >= 2)
                {
                    hc.Response.Write("save_ok.步骤2已完成");
                    hc.Response.End();
                }
            }
            else
            {
                // N_value other than '1' means step 1 never marked a migration as started for this
                // user.
                hc.Response.Write("请从步骤1开始。");
                hc.Response.End();
            }
        }
        else
        {
            // Without a progress row step 1 has never run, so the request is refused.
            hc.Response.Write("非法入侵！");
            hc.Response.End();
        }

        //从转换列表中查询出100条还没有处理的记录
        string sql = "select top 100 * from mis_netdisk_personal_convertlist where master='" + username + "' and (convert_state='0' or convert_state is null)";

        // Handled rows carry convert_state '1', so each request picks up where the previous batch
        // stopped.
        DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];

        // A count under 100 is what tells this request it handled the last batch.
        int deal_number = dt.Rows.Count;

        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string id = dt.Rows[i]["id"].ToString();
                string file_type = dt.Rows[i]["file_type"].ToString();
                string file_name = dt.Rows[i]["file_name"].ToString();
                string fileinf_visitcode = dt.Rows[i]["fileinf_visitcode"].ToString();
                string input_time = dt.Rows[i]["input_time"].ToString();
                string uploadlog_code = dt.Rows[i]["uploadlog_code"].ToString();
                string old_id = dt.Rows[i]["old_id"].ToString();
                string old_pnd = dt.Rows[i]["old_pnd"].ToString();
                string file_size = dt.Rows[i]["file_size"].ToString();
                string file_physical_path = dt.Rows[i]["file_physical_path"].ToString();

                // Every entry is first inserted with parent_node '0' and an empty node path;
                // old_id and old_pnd keep the step 1 numbering, so step 3 can relink parents and
                // step 4 can build paths.
                string insert_row = "insert into mis_netdisk_personal(file_name,file_type,file_node_path,parent_node,master,fileinf_visitcode,uploadlog_code,old_id,old_pnd)values('"
                + SqlText(file_name) + "','"
                + file_type + "','','0','"
                + username + "','"
                + fileinf_visitcode + "','"
                + uploadlog_code + "','"
                + old_id + "','"
                + old_pnd + "');";

                //init
                string insert_file_fileinf = "";
                string insert_file_filelog = "";
                string copy_file = "";

                // Only files (type '1') get a physical copy and uploader records; folders (type
                // '0') exist only as the netdisk row.
                if (file_type + "CS" == "1CS")//类型是文件
                {
                    DateTime myDate = System.DateTime.Now;
                    string form_file_date_flag = myDate.ToString("yyyyMMddHHmmss");

                    int dot_index = file_name.LastIndexOf('.');
                    // A name without a dot gets an empty extension; otherwise everything from the
                    // last dot is kept, lower-cased.
                    string FileExt = dot_index >= 0 ? file_name.Substring(dot_index).ToLower() : "";
                    // The stored name is the 14-digit timestamp, then 8 generated characters, then
                    // the extension, e.g. report.PDF becomes the yyyyMMddHHmmss digits, something
                    // like 3K9QX0AB, and .pdf.
                    string hash_name = form_file_date_flag + GenerateUniqueText(8) + FileExt;
                    string virtual_path = "/mis/uploader/read.ashx?c=" + fileinf_visitcode;
                    string MD5 = GenerateStringID();
                    // Same target directory that CopyFile writes to; checkPath creates the year
                    // folder when it is missing.
                    string dest_physical_path = hc.Server.MapPath("~") + checkPath("/files/attmgn/" + myDate.Year.ToString() + "/oldnetdisk_personal/").Replace("/", "\\") + hash_name;

                    // Reuses the visit code generated in step 1, so the read.ashx link, the
                    // netdisk row and the file log all refer to the same uploader record.
                    insert_file_fileinf = "insert into mis_uploader_fileinf(file_name,file_hash_name,file_ext,file_size,file_virtual_path,file_physical_path,MD5,visitcode,inputor,exist_knowledge,exist_netdisk_company,exist_netdisk_personal,exist_email,exist_other)values('"
                     + SqlText(file_name) + "','" + SqlText(hash_name) + "','" + SqlText(FileExt) + "','"
                     + file_size + "','"
                     + virtual_path + "','"
                     + SqlText(dest_physical_path) + "','"
                     + MD5 + "','"
                     + fileinf_visitcode + "','"
                     + username + "','0','0','1','0','0');";

                    insert_file_filelog = "insert into mis_uploader_filelog(file_name,fileinf_visitcode,link_username,filepath,uploadlog_code,user_ip)values('"
                    + SqlText(file_name) + "','" + fileinf_visitcode + "','" + username + "','netdisk_personal','" + uploadlog_code + "','');";

                    // The copy runs before the database batch. If it throws, this row stays
                    // unconverted and the error goes to the parent page, so running step 2 again
                    // reaches it again.
                    CopyFile(file_physical_path, hash_name);
                }

                // Marking the row converted in the same batch as its inserts keeps the next query
                // from selecting it again.
                string change_download_value = "update mis_netdisk_personal_convertlist set convert_state='1' where id='" + id + "';";

                // Batch order is file record, netdisk row, file log, then the state change; for
                // folders the first and third parts are empty strings.
                string exec_sql = insert_file_fileinf + insert_row + insert_file_filelog + change_download_value;

                connf.ExecSQL(exec_sql);
            }
        }
        // Fewer than 100 rows means the list is exhausted, e.g. 250 entries run as 100, 100 and 50
        // and the third request finishes; with exactly 200, a third request finds 0 rows and
        // finishes.
        if (deal_number < 100)
        {
            connf.ExecSQL("update all_personal_value set T_value='2' where info_code='N100425' and username='" + username + "'");

            string all_sum = "0";
            // The total for step 3 counts the netdisk rows just created, which were inserted
            // without a convert_state value.
            string sql_all_sum = "select count(id) as all_deal_number from mis_netdisk_personal where master='" + username + "' and (convert_state='0' or convert_state is null)";
            DataTable dtsum_all_sum = connf.GetDataSet(sql_all_sum, "dtsum").Tables["dtsum"];
            if (dtsum_all_sum != null && dtsum_all_sum.Rows.Count > 0)
            {
                all_sum = dtsum_all_sum.Rows[0]["all_deal_number"].ToString();
            }

            hc.Response.Write("<script type=\"text/javascript\">");
            hc.Response.Write("window.parent.document.getElementById('total_num').innerHTML='" + all_sum + "';");
            // Progress restarts at 0 because step 3 counts against a new total.
            hc.Response.Write("window.parent.document.getElementById('show_process').innerHTML='0';");
            hc.Response.Write("window.parent.document.getElementById('deal_text').innerHTML='正在迁移（3 / 4）';");
            hc.Response.Write("location.href='" + redirectUrl + "&step=3';");
            hc.Response.Write("</script>");
        }
        else
        {
            hc.Response.Write("<script type=\"text/javascript\">");
            // Each full batch adds 100 to the progress counter on the parent page before step 2 is
            // requested again.
            hc.Response.Write("var last_process=Number(window.parent.document.getElementById('show_process').innerHTML);");
            hc.Response.Write("window.parent.document.getElementById('show_process').innerHTML=last_process+100;");
            hc.Response.Write("location.href='" + redirectUrl + "&step=2';");
            hc.Response.Write("</script>");
        }

        hc.Response.Write("<br>save_ok");
    }

    /// <summary>
    /// Also batched by 100. For each nested netdisk row it finds the row whose old_id equals its
    /// old_pnd, stores that row's new id as parent_node and marks the row converted. Top-level rows
    /// keep parent_node '0' from step 2.
    /// </summary>
    private void step3()
    {
        //连接数据库
        connf = new DbConn();

        //进度验证
        string sql_state = "select id,N_value,T_value from all_personal_value where info_code='N100425' and username='" + username + "'";
        DataTable data_state = connf.GetDataSet(sql_state, "dto").Tables["dto"];
        if (data_state != null && data_state.Rows.Count > 0)
        {
            string N_value = data_state.Rows[0]["N_value"].ToString();
            string T_value = data_state.Rows[0]["T_value"].ToString() + "CS" == "CS" ? "0" : data_state.Rows[0]["T_value"].ToString();
            string id_value = data_state.Rows[0]["id"].ToString();

            //如果现在正进行迁移步骤3，测查上次迁移是否完成
            if (N_value + "CS" == "1CS")
            {
                if (int.Parse(T_value) >= 3)
                {
                    hc.Response.Write("save_ok.步骤3已完成");
                    hc.Response.End();
                }
            }
            else
            {
                hc.Response.Write("请从步骤1开始。");
                hc.Response.End();
            }
        }
        else
        {
            hc.Response.Write("非法入侵！");
            hc.Response.End();
        }

        // Only entries that sat inside a subfolder need relinking; old_pnd '0' marks entries
        // directly in the user's top folder.
        string sql = "select top 100 id,old_id,parent_node,old_pnd from mis_netdisk_personal where old_id is not null and old_pnd <>'0' and master='" + username + "' and (convert_state='0' or convert_state is null)";

        DataTable dtp = connf.GetDataSet(sql, "dta").Tables["dta"];

        int deal_number = dtp.Rows.Count;

        if (dtp != null && dtp.Rows.Count > 0)
        {
            for (int i = 0; i < dtp.Rows.Count; i++)
            {
                string id = dtp.Rows[i]["id"].ToString();
                // Finds the new id of the former parent folder, e.g. an entry with old_pnd 3 gets
                // the id of the row whose old_id is 3.
                string sql_select_parent = "select id from mis_netdisk_personal where old_id ='" + dtp.Rows[i]["old_pnd"].ToString() + "' and master='" + username + "'";
                DataTable dtb = connf.GetDataSet(sql_select_parent, "dtb").Tables["dtb"];
                // When no parent row is found, the entry is left unchanged and keeps its
                // unconverted state.
                if (dtb != null && dtb.Rows.Count > 0)
                {
                    string parent = dtb.Rows[0]["id"].ToString();
                    string sql_update = "update mis_netdisk_personal set parent_node='" + parent + "',convert_state='1' where id='" + id + "';";
                    connf.ExecSQL(sql_update);
                }
            }
        }
        // As in step 2, a batch under 100 rows ends the step and moves on to step 4.
        if (deal_number < 100)
        {
            connf.ExecSQL("update all_personal_value set T_value='3' where info_code='N100425' and username='" + username + "'");

            hc.Response.Write("<script type=\"text/javascript\">");
            // The progress counter is set to the full total, since step 4 runs as a single
            // request.
            hc.Response.Write("window.parent.document.getElementById('show_process').innerHTML=window.parent.document.getElementById('total_num').innerHTML;");
            hc.Response.Write("window.parent.document.getElementById('deal_text').innerHTML='正在迁移（4 / 4）';");
            hc.Response.Write("location.href='" + redirectUrl + "&step=4';");
            hc.Response.Write("</script>");

        }
        else
        {
            hc.Response.Write("<script type=\"text/javascript\">");
            hc.Response.Write("var last_process=Number(window.parent.document.getElementById('show_process').innerHTML);");
            hc.Response.Write("window.parent.document.getElementById('show_process').innerHTML=last_process+100;");
            hc.Response.Write("location.href='" + redirectUrl + "&step=3';");
            hc.Response.Write("</script>");
        }

        hc.Response.Write("<br>save_ok");
    }

    /// <summary>
    /// 多次转移文件后，完成整个转移迁移
    /// </summary>
    private void step4()
    {
        //连接数据库
        connf = new DbConn();

        //进度验证
        string sql_state = "select id,N_value,T_value from all_personal_value where info_code='N100425' and username='" + username + "'";
        DataTable data_state = connf.GetDataSet(sql_state, "dto").Tables["dto"];
        if (data_state != null && data_state.Rows.Count > 0)
        {
            string N_value = data_state.Rows[0]["N_value"].ToString();
            string T_value = data_state.Rows[0]["T_value"].ToString() + "CS" == "CS" ? "0" : data_state.Rows[0]["T_value"].ToString();
            string id_value = data_state.Rows[0]["id"].ToString();

            //如果现在正进行迁移步骤4，测查上次迁移是否完成
            if (N_value + "CS" == "1CS")
            {
                if (int.Parse(T_value) >= 4)
                {
                    hc.Response.Write("save_ok.步骤4已完成");
                    hc.Response.End();
                }
            }
            else
            {
                hc.Response.Write("请从步骤1开始。");
                hc.Response.End();
            }
        }
        else
        {
            hc.Response.Write("非法入侵！");
            hc.Response.End();
        }

        // Unlike the earlier steps this query is not batched; every nested row is handled in this
        // one request.
        string sql = "select id,parent_node from mis_netdisk_personal where old_id is not null and old_pnd <>'0' and master='" + username + "'";
        DataTable dta = connf.GetDataSet(sql, "dta").Tables["dta"];
        if (dta != null && dta.Rows.Count > 0)
        {
            string new_sql = "";
            for (int n = 0; n < dta.Rows.Count; n++)
            {
                string row_id = dta.Rows[n]["id"].ToString();
                // The path is built from the entry's parent, so the entry's own id is not part of
                // its file_node_path.
                string row_parent = dta.Rows[n]["parent_node"].ToString();
                string node_path = "";

                //检查是否此文件夹是否存在。若不存在，则连同文件一并删除
                try
                {
                    // getAllPath throws when the parent chain exceeds the recursion limit of its
                    // query; such rows are skipped and keep an empty file_node_path.
                    node_path = getAllPath(row_parent);
                }
                catch (Exception)
                {
                    continue;
                }
                // An empty path means the parent id matched no row, so nothing is updated for this
                // entry.
                if (node_path != "")
                {
                    new_sql = new_sql + "update mis_netdisk_personal set file_node_path='" + node_path + "' where id='" + row_id + "';";
                }
            }

            // All path updates go to the database as one batch.
            connf.ExecSQL(new_sql);
        }

        // Records the last step as finished, so a later request for step 4 ends at the progress
        // check.
        connf.ExecSQL("update all_personal_value set T_value='4' where info_code='N100425' and username='" + username + "'");

        hc.Response.Write("<br>save_ok");
        hc.Response.Write("<script type=\"text/javascript\">");
        hc.Response.Write("window.parent.document.getElementById('hidden_iframe').src = '/mis/function/blank.asp';");
        hc.Response.Write("window.parent.document.getElementById('show_diloging').style.display = 'none';");
        // Reloading the parent page shows the migrated netdisk.
        hc.Response.Write("window.parent.document.location.reload();");
        hc.Response.Write("</script>");
    }


    /// <summary>
    /// Walks a folder depth-first: its files are numbered first, then each subfolder is numbered
    /// and walked before its next sibling. Example: a.txt, b.txt, folder X holding c.txt, then
    /// folder Y give a=1, b=2, X=3, c=4, Y=5, with parents 0, 0, 0, 3, 0.
    /// </summary>
    private void WalkDirectoryTree(System.IO.DirectoryInfo root)
    {
        System.IO.FileInfo[] files = null;
        System.IO.DirectoryInfo[] subDirs = null;

        // First, process all the files directly under this folder
        try
        {
            // Access and missing-folder errors leave files null, and the whole folder then adds no
            // rows.
            files = root.GetFiles("*.*");
        }
        catch (UnauthorizedAccessException)
        {
        }

        catch (System.IO.DirectoryNotFoundException)
        {
        }

        if (files != null)
        {
            //文件夹作为虚拟树需要用到的
            int tagger = file_count;

            foreach (System.IO.FileInfo fi in files)
            {
                DateTime myDate = System.DateTime.Now;
                string form_file_date_flag = myDate.ToString("yyyyMMddHHmmss");

                // Each file gets a fresh visit code made of the timestamp and a generated id; step
                // 2 reuses it for the read.ashx link.
                visitcode = form_file_date_flag + GenerateStringID();
                uploadlog_code = inputor + GenerateStringID();
                MD5_value = GenerateStringID();

                file_name = fi.Name;
                file_size = fi.Length.ToString();

                int dot_index = file_name.LastIndexOf('.');
                file_ext = dot_index >= 0 ? file_name.Substring(dot_index).ToLower() : "";
                pathvir = "/mis/uploader/read.ashx?c=" + visitcode;
                file_hash_name = form_file_date_flag + GenerateUniqueText(8) + file_ext;
                // Stored as input_time of the convert-list row in yyyy-MM-dd HH:mm:ss form.
                file_create_time = fi.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");

                // Incrementing before use starts numbering at 1 and keeps 0 free for the top
                // folder.
                file_count++;
                file_id = file_count.ToString();
                file_physical_path = fi.FullName;
                parent_node = tagger.ToString();
                file_type = "1";
                inputor = username;

                newsql += addRowConvertList();
            }

            // Now find all the subdirectories under this directory.
            subDirs = root.GetDirectories();

            foreach (System.IO.DirectoryInfo dirInfo in subDirs)
            {
                // Folders carry no file data, so the per-file fields are cleared to keep values
                // from the previous file out of this row.
                visitcode = "";
                uploadlog_code = "";
                MD5_value = "";

                file_name = dirInfo.Name;
                file_size = "";
                file_ext = "";
                pathvir = "";
                file_hash_name = "";

                file_count++;
                file_id = file_count.ToString();
                file_physical_path = dirInfo.FullName;
                parent_node = tagger.ToString();
                file_type = "0";
                file_create_time = dirInfo.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                inputor = username;
                // Resursive call for each subdirectory.
                newsql += addRowConvertList();
                // The child call runs after this folder's row is queued and file_count holds its
                // number, which the child reads as tagger.
                WalkDirectoryTree(dirInfo);
            }
        }
    }

    /// <summary>
    /// Copies a source file into /files/attmgn/&lt;current year&gt;/oldnetdisk_personal/ under the
    /// given name, overwriting any file with that name; checkPath creates the folder first when
    /// needed.
    /// </summary>
    private void CopyFile(string src_physical_path, string saveAsFilename)
    {
        DateTime myDate = System.DateTime.Now;
        string form_file_date_string = "/files/attmgn/";
        form_file_date_string = form_file_date_string + myDate.Year.ToString() + "/";
        form_file_date_string = form_file_date_string + "oldnetdisk_personal/";
        string file_date_string = checkPath(form_file_date_string);

        string dirpath = file_date_string.TrimStart('/').Replace("/", "\\");
        string iDir = hc.Server.MapPath("~") + dirpath;

        string oldDir = src_physical_path;
        System.IO.File.Copy(oldDir, iDir + saveAsFilename, true);
    }

    private void moveFile()
    {
        DateTime myDate = System.DateTime.Now;
        string form_file_date_string = "/files/attmgn/";
        form_file_date_string = form_file_date_string + myDate.Year.ToString() + "/";
        form_file_date_string = form_file_date_string + "oldnetdisk_personal/";
        string file_date_string = checkPath(form_file_date_string);

        string dirpath = file_date_string.TrimStart('/').Replace("/", "\\");
        string iDir = hc.Server.MapPath("~") + dirpath;

        pathphy = iDir + file_hash_name;
        string oldDir = file_physical_path;
        System.IO.File.Copy(oldDir, pathphy, true);
    }

    private string addDbRowPersonal()
    {
        string insert_file_fileinf = "insert into mis_uploader_fileinf(file_name,file_hash_name,file_ext,file_size,file_virtual_path,file_physical_path,MD5,visitcode,inputor,exist_knowledge,exist_netdisk_company,exist_netdisk_personal,exist_email,exist_other)values('"
    + SqlText(file_name) + "','" + SqlText(file_hash_name) + "','" + SqlText(file_ext) + "','"
    + file_size + "','"
    + pathvir + "','"
    + SqlText(pathphy) + "','"
    + MD5_value + "','"
    + visitcode + "','"
    + inputor + "','0','0','1','0','0');";

        string insert_row = "insert into mis_netdisk_personal(file_name,file_type,file_node_path,parent_node,master,fileinf_visitcode,uploadlog_code,old_id,old_pnd)values('"
    + SqlText(file_name) + "','"
    + file_type + "','"
    + file_node_path + "','','"
    + inputor + "','"
    + visitcode + "','"
    + uploadlog_code + "','"
    + file_id + "','"
    + parent_node + "');";

        string insert_file_filelog = "insert into mis_uploader_filelog(file_name,fileinf_visitcode,link_username,filepath,uploadlog_code,user_ip)values('"
        + SqlText(file_name) + "','" + visitcode + "','" + inputor + "','netdisk_personal','" + uploadlog_code + "','');";

        insert_file_filelog = "";

        //文件类型为文件夹，或文件未复制时不写文件信息
        if (file_type + "CS" == "0CS" || pathphy + "CS" == "CS")
        {
            insert_file_fileinf = "";
        }

        return insert_file_fileinf + insert_row + insert_file_filelog;
    }

    /// <summary>
    /// Builds one convert-list insert from the current entry fields. file_id becomes old_id,
    /// parent_node becomes old_pnd, and convert_state starts at '0' so step 2 selects the row. Only
    /// the name and the physical path are quote-escaped.
    /// </summary>
    private string addRowConvertList()
    {
        string insert_row = "insert into mis_netdisk_personal_convertlist(file_name,file_size,file_type,file_physical_path,master,fileinf_visitcode,uploadlog_code,old_id,old_pnd,convert_state,input_time)values('"
    + SqlText(file_name) + "','"
    + file_size + "','"
    + file_type + "','"
    + SqlText(file_physical_path) + "','"
    + inputor + "','"
    + visitcode + "','"
    + uploadlog_code + "','"
    + file_id + "','"
    + parent_node + "','0"
    + "','" + file_create_time + "');";

        return insert_row;
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. it's.txt becomes
    /// it''s.txt; null becomes an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    private void resetParentNode()
    {
        string sql = "select id,old_id,parent_node,old_pnd from mis_netdisk_personal where old_id is not null and old_pnd <>'0' and master='" + username + "'";
        DataTable dt = connf.GetDataSet(sql, "dta").Tables["dta"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string new_sql = "";
            for (int n = 0; n < dt.Rows.Count; n++)
            {
                string id = dt.Rows[n]["id"].ToString();
                string sql_select_parent = "select id from mis_netdisk_personal where old_id ='" + dt.Rows[n]["old_pnd"].ToString() + "' and master='" + username + "'";
                DataTable dtb = connf.GetDataSet(sql_select_parent, "dtb").Tables["dtb"];
                if (dtb != null && dtb.Rows.Count > 0)
                {
                    string parent = dtb.Rows[0]["id"].ToString();
                    string sql_update = new_sql + "update mis_netdisk_personal set parent_node='" + parent + "' where id='" + id + "';";
                    new_sql = sql_update;
                }
            }

            connf.ExecSQL(new_sql);
        }
    }

    private void resetFileNodePath()
    {
        string sql = "select id,parent_node from mis_netdisk_personal where old_id is not null and old_pnd <>'0' and master='" + username + "'";
        DataTable dt = connf.GetDataSet(sql, "dta").Tables["dta"];
        if (dt != null && dt.Rows.Count > 0)
        {
            string new_sql = "";
            for (int n = 0; n < dt.Rows.Count; n++)
            {
                string id = dt.Rows[n]["id"].ToString();
                string parent_node = dt.Rows[n]["parent_node"].ToString();
                string file_node_path = "";

                //检查是否此文件夹是否存在。若不存在，则连同文件一并删除
                try
                {
                    file_node_path = getAllPath(parent_node);
                }
                catch (Exception)
                {
                    continue;
                }
                if (file_node_path + "CS" != "CS")
                {
                    string sql_update = new_sql + "update mis_netdisk_personal set file_node_path='" + file_node_path + "' where id='" + id + "';";
                    new_sql = sql_update;
                }
            }

            connf.ExecSQL(new_sql);
        }
    }

    private string getAllPath(string id)
    {
        string path = "";

        // Recursive query from the given row up through parent_node links; lvl counts levels above
        // the start, and option(maxrecursion 6) makes SQL Server raise an error for deeper chains,
        // which callers catch.
        string sql = "with CTE as (select id,parent_node,0 as lvl from mis_netdisk_personal where id='" + id + "' union all select G.id,G.parent_node,CTE.lvl+1 from CTE inner join mis_netdisk_personal as G on CTE.parent_node=G.id)select parent_node from CTE order by lvl desc option(maxrecursion 6)";

        DataTable dtp = connf.GetDataSet(sql, "dtp").Tables["dtp"];

        if (dtp != null && dtp.Rows.Count > 0)
        {
            for (int n = 0; n < dtp.Rows.Count; n++)
            {
                // Rows come highest ancestor first and each adds its parent_node, so the topmost
                // value leads the path.
                path = path + "/" + dtp.Rows[n]["parent_node"].ToString();
            }

            // Example: 5 has parent 3 and 3 has parent 0, with no row of id 0; the query yields 0
            // then 3, giving /0/3, then /0/3/5, trimmed to 0/3/5. An id with no row returns an
            // empty string.
            path = path + "/" + id;
            path = path.Trim('/');
        }

        return path;
    }
    /// <summary>
    /// Ensures the physical folder for a site-relative path exists, then returns the path without
    /// its leading slash and still with forward slashes. Callers turn the slashes into backslashes
    /// and prefix the app root themselves.
    /// </summary>
    private string checkPath(string path)
    {
        string file_date_string = "";
        string dirpath = path.TrimStart('/');
        string dirall = hc.Server.MapPath("~") + dirpath.Replace("/", "\\");
        if (!System.IO.Directory.Exists(dirall))//如果不存在就创建file文件夹
        {
            System.IO.Directory.CreateDirectory(dirall);
        }
        file_date_string = dirpath;
        return file_date_string;
    }

    /// <summary>
    /// Returning false gives each request a new handler instance, so newsql, file_count and the
    /// entry fields start empty every time.
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// 获取一个唯一ID串
    /// </summary>
    /// <returns></returns>
    private string GenerateStringID()
    {
        // Multiplies (byte + 1) over the 16 GUID bytes in a long, which wraps around in the
        // default unchecked context. It then subtracts the current tick count and formats the
        // result as lower-case hex; a negative result prints as its 16-digit two's-complement
        // form.
        long i = 1;
        Guid temp = Guid.NewGuid();
        foreach (byte b in temp.ToByteArray())
            i *= (b + 1);
        return string.Format("{0:x}", i - DateTime.Now.Ticks);
    }

    /// <summary>
    /// 生成指定长度的唯一字符串
    /// </summary>
    /// <param name="num">长度</param>
    /// <returns>唯一字符串</returns>
    public static string GenerateUniqueText(int num)
    {
        // Each character combines byte i with byte num + i of a new GUID, so num may be at most 8
        // before the index leaves the 16-byte array.
        string result = string.Empty;
        string code = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        char[] chr = new char[num];
        Guid guid = Guid.NewGuid();
        byte[] articleByte = guid.ToByteArray();

        for (int i = 0; i < num; i++)
        {
            // The sum modulo 35 picks among the first 35 characters of code, e.g. bytes 200 and
            // 100 sum to 300, 300 % 35 = 20, which selects K.
            chr[i] = code[(articleByte[i] + articleByte[num + i]) % 35];
        }
        foreach (var t in chr)
        {
            result += t;
        }

        return result;
    }
}
