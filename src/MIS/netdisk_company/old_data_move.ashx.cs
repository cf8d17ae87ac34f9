/*
 * Copies the records of the old shared-file table `mis_share_file` into the company netdisk
 * tables, one time only, when requested with `move=yes`. A flag row in `all_personal_value` marks
 * the migration as done before any copying starts. Each old row is loaded into the handler's
 * fields and then turned into SQL by `addDbRowCompany`. For files, the physical file is copied
 * first into a per-year folder. The batched inserts run first. Then `resetParentNode` turns old
 * parent ids into new ids, and `resetFileNodePath` builds each node's ancestor path from those
 * rewritten parents, so the two must run in that order.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Text;
using DbConnNameSpace;

public class netdisk_old_data_move2 : IHttpHandler {
protected HttpContext hc;
protected DbConn connf;
/// <summary>
/// These fields hold the state of the row being migrated. `moveFile` and `addDbRowCompany` read
/// them instead of taking parameters, so they must be set before either is called for a row.
/// </summary>
protected string file_name,file_physical_path,file_size,file_type,parent_node,file_node_path,file_id,inputor;
protected string visitcode,uploadlog_code,file_ext,file_hash_name,pathphy,pathvir,MD5_value;
protected string popedom,brower_popedom,popedom_dept_only,popedom_dept_like,popedom_level_only,popedom_level_like;
protected string popedom_position_only,popedom_position_like,popedom_user,modify_popedom_user,modify_popedom_position_name,modify_popedom_position_all_code,download_popedom_user;
    public void ProcessRequest (HttpContext context) {
        hc = context;
        //防止用户通过复制地址，url上传方式进入本页面，注册组件文件，从而绕过权限验证#

        UserEfficacyNameSpace.UserEfficacy ue = new UserEfficacyNameSpace.UserEfficacy();
        // Any positive result rejects the request with a JSON error before the database is
        // touched.
        int allow_page = ue.mbapp_GetUserEfficacy();
        if (allow_page > 0)
        {
            context.Response.Write("{\"error\":\"非法入侵！\"}");
            return;
        }
        //防止用户通过复制地址，url上传方式进入本页面，注册组件文件，从而绕过权限验证#        

        if (hc.Request["move"]+"CS" != "yesCS") { context.Response.End(); } else {
            connf = new DbConn();
            // The flag row is set to '1' before the migration runs. A second request then answers
            // `already_import`, even if the first run failed partway.
            string sql_check_move = "select N_value from all_personal_value where info_code='N100423' and username='admin'";
            DataTable dt_new_move = connf.GetDataSet(sql_check_move, "dto").Tables["dto"];
            if(dt_new_move != null && dt_new_move.Rows.Count > 0)
            {
                string N_value = dt_new_move.Rows[0]["N_value"].ToString();
                if(N_value+"CS" == "1CS")
                {
                    context.Response.Write("already_import");
                    context.Response.End();
                }
                else
                {
                    string sql_charge = "update all_personal_value set N_value='1' where info_code='N100423' and username='admin'";
                    connf.ExecSQL(sql_charge);
                }
            }
            else
            {
                string sql_charge = "insert into all_personal_value(N_value,username,info_code)values('1','admin','N100423')";
                connf.ExecSQL(sql_charge);
            }
            // Every row of the old table is read in one query, folders and files alike.
            // `document_type` '0' is handled below as a folder.
            string sql="select id,p_id,document_name,document_type,document_path,file_size,remark,popedom,brower_popedom,popedom_dept_only,popedom_dept_like,popedom_level_only,popedom_level_like,popedom_position_only,popedom_position_like,popedom_user,modify_popedom_user,modify_popedom_position_name,modify_popedom_position_all_code,download_popedom_user,inputor,input_time from mis_share_file";
            DataTable dt = connf.GetDataSet(sql, "dt").Tables["dt"];
            if (dt != null && dt.Rows.Count > 0) {

                // `dis_OK` collects log text for `C_txt`. `sql_common` accumulates statements
                // until a batch of 300 rows is reached.
                string dis_OK = "";
                string sql_common = "";
                int sq_index = 0;
                for (int i = 0; i < dt.Rows.Count; i++) {
                    file_id = dt.Rows[i]["id"].ToString();
                    file_type = dt.Rows[i]["document_type"].ToString();
                    file_name = dt.Rows[i]["document_name"].ToString();
                    parent_node = dt.Rows[i]["p_id"].ToString();
                    inputor = dt.Rows[i]["inputor"].ToString();

                    // `visitcode` links the file-info row to the netdisk row through
                    // `fileinf_visitcode`. `uploadlog_code` is the inputor name plus a generated
                    // id.
                    string datetime_save_name = DateTime.Now.ToString("yyyyMMddhhMMss");
                    visitcode = datetime_save_name + GenerateStringID();
                    uploadlog_code = inputor + GenerateStringID();
                    popedom = dt.Rows[i]["popedom"].ToString();
                    brower_popedom = dt.Rows[i]["brower_popedom"].ToString();
                    popedom_dept_only = dt.Rows[i]["popedom_dept_only"].ToString();
                    popedom_dept_like = dt.Rows[i]["popedom_dept_like"].ToString();
                    popedom_level_only = dt.Rows[i]["popedom_level_only"].ToString();
                    popedom_level_like = dt.Rows[i]["popedom_level_like"].ToString();
                    popedom_position_only = dt.Rows[i]["popedom_position_only"].ToString();
                    popedom_position_like = dt.Rows[i]["popedom_position_like"].ToString();
                    popedom_user = dt.Rows[i]["popedom_user"].ToString();
                    modify_popedom_user = dt.Rows[i]["modify_popedom_user"].ToString();
                    modify_popedom_position_name = dt.Rows[i]["modify_popedom_position_name"].ToString();
                    modify_popedom_position_all_code = dt.Rows[i]["modify_popedom_position_all_code"].ToString();
                    download_popedom_user = dt.Rows[i]["download_popedom_user"].ToString();
                    // Folders get only a netdisk row. `pathphy` is not cleared here, so it may
                    // still hold the previous file's path.
                    if (file_type+"CS" == "0CS") {
                        string new_com_shell = addDbRowCompany();
                        sql_common += new_com_shell;
                    } else {
                        // The source path is the site root plus the stored `document_path`, with
                        // its leading slash removed, followed by the document name.
                        file_physical_path = hc.Server.MapPath("~") + dt.Rows[i]["document_path"].ToString().TrimStart('/').Replace("/", "\\") + "/" + file_name;
                        file_size = dt.Rows[i]["file_size"].ToString();
                        try {
                            // For "Report.PDF" this gives ".pdf". A name with no dot makes
                            // `Substring(-1)` throw; the row is logged and skipped without
                            // counting toward the batch.
                            file_ext = file_name.Substring(file_name.LastIndexOf('.')).ToLower();
                        } catch (Exception) {
                            dis_OK += Environment.NewLine + file_name + " [get ext err]";
                            continue;
                        }
                        pathvir = "/mis/uploader/read.ashx?c=" + visitcode;
                        file_hash_name = datetime_save_name + GenerateStringID() + file_ext;
                        if (System.IO.File.Exists(file_physical_path)) {
                            // The MD5 column receives a generated id, not a digest of the file
                            // contents. A file missing on disk gets no copy and no database row.
                            MD5_value = GenerateStringID(); 
                            moveFile();
                            string new_shell = addDbRowCompany();
                            sql_common += new_shell;
                        }    
                    }
                    // The counter rises for every row that reaches here, including missing files.
                    // So a batch holds at most 300 rows' statements and may hold fewer.
                    sq_index += 1;
                    if (sq_index >= 300) {
                        int savecode = connf.ExecSQL(sql_common);
                        if (savecode == 1) {
                            dis_OK += Environment.NewLine + sql_common;
                        }                        
                        sql_common = "";
                        sq_index = 0;
                    }
                }
                // The final partial batch is run here. Its result is not checked or logged.
                if (sql_common != "") {
                    connf.ExecSQL(sql_common);
                }
                //写入txt文件#
                C_txt(dis_OK);
                // Parent links must be remapped before the node paths are built, because
                // `getAllPath` follows the new `parent_node` values.
                resetParentNode();
                resetFileNodePath();
            }
            context.Response.Write("<br>save_ok");
        }
    }

    /// <summary>
    /// Writes the log under `files/attmgn`, named by the current time, in GB2312 encoding,
    /// overwriting any file of the same name.
    /// </summary>
    private void C_txt(string str) {
        string fath = checkPath("/files/attmgn/");
        string filename = hc.Server.MapPath("~") + fath + System.DateTime.Now.ToString("yyyymmddhhmmss") + ".txt";
        StreamWriter objWriter = new StreamWriter(filename, false, System.Text.Encoding.GetEncoding("gb2312"));
        objWriter.Write(str);
        objWriter.Close(); 
    }


    /// <summary>
    /// Copies the file to `files/attmgn/&lt;year&gt;/oldnetdisk/` under its generated hash name,
    /// overwriting any existing file. `pathphy` is kept for the file-info insert.
    /// </summary>
    private void moveFile() {
        DateTime dt = DateTime.Now;
        string pathpro = "/files/attmgn/";
        pathpro = pathpro + dt.Year.ToString() + "/";
        pathpro += "oldnetdisk/";

        string pp = checkPath(pathpro);
        pathphy = hc.Server.MapPath("~")+ pp.TrimStart('/').Replace("/", "\\") + file_hash_name;
        string frompath = file_physical_path;
        System.IO.File.Copy(frompath, pathphy, true);
    }
    //写入数据库#

    private string addDbRowCompany() {
        // `parent_node` is inserted empty and `file_node_path` is never assigned here. The old id
        // and old parent go into `old_id` and `old_pnd` for the later remapping passes.
        string sql_title="",addsql="";	
        sql_title = "insert into mis_uploader_fileinf(file_name,file_hash_name,file_ext,file_size,file_virtual_path,file_physical_path,MD5,visitcode,inputor,exist_knowledge,exist_netdisk_company,exist_netdisk_personal,exist_email,exist_other)values('" + SqlText(file_name) + "','" + SqlText(file_hash_name) + "','" + SqlText(file_ext) + "','" + SqlText(file_size) + "','" + SqlText(pathvir) + "','" + SqlText(pathphy) + "','" + SqlText(MD5_value) + "','" + SqlText(visitcode) + "','" + SqlText(inputor) + "','0','1','0','0','0');";
        addsql = "insert into mis_netdisk_company(file_name,file_type,file_node_path,parent_node,inputor,fileinf_visitcode,uploadlog_code,popedom,brower_popedom,popedom_dept_only,popedom_dept_like,popedom_level_only,popedom_level_like,popedom_position_only,popedom_position_like,popedom_user,modify_popedom_user,modify_popedom_position_name,modify_popedom_position_all_code,download_popedom_user,old_id,old_pnd)values('"+SqlText(file_name)+"','"+SqlText(file_type)+"','"+SqlText(file_node_path)+"','','"+SqlText(inputor)+"','"+SqlText(visitcode)+"','"+SqlText(uploadlog_code)+"','"+SqlText(popedom)+"','"+SqlText(brower_popedom)+"','"+SqlText(popedom_dept_only)+"','"+SqlText(popedom_dept_like)+"','"+SqlText(popedom_level_only)+"','"+SqlText(popedom_level_like)+"','"+SqlText(popedom_position_only)+"','"+SqlText(popedom_position_like)+"','"+SqlText(popedom_user)+"','"+SqlText(modify_popedom_user)+"','"+SqlText(modify_popedom_position_name)+"','"+SqlText(modify_popedom_position_all_code)+"','"+SqlText(download_popedom_user)+"','"+SqlText(file_id)+"','"+SqlText(parent_node)+"');";
        // The file-info insert is dropped for folders or when no physical path is set. In that
        // case only the netdisk row is returned.
        if(file_type+"CS" == "0CS" || pathphy+"CS" == "CS"){
            sql_title = "";
        }
        return sql_title+addsql;     
    }

    /// <summary>
    /// Doubles single quotes so values stay inside their SQL string literals. Null stays null and
    /// concatenates as empty.
    /// </summary>
    private static string SqlText(string value) {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Rows with `old_pnd` '0' are skipped, so top-level items keep an empty `parent_node`. A
    /// parent whose old id was not migrated leaves the child unchanged.
    /// </summary>
    private void resetParentNode() {
        string seltop = "select id,old_id,parent_node,old_pnd from mis_netdisk_company where old_id is not null and old_pnd <>'0'";
      	DataTable dt = connf.GetDataSet(seltop, "dta").Tables["dta"];
      	if(dt != null && dt.Rows.Count > 0){
          	string sql = "";
          	for (int i = 0; i < dt.Rows.Count; i++) {
               string id = dt.Rows[i]["id"].ToString();
              // Each row runs its own lookup query, so the number of queries grows with the number
              // of rows. All updates are then sent in one batch.
              string selt = "select id from mis_netdisk_company where old_id ='"+SqlText(dt.Rows[i]["old_pnd"].ToString())+"'";
              DataTable dtt = connf.GetDataSet(selt, "dtb").Tables["dtb"];
              if(dtt != null && dtt.Rows.Count > 0){
                  string tt = dtt.Rows[0]["id"].ToString();
                  sql += "update mis_netdisk_company set parent_node='"+tt+"' where id='"+id+"';";
              }
          	}
          	connf.ExecSQL(sql);
        }
    }

    /// <summary>
    /// Builds each node's path from its parent. A node under parents 1 then 4 gets "1/4". The query
    /// lists '' then 1 for parent 4, so the path is built as "//1/4" and then trimmed.
    /// </summary>
    private void resetFileNodePath() {
        string seltop = "select id,parent_node from mis_netdisk_company where old_id is not null and old_pnd <>'0'";
      	DataTable dt = connf.GetDataSet(seltop, "dta").Tables["dta"];
      	if(dt != null && dt.Rows.Count > 0){
          	string sql = "";
          	for (int i = 0; i < dt.Rows.Count; i++) {
                string id = dt.Rows[i]["id"].ToString();
                string pid = dt.Rows[i]["parent_node"].ToString();
                string fnp = "";
                try {
                    fnp = getAllPath(pid);
                } catch (Exception) {
                    // A node whose ancestor chain cannot be resolved within the recursion limit
                    // keeps its inserted file_node_path.
                    continue;
                }
                if (fnp != "") {
                    sql += "update mis_netdisk_company set file_node_path='"+fnp+"' where id='"+id+"';";
                }
            }
          	connf.ExecSQL(sql);
        }
    }

    private string getAllPath(string id) {
        string nodepath = "";
        // The recursive query walks from this node up through parent_node links;
        // option(maxrecursion 6) makes SQL Server raise an error past six levels, which the caller
        // treats as a node whose path is left as it is.
        string sql = "with CTE as (select id,parent_node,0 as lvl from mis_netdisk_company where id='"+id+"' union all select G.id,G.parent_node,CTE.lvl+1 from CTE inner join mis_netdisk_company as G on CTE.parent_node=G.id)select parent_node from CTE order by lvl desc option(maxrecursion 6)";
      	DataTable dt = connf.GetDataSet(sql, "dtp").Tables["dtp"];
      	if(dt != null && dt.Rows.Count > 0){
            // Rows come back ordered by depth, deepest ancestor first, so the path lists ancestor
            // ids from the root down, followed by the node itself.
            for (var h = 0; h < dt.Rows.Count; h++) {
                nodepath += "/"+dt.Rows[h]["parent_node"].ToString();
            }
            nodepath += "/"+ id;
            nodepath = nodepath.Trim('/');
        }
        return nodepath;
    }
    /// <summary>
    /// Creates the folder under the site root if needed. It returns the path without its leading
    /// slash, which callers append straight to `MapPath("~")`.
    /// </summary>
    private string checkPath(string path) {
        string patsh="";
      	string pathpro = path.TrimStart('/');
      	string pathall=hc.Server.MapPath("~")+pathpro.Replace("/","\\");
    	if(!Directory.Exists(pathall)){
    		Directory.CreateDirectory(pathall);
    	}
      	patsh = pathpro;    	
    	return patsh;
    } 
    /// <summary>
    /// False means ASP.NET makes a new instance per request, which keeps the per-row fields from
    /// being shared between requests.
    /// </summary>
    public bool IsReusable {
        get {
            return false;
        }
    }



    /// <summary>
    /// Multiplies each GUID byte plus one into a long, which wraps on overflow in an unchecked
    /// context. It then subtracts the current ticks and formats the result as lowercase hex, so the
    /// result can be negative.
    /// </summary>
    private string GenerateStringID() {
        long i = 1;
        Guid mGuid = Guid.NewGuid();
        foreach (byte b in mGuid.ToByteArray())
        {
            i *= ((int)(b) + 1);
        }
        return string.Format("{0:x}", i - DateTime.Now.Ticks);
    }
}
