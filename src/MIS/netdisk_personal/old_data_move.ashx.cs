/*
 * Copies a signed-in user's old personal netdisk folder tree under files/webfile into the
 * attachment store and records each file and folder in the personal-netdisk tables, once per user.
 * ProcessRequest checks the request and a per-user import flag. WalkDirectoryTree then recurses
 * depth-first, giving every entry a sequence number and its parent's number, copying files through
 * moveFile and appending INSERT text from addDbRowPersonal to one batch. After the batch runs,
 * resetParentNode turns those sequence numbers into database ids and resetFileNodePath stores each
 * row's ancestor path using getAllPath. Per-entry values travel through shared instance fields, so
 * each field must be set before moveFile and addDbRowPersonal read it.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.IO;

public class netdisk_personal_old_data_move : IHttpHandler {

    protected HttpContext hc;
    protected DbConnNameSpace.DbConn connf;

    protected string username = "";
    protected string file_name;
    protected string file_physical_path;
    protected string file_size;
    protected string file_type;
    protected string parent_node;
    protected string file_node_path;
    protected string file_id;
    protected string inputor;
    protected string visitcode;
    protected string uploadlog_code;
    protected string file_ext;
    protected string file_hash_name;
    protected string pathphy;
    protected string pathvir;
    protected string MD5_value;
    /// <summary>
    /// Holds every INSERT statement built during the walk. It is executed as one batch, and only
    /// after the whole tree was walked without an exception.
    /// </summary>
    protected string newsql = "";

    /// <summary>
    /// Running sequence number shared across the recursion. Each file or folder row takes the next
    /// value as old_id, and a folder's value becomes the old_pnd of its children; 0 stands for the
    /// root folder.
    /// </summary>
    protected int file_count = 0;

    protected List<string> list_id = new List<string>();
    protected List<string> list_phypath = new List<string>();
    protected List<string> list_pid = new List<string>();

    public void ProcessRequest(HttpContext context) {
        hc = context;

        #region 用户名验证
        username = Common.FilterWord(Common.GetCookie("oabusyusername"));
        // HttpResponse.End throws ThreadAbortException, so each of these checks stops the rest of
        // the method.
        if (hc.Request["username"] == "") {
            hc.Response.End();
        }
        #endregion

        if (hc.Request["move"]+"" != "yes") {
            hc.Response.End();
        }

        if (username == "") {
            hc.Response.End();
        }

        // The user folder must resolve inside files\webfile\ and be strictly deeper than it. A
        // username of ".." resolves above the base and ends the request, while "a/b" becomes the
        // subfolder a\b.
        string baseDir = Path.GetFullPath(hc.Server.MapPath("~") + "files\\webfile\\");
        string userDir = Path.GetFullPath(baseDir + username.Replace("/", "\\"));
        if (!userDir.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || userDir.TrimEnd('\\').Length <= baseDir.TrimEnd('\\').Length) {
            hc.Response.End();
        }

        connf = new DbConnNameSpace.DbConn();

        // The N100425 value works as a once-per-user flag. '1' answers already_import; otherwise
        // the flag is set to '1' before any work, so a repeated request during or after the import
        // is refused.
        string searchifmove = "select id,N_value from all_personal_value where info_code='N100425' and username='" + SqlText(username) + "'";
        DataTable dt_ifmove = connf.GetDataSet(searchifmove, "dto").Tables["dto"];
        if (dt_ifmove != null && dt_ifmove.Rows.Count > 0) {
            string value_ifmove = dt_ifmove.Rows[0]["N_value"].ToString();
            string value_id = dt_ifmove.Rows[0]["id"].ToString();
            if (value_ifmove +"" =="1") {
                context.Response.Write("already_import");
                context.Response.End();
            } else {
                string updatesql = "update all_personal_value set N_value='1' where id='" + value_id + "'";
                connf.ExecSQL(updatesql);
            }
        } else {
            string insertsql = "insert into all_personal_value(N_value,username,info_code)values('1','" + SqlText(username) + "','N100425')";
            connf.ExecSQL(insertsql);
        }

        // Maps the same folder that userDir was checked against, as the root of the walk.
        string tempPath = "/files/webfile/" + username;
        string realPath = tempPath;//获取想要打开的文件夹的物理路径

        realPath = realPath.TrimStart('/').Replace("/", "\\");
        realPath = hc.Server.MapPath("~") + realPath;
        DirectoryInfo root = new DirectoryInfo(realPath);

        // An exception from the walk, such as a failed copy or GetDirectories on an unreadable
        // subfolder, puts the flag back to '0' so the import can be requested again, then
        // rethrows. In that case newsql is never executed.
        try {
            WalkDirectoryTree(root);
        } catch (Exception) {
            connf.ExecSQL("update all_personal_value set N_value='0' where info_code='N100425' and username=@username", new string[,] { { "username", username } });
            throw;
        }

        // Nothing is written when the folder held no entries. Parent links must be resolved before
        // node paths, because resetFileNodePath reads the parent_node ids that resetParentNode
        // stores.
        if (newsql != "") {
            connf.ExecSQL(newsql);
            resetParentNode();
            resetFileNodePath();
            hc.Response.Write("<br>save_ok");
        }
    }

    /// <summary>
    /// Walks one folder: its files first, then each subfolder gets its own row followed by a
    /// recursive walk into it. On entry file_count equals the number given to this folder (0 for
    /// the root), so that value becomes the parent of every child. Example: a root with files a and
    /// b and folder S holding c gives a=1, b=2 and S=3 under 0, and c=4 under 3.
    /// </summary>
    void WalkDirectoryTree(System.IO.DirectoryInfo root) {
        System.IO.FileInfo[] files = null;
        System.IO.DirectoryInfo[] subDirs = null;

        // An unreadable or vanished folder leaves files null, which skips both its files and its
        // subfolders.
        try {
            files = root.GetFiles("*.*");
        }
        catch (UnauthorizedAccessException) {
        }
        catch (System.IO.DirectoryNotFoundException) {
        }

        if (files != null) {
            int parent_node_count = file_count;
            foreach (System.IO.FileInfo fi in files) {
                string nowtime = DateTime.Now.ToString("yyyyMMddhhmmss");
                // visitcode links the fileinf row to the netdisk row and forms the read.ashx link.
                visitcode = nowtime + GenerateStringID();
                uploadlog_code = inputor + GenerateStringID();
                MD5_value = GenerateStringID();
                file_name = fi.Name;
                file_size = fi.Length.ToString();
                int dot_index = file_name.LastIndexOf('.');
                // The extension keeps its dot and is lowercased: "Report.PDF" gives ".pdf", and a
                // name without a dot gives "".
                file_ext = dot_index >= 0 ? file_name.Substring(dot_index).ToLower() : "";
                pathvir = "/mis/uploader/read.ashx?c=" + visitcode;
                // Stored name is the timestamp, eight generated characters and the extension.
                file_hash_name = nowtime + GenerateUniqueText(8) + file_ext;
                file_count++;
                file_id = file_count + "";
                file_physical_path = fi.FullName;

                parent_node = parent_node_count + "";
                file_type = "1";
                inputor = username;
                // moveFile reads file_hash_name and file_physical_path and sets pathphy, so it
                // must come after those assignments and before addDbRowPersonal.
                moveFile();

                newsql += addDbRowPersonal();
            }

            // Now find all the subdirectories under this directory.
            subDirs = root.GetDirectories();

            // Folder rows clear the file-only fields. pathphy is not cleared here, which is why
            // addDbRowPersonal also checks file_type.
            foreach (System.IO.DirectoryInfo dirInfo in subDirs) {
                visitcode = "";
                uploadlog_code = "";
                MD5_value = "";
                file_name = dirInfo.Name;
                file_size = "";
                file_ext = "";
                pathvir = "";
                file_hash_name = "";
                file_count++;
                file_id = file_count + "";
                file_physical_path = dirInfo.FullName;

                parent_node = parent_node_count + "";
                file_type = "0";
                inputor = username;
                newsql += addDbRowPersonal();
                // Recursion follows the row, so file_count at the start of the inner walk equals
                // this folder's number.
                WalkDirectoryTree(dirInfo);
            }
        }
    }

    /// <summary>
    /// Copies the current file into files/attmgn/&lt;year&gt;/oldnetdisk_personal/ under its hash
    /// name, overwriting any file with the same name. The source stays in place, and pathphy
    /// records the destination.
    /// </summary>
    private void moveFile() {
        DateTime now = DateTime.Now;
        string tempPath = "/files/attmgn/";

        tempPath = tempPath + now.Year.ToString() + "/";
        tempPath += "oldnetdisk_personal/";
        string pathvirdir = checkPath(tempPath);

        string realPath = hc.Server.MapPath("~") + pathvirdir.TrimStart('/').Replace("/", "\\");
        pathphy = realPath + file_hash_name;

        string oldpath = file_physical_path;

        File.Copy(oldpath, pathphy, true); 
    }

    /// <summary>
    /// Builds the INSERT text for the current entry from the shared fields. The netdisk row gets an
    /// empty parent_node plus the old_id and old_pnd sequence numbers, which resetParentNode later
    /// turns into real ids. The file-log statement is built and then blanked, and the fileinf row
    /// is dropped for folders or when no destination path exists, so a folder yields only the
    /// netdisk insert.
    /// </summary>
    private string addDbRowPersonal() {
        string save_attach = "insert into mis_uploader_fileinf(file_name,file_hash_name,file_ext,file_size,file_virtual_path,file_physical_path,MD5,visitcode,inputor,exist_knowledge,exist_netdisk_company,exist_netdisk_personal,exist_email,exist_other)values('"
            + SqlText(file_name) + "','" + SqlText(file_hash_name) + "','" + SqlText(file_ext) + "','" + file_size + "','" + pathvir + "','" + SqlText(pathphy) + "','" + MD5_value + "','" + visitcode + "','" + SqlText(inputor) + "','0','0','1','0','0');";


        string save_netdisk = "insert into mis_netdisk_personal(file_name,file_type,file_node_path,parent_node,master,fileinf_visitcode,uploadlog_code,old_id,old_pnd)values('"
            + SqlText(file_name) + "','" + file_type + "','" + SqlText(file_node_path) + "','" + "','" + SqlText(inputor) + "','" + visitcode + "','" + SqlText(uploadlog_code) + "','" + file_id + "','" + parent_node + "');";

        string save_attlog = "insert into mis_uploader_filelog(file_name,fileinf_visitcode,link_username,filepath,uploadlog_code,user_ip)values('"
            + SqlText(file_name) + "','" + visitcode + "','" + SqlText(inputor) + "','netdisk_personal','" + SqlText(uploadlog_code) + "','');";

        save_attlog = "";
        if (file_type + "" == "0" || pathphy + "" == "") {
            save_attach = "";
        }
        return save_attach + save_netdisk + save_attlog;
    }

    /// <summary>
    /// For each imported row of this user that is not top level (old_pnd '0'), finds the row whose
    /// old_id equals its old_pnd and stores that row's id as parent_node. It runs one query per
    /// row, then all updates in one batch. Top-level rows keep the parent_node they were inserted
    /// with.
    /// </summary>
    private void resetParentNode() {
        string selsql = "select id,old_id,parent_node,old_pnd from mis_netdisk_personal where old_id is not null and old_pnd <>'0' and master='" + SqlText(username) + "'";
        DataTable dt_info = connf.GetDataSet(selsql, "dta").Tables["dta"];
        if (dt_info != null && dt_info.Rows.Count > 0) {
            string updatesql = "";
            for (int nn = 0; nn < dt_info.Rows.Count; nn++) {
                string thisid = dt_info.Rows[nn]["id"].ToString();
                string newselsql = "select id from mis_netdisk_personal where old_id ='" + SqlText(dt_info.Rows[nn]["old_pnd"].ToString()) + "' and master='" + SqlText(username) + "'";
                DataTable dt_newinfo = connf.GetDataSet(newselsql, "dtb").Tables["dtb"];
                if (dt_newinfo != null && dt_newinfo.Rows.Count > 0) {
                    string parentid = dt_newinfo.Rows[0]["id"].ToString();
                    updatesql += "update mis_netdisk_personal set parent_node='" + parentid + "' where id='" + thisid + "';";
                }
            }
            connf.ExecSQL(updatesql);
        }
    }

    /// <summary>
    /// Stores, for each non-top-level imported row, the slash path that getAllPath builds from its
    /// parent. A row whose lookup throws, such as a chain deeper than the CTE limit, is skipped,
    /// and an empty result also leaves the row unchanged.
    /// </summary>
    private void resetFileNodePath() {
        string selsql = "select id,parent_node from mis_netdisk_personal where old_id is not null and old_pnd <>'0' and master='" + SqlText(username) + "'";
        DataTable dt_info = connf.GetDataSet(selsql, "dta").Tables["dta"];
        if (dt_info != null && dt_info.Rows.Count > 0) {
            string updatesql = "";
            for (int nn = 0; nn < dt_info.Rows.Count; nn++) {
                string thisid = dt_info.Rows[nn]["id"].ToString();
                string thisparentid = dt_info.Rows[nn]["parent_node"].ToString();
                string nodepath = "";
                try {
                    nodepath = getAllPath(thisparentid);
                } catch (Exception) {
                    continue;
                }

                if (nodepath != "") {
                    updatesql += "update mis_netdisk_personal set file_node_path='" + nodepath + "' where id='" + thisid + "';";
                }
            }
            connf.ExecSQL(updatesql);
        }
    }

    /// <summary>
    /// Climbs from id through parent_node links with a recursive CTE, where lvl 0 is id itself. It
    /// lists each level's parent_node from the top down, then appends id. With top-level A, B under
    /// A and C under B, calling with C gives A's own parent value, then A, B and C, slash-joined
    /// with the outer slashes trimmed. More than six recursion steps makes SQL Server raise an
    /// error, which resetFileNodePath catches.
    /// </summary>
    private string getAllPath(string id) {
        string allpath = "";
        string selsql = "with CTE as (select id,parent_node,0 as lvl from mis_netdisk_personal where id='" + SqlText(id) + "' union all select G.id,G.parent_node,CTE.lvl+1 from CTE inner join mis_netdisk_personal as G on CTE.parent_node=G.id)select parent_node from CTE order by lvl desc option(maxrecursion 6)";
        DataTable dt_info = connf.GetDataSet(selsql, "dtp").Tables["dtp"];
        if (dt_info != null && dt_info.Rows.Count > 0) {
            int xx;
            for (xx = 0; xx < dt_info.Rows.Count; xx++) {
                allpath = allpath + "/" + dt_info.Rows[xx]["parent_node"].ToString();
            }
            allpath = allpath + "/" + id;
            allpath = allpath.Trim('/');
        }

        return allpath;
    }


    /// <summary>
    /// Creates the folder, with any missing intermediate folders, under the site root when it does
    /// not exist, and returns the path without its leading slash.
    /// </summary>
    private string checkPath(string path) {
        string pathvirdir = "";
        string pathrealdir = path.TrimStart('/');
        string createpath = hc.Server.MapPath("~") + pathrealdir.Replace("/","\\");
        if (!Directory.Exists(createpath)) {
            Directory.CreateDirectory(createpath);
        }
        pathvirdir = pathrealdir;
        return pathvirdir;
    }

    /// <summary>
    /// A new instance is needed for each request because all request and entry state lives in
    /// instance fields.
    /// </summary>
    public bool IsReusable {
        get {
            return false;
        }
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal; null becomes an empty literal.
    /// </summary>
    private static string SqlText(string value) {
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Multiplies (byte+1) over the 16 bytes of a new GUID, letting the long wrap in an unchecked
    /// context. It then subtracts the current ticks and formats the result in hex, so negative
    /// values print as 16 two's-complement digits.
    /// </summary>
    private String GenerateStringID() {
        long i = 1;
        Guid myuuid = Guid.NewGuid();
        byte[] temp = myuuid.ToByteArray();
        foreach (byte b in temp) {
            i *= (b + 1);
        }
        string id = string.Format("{0:x}", i - DateTime.Now.Ticks);
        return id;
    }

    /// <summary>
    /// Picks each character from the sum of GUID bytes i and num+i modulo 35, so indexes run from 0
    /// to 34 and the last alphabet letter is never chosen. A num above 8 would read past the 16
    /// bytes and throw.
    /// </summary>
    public static string GenerateUniqueText(int num) {
        string uniqueText = string.Empty;
        string pass = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        char[] str = new char[num];
        Guid uid = Guid.NewGuid();
        byte[] temp = uid.ToByteArray();
        for (int i = 0; i < num; i++) {
            str[i] = pass[(temp[i] + temp[num + i]) % 35];
        }
        foreach (char s in str) {
            uniqueText = uniqueText + s;
        }
        return uniqueText;
    }
}
