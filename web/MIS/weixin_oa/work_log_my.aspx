<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_work_log_my" %>
<% if (checkresult == 1)
    {
        System.DateTime month = System.Convert.ToDateTime(search_date + "-01"); %>
<table border="0" cellpadding="0" cellspacing="0" width="100%" style="table-layout:fixed;">
    <tr style="height:3em;">
        <td width="25%" align="center"><a href="work_log_my.aspx?target=<%: HttpUtility.UrlEncode(target) %>&myyear=<%= month.AddMonths(-1).Year %>&mymonth=<%= month.AddMonths(-1).Month %>">上月</a></td>
        <td width="50%" align="center" style="font-weight:bold;"><%: target_name %> <%: search_date %></td>
        <td width="25%" align="center"><a href="work_log_my.aspx?target=<%: HttpUtility.UrlEncode(target) %>&myyear=<%= month.AddMonths(1).Year %>&mymonth=<%= month.AddMonths(1).Month %>">下月</a></td>
    </tr>
</table>
<div id="work_log_list"></div>
<script type="text/javascript">
    var target = "<%= HttpUtility.JavaScriptStringEncode(target) %>";
    var viewdate = "<%= HttpUtility.JavaScriptStringEncode(viewdate) %>";
    var search_date = "<%= search_date %>";
    function edit_log(recdate) { document.location.href = "work_log_edit.aspx?parentpage=work_log_my&recdate=" + recdate; }
    function audit_log(recdate) { document.location.href = "work_log_reply.aspx?target=" + encodeURIComponent(target) + "&recdate=" + recdate; }
    var xhr = new XMLHttpRequest();
    xhr.open("GET", "work_log_my_ajax.aspx?target=" + encodeURIComponent(target) + "&viewdate=" + encodeURIComponent(viewdate) + "&work_log_month=" + search_date + "-01");
    xhr.onload = function () { document.getElementById("work_log_list").innerHTML = xhr.responseText; };
    xhr.send();
</script>
<% } %>
