using System;
using System.Collections.Generic;
using Xunit;

// Library jobs of 001_Calvovik that no page calls: called straight from Site.dll.
[Collection("site")]
public class LibTests
{
    [Fact]
    public void Text_helpers_format_numbers_cut_strings_and_neutralise_markup()
    {
        var zf = new ZeroFormatNamespace.ZeroFormat();
        Assert.Equal("25.03", zf.GetZeroFormat("0025.0300"));
        Assert.Equal("0.12345679", zf.GetZeroFormat(".123456789"));
        Assert.Equal("0", zf.GetZeroFormat("12a"));
        Assert.Equal("def", RightStrNameSpace.RightStr.Right("abcdef", 3));
        Assert.Equal("a；b’＜c＞——", new FormatHtmlNamespace.FormatHtml().GetFormatHtml("a;b'<c>--CHR(10)"));
        var branches = new SELREVOOperatingNamespace.SELREVOOperatingInf().return_arry();
        Assert.Equal("100000", branches[0, 0]);
    }

    [Fact]
    public void Sign_is_md5_of_values_in_key_order_with_secret()
    {
        var p = new Dictionary<string, string> { { "b", "2" }, { "a", "1" }, { "sign", "x" } };
        Assert.Equal(Calvovik.Api.Helper.SignUtils.MD5Encrypt32("1:2:s"), Calvovik.Api.Helper.SignUtils.buildCurrentSign(p, "s"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Calvovik.Api.Helper.SignUtils.MD5Encrypt32("abc"));

        var api = Calvovik.Api.Param.ApiCommonParam.NewApiCommon();
        var values = new Dictionary<string, string> {
            { "appKey", api.appKey }, { "version", api.version }, { "ownerCompanyCode", api.ownerCompanyCode },
            { "operateCompanyCode", api.operateCompanyCode }, { "timestamps", api.timestamps.ToString() } };
        Assert.Equal(Calvovik.Api.Helper.SignUtils.buildCurrentSign(values, Calvovik.Api.ApiGlobal.signConst.appSecret), api.sign);
        Assert.True(Math.Abs(api.timestamps - Calvovik.Api.Helper.SignUtils.GetTimestamp(DateTime.Now)) < 60);
    }

    [Fact]
    public void D95B_parser_saves_interchange_message_segments_containers_and_locations()
    {
        string fileId = Db.Scalar("insert into ng_download_ftp_files (file_name) values ('lib-coparn.edi'); select SCOPE_IDENTITY()").ToString();
        string edi = "UNB+UNOA:2+SENDERX+RECVY+260101:1200+REF77'" +
            "UNH+MSG1+COPARN:D:95B:UN'BGM+11+BK1+9'RFF+BN:BOOK123'TDT+20+V042E+1++CA1:172:20+++VSL01:103::EVER GIVEN'" +
            "NAD+CA+CAR1:160:20'DTM+133:202601150800:203'LOC+9+CNSHA:139:6'LOC+11+USLAX:139:6'" +
            "EQD+CN++22G1:102:5+2+2+5'FTX+AAA+++TOYS'UNT+12+MSG1'UNZ+1+REF77'";
        var r = new EDIParser.D95BParser().ParseAndSave(fileId, edi, "lib-coparn.edi");

        Assert.Equal("Success", r.Status);
        Assert.Equal(1, r.SuccessCount);
        Assert.Equal("SENDERX", Db.Scalar("select SenderCode from ng_download_ftp_EDI_Interchange where download_file_id='" + fileId + "'"));
        Assert.StartsWith("UNB+", Db.Scalar("select file_content from ng_download_ftp_files where id=" + fileId).ToString());
        Assert.Equal("BOOK123|V042E|VSL01|EVER GIVEN|CAR1|CNSHA|USLAX|TOYS|2026-01-15 08:00",
            Db.Scalar("select BookingNote+'|'+VoyageNo+'|'+VesselCode+'|'+ShipName+'|'+CarrierCode+'|'+LoadPortCode+'|'+DischargePortCode+'|'+GoodsDescription from ng_download_ftp_EDI_Message where download_file_id='" + fileId + "'")
            + "|" + ((DateTime)Db.Scalar("select ETD from ng_download_ftp_EDI_Message where download_file_id='" + fileId + "'")).ToString("yyyy-MM-dd HH:mm"));
        Assert.Equal("22G1|102", Db.Scalar("select ContainerType+'|'+SizeType from ng_download_ftp_EDI_Container where download_file_id='" + fileId + "'"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from ng_download_ftp_EDI_Location where download_file_id='" + fileId + "'")));
        Assert.Equal(9, Convert.ToInt32(Db.Scalar("select count(*) from ng_download_ftp_EDI_Segment where download_file_id='" + fileId + "'")));
    }

    [Fact]
    public void EIR_parser_saves_header_and_each_receipt_and_logs_the_counts()
    {
        string fileId = Db.Scalar("insert into ng_download_ftp_files (file_name) values ('lib-eir.xml'); select SCOPE_IDENTITY()").ToString();
        string xml = "<EIR><Header><MSG_TYPE>EIR</MSG_TYPE><SENDER_ID>LIBSND</SENDER_ID><BATCH_ID>B9</BATCH_ID></Header><Body><eirList>" +
            "<edieirs><eirNO>E1</eirNO><cntrNo>ABCU1234567</cntrNo><isSoc>true</isSoc><weight>12.5</weight><creatDt>2026-01-02 03:04:05</creatDt></edieirs>" +
            "<edieirs><eirNO>E2</eirNO><cntrNo>ABCU7654321</cntrNo></edieirs></eirList></Body></EIR>";
        var r = new EDIParser.EIRXMLParser().ParseAndSave(fileId, xml, "lib-eir-" + fileId + ".xml");

        Assert.Equal("Success", r.Status);
        Assert.Equal(2, r.SuccessCount);
        Assert.Equal("LIBSND", Db.Scalar("select SenderID from ng_download_ftp_EDI_EIR_Header where download_file_id='" + fileId + "'"));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select count(*) from ng_download_ftp_EDI_EIR_Detail where download_file_id='" + fileId + "'")));
        Assert.Equal(12.5m, Convert.ToDecimal(Db.Scalar("select Weight from ng_download_ftp_EDI_EIR_Detail where download_file_id='" + fileId + "' and EirNO='E1'")));
        Assert.Equal(2, Convert.ToInt32(Db.Scalar("select TotalMessages from ng_download_ftp_EDI_ParseLog where FileName='lib-eir-" + fileId + ".xml'")));
    }
}
