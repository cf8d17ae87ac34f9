<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_chat_group_select_member" %>
<form runat="server">
<% if (sub + "CS" != "yesCS") { %>
<select class="weui-select" id="select_list_user_slcdept" runat="server" style="width:100%;" onchange="$('#slc_list_user_content').load('select_list_user_ajax.aspx?dept_all_code=' + encodeURIComponent(this.value));"></select>
<% } %>
<div class="weui-cells__title"><%= sub + "CS" == "yesCS" ? "请选择移出的人员" : "请选择加入的人员" %></div>
<div class="weui-cells weui-cells_checkbox" id="slc_list_user_content"><%=meeting_member%></div>
<a href="javascript:void(0);" class="weui-btn weui-btn_primary" onclick="save_member()">确定</a>
</form>
<script type="text/javascript">
    var mtjoiner = "";
    function select_list_user_checkval(name, username, dept, obj, email) {
        var item = dept + ":" + name + ":" + username;
        mtjoiner = ("," + mtjoiner + ",").replace("," + item + ",", ",").replace(/^,+|,+$/g, "");
        if (obj.checked) { mtjoiner = mtjoiner + (mtjoiner == "" ? "" : ",") + item; }
    }
    function save_member() {
        $.get("chat_group_select_member.aspx", { meeting_id: "<%=HttpUtility.JavaScriptStringEncode(meeting_id)%>", sub: "<%=HttpUtility.JavaScriptStringEncode(sub)%>", saveme: "yes", mtjoiner: mtjoiner }, function (rcvd_data) {
            if (rcvd_data == "save_ok") { location.href = "chat_group_other_inf.aspx?meeting_id=" + encodeURIComponent("<%=HttpUtility.JavaScriptStringEncode(meeting_id)%>"); }
            else { $.alert(rcvd_data); }
        });
    }
</script>
