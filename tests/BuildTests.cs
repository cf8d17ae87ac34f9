using Xunit;

[Collection("site")]
public class BuildTests
{
    [Fact]
    public void CheckUrlStatusAnswersThroughNginxAndMono()
    {
        Assert.Equal("info_ok", new Http().Get("/MIS/app_callback/check_url_stauts.aspx"));
    }

    [Fact]
    public void RemoteDeskAnswersOkOnlyWhenTheSettingIsOn()
    {
        Db.Exec("delete from all_personal_value where info_code='N100300'");
        Assert.Equal(":error:", new Http().Get("/MIS/pc_desk/get_user_remote_desk.aspx"));
        Db.Exec("insert into all_personal_value(info_code,username,N_value) values('N100300','admin',1)");
        Assert.Equal(":OK:", new Http().Get("/MIS/pc_desk/get_user_remote_desk.aspx"));
        Db.Exec("delete from all_personal_value where info_code='N100300'");
    }

    [Fact]
    public void UserIpGoesOnlyToAUserSeenInTheLastFiveMinutes()
    {
        // the first call adds the two columns; the second runs the same IF NOT EXISTS batch again
        Assert.Equal("jalnevik", new Http().Get("/MIS/pc_desk/get_user_ip.aspx?username=ip_nobody"));
        Db.Exec("insert into userinf(username,pc_user_ip,fixed_ip_flag,pc_online_time) values('ip_now','10.0.0.7',1,getdate())");
        Db.Exec("insert into userinf(username,pc_user_ip,fixed_ip_flag,pc_online_time) values('ip_old','10.0.0.8',1,dateadd(minute,-10,getdate()))");
        Assert.Equal("IP10.0.0.7", new Http().Get("/MIS/pc_desk/get_user_ip.aspx?username=ip_now"));
        Assert.Equal("jalnevik", new Http().Get("/MIS/pc_desk/get_user_ip.aspx?username=ip_old"));
    }

    [Fact]
    public void CheckErrorNamesTheCompanyAndSeedsItsSettingOnce()
    {
        using (new TempSetting(100024, "info_content_0", "TestCo"))
        {
            var http = new Http();
            Assert.Contains("TestCo的服务器环境检测正确", http.Get("/MIS/app_callback/checkerror.aspx"));
            http.Get("/MIS/app_callback/checkerror.aspx");
            Assert.Equal(1, (int)Db.Scalar("select count(*) from all_personal_value where info_code='N100357'"));
        }
    }
}
