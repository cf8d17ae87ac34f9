<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_workflow_add" %>
<style type="text/css"><%= font_css %></style>
<div style="min-height:100%;background-color:#ffffff;">
    <div style="text-align:center;font-size:1.4em;margin:0.4em 0 0 0;"><%: flow_name %></div>
    <div style="text-align:center;margin:0.4em 0;">流程编号：<%: flowid %></div>
    <%= flow_monitor_code %>
    <form name="form1" id="form1" method="post">
        <input type="hidden" name="flow_code" id="flow_code" value="<%: flow_code %>" />
        <input type="hidden" name="flowid" id="flowid" value="<%: flowid %>" />
        <table border="0" cellpadding="0" cellspacing="0" width="<%: templet_width %>" align="center">
            <tr>
                <td style="vertical-align:top;"><%= templet_forms_code.Replace("$input_rows$", input_rows_str) %></td>
            </tr>
        </table>
    </form>
</div>
<script type="text/javascript">
    var workflow_type = "<%= workflow_type %>";
    var remark_status = "<%= HttpUtility.JavaScriptStringEncode(remark_status) %>";
    var redirect_page = "<%= HttpUtility.JavaScriptStringEncode(redirect_page) %>";
    var set_csid = "<%= set_csid %>";
    var getcell_popedom_100197 = "<%= getcell_popedom_100197 %>";
    var hide_filed = "<%= HttpUtility.JavaScriptStringEncode(hide_filed) %>";
    hide_filed.split(",").forEach(function (n) { var e = document.getElementsByName(n); for (var i = 0; i < e.length; i++) e[i].style.display = "none"; });
    function sum_main_table() {
        <%= cs_function_js %>
    }
    <%= javascript_text %>
    <%= auto_execute_js %>
</script>
