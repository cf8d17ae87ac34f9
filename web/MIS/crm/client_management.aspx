<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_crm_client_management" %>
<%@ Register Assembly="Site" Namespace="Wuqi.Webdiyer" TagPrefix="webdiyer" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="form1" runat="server">
<input type="text" id="c_flow_id" runat="server" />
<input type="text" id="cCompany" runat="server" />
<select id="cTrade" runat="server"></select>
<select id="client_status" runat="server"></select>
<select id="cType" runat="server"></select>
<select id="client_property" runat="server"></select>
<input type="text" id="cUser" runat="server" />
<input type="hidden" id="cUsername" runat="server" />
<select id="client_source" runat="server"></select>
<input type="hidden" id="area_innerid" runat="server" />
<input type="hidden" id="area_all_code" runat="server" />
<input type="text" id="area_all_name" runat="server" />
<input type="text" id="city_all_name" runat="server" />
<input type="text" id="product_info" runat="server" />
<input type="text" id="cHomepage" runat="server" />
<input type="text" id="cAddress" runat="server" />
<input type="text" id="history_time_start" runat="server" />
<input type="text" id="history_time_end" runat="server" />
<input type="checkbox" id="show_product_info" runat="server" />
<input type="checkbox" id="show_cInfo" runat="server" />
<input type="text" id="show_row" runat="server" />
<input type="hidden" id="word" runat="server" />
<div id="span_close_loading" runat="server"></div>
<table id="result_table">
<asp:Repeater ID="Repeater1" runat="server"><ItemTemplate><tr class="client_row"><td><%# Eval("c_flow_id") %></td><td><%# Eval("cCompany") %></td><td><%# Getclient_status(Eval("client_status").ToString()) %></td><td><%# Eval("cUser") %></td><td><%# GetDateFormatDay(Eval("history_time").ToString()) %></td></tr></ItemTemplate></asp:Repeater>
</table>
<webdiyer:AspNetPager ID="AspNetPager1" runat="server" OnPageChanged="AspNetPager1_PageChanged" />
</form>
</body>
</html>
