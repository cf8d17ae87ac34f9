<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_kaoqin_wx_localserver" %>
<div>上次考勤时间：<%=Server.HtmlEncode(lastKaoqinTime)%></div><div>上次考勤地点：<%=Server.HtmlEncode(lastAddress)%></div>
