<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_crm_client_share_management" %>
<%@ Register Assembly="Site" Namespace="Wuqi.Webdiyer" TagPrefix="webdiyer" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
<%=BackgroundUINameSpace.BackgroundUI.skin_file_response%>
<title>共享客户</title>
<script type="text/javascript" src="../js/common.js"></script>
<script type="text/javascript">
function checked_code() { var s = ''; var a = document.getElementsByName('check_code'); for (var i = 0; i < a.length; i++) { if (a[i].checked) s = s + ',' + a[i].value; } if (s == '') { alert('请先选择客户！'); return ''; } return s + ','; }
function recovery_order() { var s = checked_code(); if (s != '') window.top.top_dilog_show('回收客户', '/mis/crm/client_share_del.aspx?client_all_code=' + encodeURIComponent(s), 420, 230, 0); }
function edit_order() { var s = checked_code(); if (s != '') window.top.top_dilog_show('共享客户', '/mis/crm/client_share_add.asp?client_all_code=' + encodeURIComponent(s), 600, 400, 0); }
</script>
</head>
<body>
<form id="form1" runat="server">
<%=index_top_content%>
<%=search_term_up_content%>
<table width="99%" border="1" cellspacing="0" cellpadding="0" style="border-collapse:collapse;">
<tr height="24"><td>客户编号</td><td><input type="text" id="c_flow_id" runat="server" /></td><td>客户名称</td><td><input type="text" id="cCompany" runat="server" /></td><td>所属行业</td><td><select id="cTrade" runat="server"></select></td><td>客户状态</td><td><select id="client_status" runat="server"></select></td></tr>
<tr height="24"><td>客户等级</td><td><select id="cType" runat="server"></select></td><td>单位性质</td><td><select id="client_property" runat="server"></select></td><td>主业务员</td><td><input type="text" id="cUser" runat="server" onclick="window.open('/mis/crm/crm_user_list_choose_content.asp','','toolbar=no,scrollbars=yes,resizable=1,menubar=no,width=600,height=480');" /><input type="hidden" id="cUsername" runat="server" /></td><td>客户来源</td><td><select id="client_source" runat="server"></select></td></tr>
<tr height="24"><td>客户区域</td><td><input type="text" id="area_all_name" runat="server" onclick="window.open('/mis/crm/crm_area_list_choose_content.asp','','toolbar=no,scrollbars=yes,resizable=1,menubar=no,width=600,height=480');" /><input type="hidden" id="area_innerid" runat="server" /><input type="hidden" id="area_all_code" runat="server" /></td><td>所属省市</td><td><input type="text" id="city_all_name" runat="server" /></td><td>客户地址</td><td><input type="text" id="cAddress" runat="server" /></td><td>共享状态</td><td><select id="is_share_state" runat="server"></select></td></tr>
<tr height="24"><td>最近操作时间</td><td colspan="3"><input type="text" id="history_time_start" runat="server" onclick="SelectDate(this);" />至<input type="text" id="history_time_end" runat="server" onclick="SelectDate(this);" /></td><td>每页</td><td colspan="3"><input type="text" id="show_row" runat="server" size="3" />条 <input type="submit" value="查询" class="button_60px button_ui_deepbrown" /></td></tr>
</table>
<%=search_term_down_content%>
<%=search_result_up_content%>
<table id="result_table" width="<%=GetTableWidth()%>" border="1" cellspacing="0" cellpadding="0" style="border-collapse:collapse;">
<tr height="24"><td style="<%=table_show_no_style("序号","''","40px","center")%>">序号</td><td style="<%=table_show_no_style("客户编码","''","100px","center")%>">客户编码</td><td style="<%=table_show_no_style("自定义编码","none","100px","center")%>">自定义编码</td><td style="<%=table_show_no_style("客户名称","''","200px","center")%>">客户名称</td><td style="<%=table_show_no_style("客户状态","''","80px","center")%>">客户状态</td><td style="<%=table_show_no_style("主业务员","''","80px","center")%>">主业务员</td><td>可查看人员</td><td>可编辑人员</td></tr>
<asp:Repeater ID="Repeater1" runat="server"><ItemTemplate><tr height="24" class="client_row"><td style="<%# table_show_no_style("序号","''","40px","center") %>"><input type="checkbox" name="check_code" value="<%# Eval("c_flow_id") %>" /><%# Container.ItemIndex + 1 %></td><td style="<%# table_show_no_style("客户编码","''","100px","center") %>"><%# Eval("c_flow_id") %></td><td style="<%# table_show_no_style("自定义编码","none","100px","center") %>"><%# Eval("c_own_id") %></td><td style="<%# table_show_no_style("客户名称","''","200px","center") %>"><%# Eval("cCompany") %></td><td style="<%# table_show_no_style("客户状态","''","80px","center") %>"><%# Getclient_status(Eval("client_status").ToString()) %></td><td style="<%# table_show_no_style("主业务员","''","80px","center") %>"><%# Eval("cUser") %></td><td><%# Eval("check_name") %> <%# Eval("check_position_name") %></td><td><%# Eval("edit_name") %> <%# Eval("edit_position_name") %></td></tr></ItemTemplate></asp:Repeater>
</table>
<webdiyer:AspNetPager ID="AspNetPager1" runat="server" OnPageChanged="AspNetPager1_PageChanged" />
<%=search_result_down_content%>
</form>
</body>
</html>
