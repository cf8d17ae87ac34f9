/*
 * Finds entries picked more than once in a work-arrangement submission. When the request has
 * send=yes, it rewrites the comma-separated user, department and position selections. It then
 * walks the user, department and position rows read through DbConn and records the display name of
 * each one whose id appears twice or more. check_appear_count does the counting and depends on the
 * rewriting done first in Page_Load.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using DbConnNameSpace;
using UserEfficacyNameSpace;
using System.Linq;
using Microsoft.Win32;

public partial class MIS_hr_emp_work_arrange_verify : System.Web.UI.Page
{
    /// <summary>
    /// Raw request values, stored in protected fields so the page markup can read them.
    /// </summary>
    protected string verify = "";
    protected string verify_date = "";
    protected string send = "";
    protected string sd = "";
    protected string ed = "";
    protected string fn = "";
    protected string vd = "";
    protected string nm = "";

    /// <summary>
    /// Display names of repeated selections, filled only when send is "yes".
    /// </summary>
    protected List<string> user_over1_list = new List<string>();
    protected List<string> deptlike_over1_list = new List<string>();
    protected List<string> deptonly_over1_list = new List<string>();
    protected List<string> pscode_over1_list = new List<string>();
    protected List<string> not_appear_list = new List<string>();
    protected List<string> not_appear_name_list = new List<string>();

    protected void Page_Load(object sender, EventArgs e)
    {
        UserEfficacy ue = new UserEfficacy();
        ue.GetUserEfficacy();

        send = Request["send"];
        sd = Request["sd"];
        ed = Request["ed"];
        fn = Request["fn"];
        vd = Request["vd"];
        nm = Request["nm"];
        if(send=="yes")
        {
            int appear_count = 0;

            string worker = Request["worker"];
            // A non-empty value has every ASCII comma turned into a full-width comma, plus one
            // added at each end. This puts each id between separators, so "12,112" becomes
            // "，12，112，" and a search for "，12，" cannot match inside 112. Null or empty values are
            // left as they are.
            if (worker + "CS" != "CS") { worker = "，" + worker.Replace(",", "，") + "，"; }
            string dept_like = Request["dept_like"];
            if (dept_like + "CS" != "CS") { dept_like = "，" + dept_like.Replace(",", "，") + "，"; }
            string dept_only = Request["dept_only"];
            if (dept_only + "CS" != "CS") { dept_only = "，" + dept_only.Replace(",", "，") + "，"; }
            string position_code = Request["position_code"];
            if (position_code + "CS" != "CS") { position_code = "，" + position_code.Replace(",", "，") + "，"; }
            string nowork = Request["nowork"];
            if (nowork + "CS" != "CS") { nowork = "，" + nowork.Replace(",", "，") + "，"; }

            /***整理人员***/
            DbConn conn = new DbConn();
            string sql = "select username,name from userinf_view where forbid<>'yes' and dept_inner_id<>'100001' and dept_inner_id<>'100000'";
            DataTable dt = conn.GetDataSet(sql, "dt").Tables["dt"];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string name = dt.Rows[i]["username"].ToString();
                    string name2 = dt.Rows[i]["name"].ToString();
                    // A count above one means the same person was selected more than once.
                    appear_count = check_appear_count(worker, "，" + name + "，");
                    if (appear_count > 1)
                    {
                        user_over1_list.Add(name2);
                    }
                }
                // Distinct merges repeated display names, so two users who share a name are listed
                // once.
                user_over1_list = user_over1_list.Distinct().ToList();
            }
            /***整理人员***/

            /***整理部门***/
            sql = "select inner_id,dept from dept where dept_using=0";
            dt = conn.GetDataSet(sql, "dt").Tables["dt"];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string inner_id = dt.Rows[i]["inner_id"].ToString();
                    string dept = dt.Rows[i]["dept"].ToString();
                    /*dept_like是主部门+下属部门选择框*/
                    appear_count = check_appear_count(dept_like, "，" + inner_id + "，");
                    if (appear_count > 1)
                    {
                        deptlike_over1_list.Add(dept);
                    }
                    /*dept_only是仅主部门选择框*/
                    appear_count = check_appear_count(dept_only, "，" + inner_id + "，");
                    if (appear_count > 1)
                    {
                        deptonly_over1_list.Add(dept);
                    }
                }
                deptlike_over1_list = deptlike_over1_list.Distinct().ToList();
                deptonly_over1_list = deptonly_over1_list.Distinct().ToList();
            }
            /***整理部门***/

            /***整理岗位***/
            sql = "select inner_id,position_name from mis_position where usering=0";
            dt = conn.GetDataSet(sql, "dt").Tables["dt"];
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string inner_id = dt.Rows[i]["inner_id"].ToString();
                    string code = dt.Rows[i]["position_name"].ToString();
                    appear_count = check_appear_count(position_code, "，" + inner_id + "，");
                    if (appear_count > 1)
                    {
                        pscode_over1_list.Add(code);
                    }
                }
                pscode_over1_list = pscode_over1_list.Distinct().ToList();
            }
            /***整理岗位***/
        }
        // Read on every request, whether or not the duplicate check ran.
        verify = Request["verify"];
        verify_date = Request["verify_date"];
    }

    /// <summary>
    /// Counts occurrences of findstr and lets neighbouring matches share a separator, because after
    /// each hit it moves on by one less than the pattern length. For "，a，a，" and "，a，" the hits are
    /// at 0 and 2, which gives 2.
    /// </summary>
    private int check_appear_count(string oldstr, string findstr)
    {
        string parent = oldstr;
        string p = findstr;
        int i = 0;
        int l = 0;
        // The bound keeps the start index valid for IndexOf, and the assignment in the condition
        // moves i to the next hit.
        while (i <= parent.Length && (i = parent.IndexOf(p, i)) != -1)
        {
            l++;
            // Math.Max keeps the step at least one, so a pattern of one or zero characters still
            // moves forward and the loop ends.
            i = i + Math.Max(p.Length - 1, 1);
        }
        return l;
    }

    /// <summary>
    /// Counts non-overlapping occurrences by skipping the whole match. Adjacent entries that share
    /// a separator therefore count once: "，a，a，" searched for "，a，" gives 1, because the search
    /// restarts at index 3 where only "a，" remains.
    /// </summary>
    private int check_deptlike_appear_count(string oldstr, string findstr)
    {
        string parent = oldstr;
        string p = findstr;
        int i = 0;
        int l = 0;
        while ((i = parent.IndexOf(p, i)) != -1)
        {
            l++;
            i = i + p.Length;
        }
        return l;
    }
}
