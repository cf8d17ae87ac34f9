// Gap fill for the first commit's fragment of this page: the connection that displaysmallworkrec uses and a
// Page_Load (neither is in the repo). Page_Load sets only what the markup reads to draw the week: the year and
// week its callers send (work_log_sub.aspx?day=0&year=..&week=..&username=..), else the current week, and the
// seven dates of that week. The lists of subordinates, sharers and designated users (dt_out, dt_shr, dt_dgn)
// are not filled: their queries are not in the repo.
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
    }
}
