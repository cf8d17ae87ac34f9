// What the rest of this page, not in the repository, gave it: the connection that displaysmallworkrec uses and a
// Page_Load (neither is in the repo). Page_Load sets only what the markup reads to draw the week: the year and
// week its callers send (work_log_sub.aspx?day=0&year=..&week=..&username=..), else the current week, and the
// seven dates of that week; and the three lists of that user: subordinates by the position tree (positions
// under the user's own or assistant position, as kaoqin_other_user_list_more lists them), users who share their logs with the user and
// the user's designations (mis_workrep_forward T100025, W_value 1 and 2, as main_newmsg and work_log_reply_iframe read them).
public partial class MIS_weixin_oa_work_log_sub
{
    public DbConnNameSpace.DbConn connf = new DbConnNameSpace.DbConn();

    protected void Page_Load(object sender, System.EventArgs e)
    {
        System.DateTime now = System.DateTime.Now;
        thisyear = now.Year.ToString();
        thisweek = GetWeekOfYear(now).ToString();
        myyear = Request["year"] + "" != "" ? Request["year"] : thisyear;
        myweek = Request["week"] + "" != "" ? Request["week"] : thisweek;
        username = Request["username"] ?? "";
        // GetWeekOfYear counts weeks from Sunday, week 1 holding 1 January; the grid runs Sunday (day_7) to Saturday
        System.DateTime jan1 = new System.DateTime(int.Parse(myyear), 1, 1);
        System.DateTime sunday = jan1.AddDays(7 * (int.Parse(myweek) - 1) - (int)jan1.DayOfWeek);
        string[] d = new string[7], n = new string[7];
        for (int i = 0; i < 7; i++) { d[i] = sunday.AddDays(i).ToString("yyyy-MM-dd"); n[i] = sunday.AddDays(i).Day.ToString(); }
        myweek_day_7 = d[0]; myweek_day_1 = d[1]; myweek_day_2 = d[2]; myweek_day_3 = d[3]; myweek_day_4 = d[4]; myweek_day_5 = d[5]; myweek_day_6 = d[6];
        myweek_day_7_day = n[0]; myweek_day_1_day = n[1]; myweek_day_2_day = n[2]; myweek_day_3_day = n[3]; myweek_day_4_day = n[4]; myweek_day_5_day = n[5]; myweek_day_6_day = n[6];
        string[,] me = new string[,] { { "username", username } };
        System.Data.DataTable dt_me = connf.GetDataSet("select mis_position.position_all_code, assist_mis_position.position_all_code as assist_position_all_code from userinf left outer join mis_position on userinf.position_inner_id = mis_position.inner_id left outer join mis_position as assist_mis_position on userinf.assist_position_inner_id = assist_mis_position.inner_id where userinf.username=@username", "dt_me", me).Tables["dt_me"];
        string pos = "jalnevik2015", assist_pos = "jalnevik2015";
        if (dt_me != null && dt_me.Rows.Count > 0)
        {
            if (dt_me.Rows[0]["position_all_code"].ToString() != "") pos = dt_me.Rows[0]["position_all_code"].ToString();
            if (dt_me.Rows[0]["assist_position_all_code"].ToString() != "") assist_pos = dt_me.Rows[0]["assist_position_all_code"].ToString();
        }
        dt_out = connf.GetDataSet("select userinf.username, userinf.name from userinf left outer join mis_position on userinf.position_inner_id = mis_position.inner_id where userinf.userdept<>'离职员工组' and (mis_position.position_all_code like @pos or mis_position.position_all_code like @assist_pos) order by mis_position.position_all_code", "dt_out", new string[,] { { "pos", pos + "_%" }, { "assist_pos", assist_pos + "_%" } }).Tables["dt_out"];
        dt_shr = connf.GetDataSet("select username from mis_workrep_forward where info_code='T100025' and CHARINDEX(',' + @username + ',', T_value)>0 and W_value=1", "dt_shr", me).Tables["dt_shr"];
        dt_dgn = connf.GetDataSet("select T_value, followed_position, designator from mis_workrep_forward where info_code='T100025' and W_value=2 and username=@username", "dt_dgn", me).Tables["dt_dgn"];
    }
}
