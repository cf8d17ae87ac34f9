<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="select_list_user.aspx.cs" Inherits="MIS_weixin_oa_select_list_user" EnableSessionState="True" %>
<select class="weui-select" name="select_list_user_slcdept" id="select_list_user_slcdept" runat="server" style="width:100%;" onchange="get_dept_list(this.value);">
    <option value="">全部部门</option>
</select>
<div class="weui-form-preview__bd" <% if (notop + "CS" != "1CS") { Response.Write("style=\"top:5.04em;\""); } %>>
    <div class="weui-cells__title">请选择人员</div>
    <div class="weui-cells weui-cells_checkbox" style="margin:0;" id="slc_list_user_content"></div>
</div>
<script type="text/javascript">
    var view_target = "<%=HttpUtility.JavaScriptStringEncode(view_target)%>";
    var allinfo_target = "<%=HttpUtility.JavaScriptStringEncode(allinfo_target)%>";
    var name_target = "<%=HttpUtility.JavaScriptStringEncode(name_target)%>";
    var username_target = "<%=HttpUtility.JavaScriptStringEncode(username_target)%>";
    var emailaddr_target = "<%=HttpUtility.JavaScriptStringEncode(emailaddr_target)%>"
    var multi = "<%=HttpUtility.JavaScriptStringEncode(multi)%>";
    var app_msg="<%=HttpUtility.JavaScriptStringEncode(app_msg)%>";

    var textareaval = "";
    var textareaval_user = "";
    var textareaval_username = "";
    var textareaval_emailaddr = "";

    $(document).ready(function () {
        <% if (argslist + "CS" != "CS")
       { %>
        get_argslist('<%=HttpUtility.JavaScriptStringEncode(argslist)%>'); //列出指定的人员
        <%} else {  %>
        get_dept_list($("#select_list_user_slcdept").val()); //列出指定部门下人员
        <%} %>
    });
    //加载部门下人员
    function get_dept_list(slcdept) {
        $("#select_list_user_slcdept").val(slcdept);//改变下拉框时，重新定位下选中的部门
        $.ajax({
            type: 'post',
            dataType: 'json',
            async: true,
            cache: false,
            data: 'v=1&act=get_dept_list&slcdept=' + slcdept,
            url: "DataProvider/Userop.aspx",
            success: function (result) {
                var slc_list_user_content = '';
                if (result.status == 'success') {
                    var tmpcount = result.list_user_id.length;
                    for (i = 0; i < tmpcount; i++) {
                        var listUserIdVal = result.list_user_id[i].split("(")[1].split(")")[0];
                        slc_list_user_content += '<div class="weui-cell weui-check__label" for="slc_list_user' + i + '">'
                            + '<div class="weui-cell__hd">'
                            + '    <input type="checkbox" class="weui-check" id="slc_list_user' + i + '" name="slc_list_user" value="' + result.list_user_id[i] + '" data-username="' + result.username[i] + '" data-emailaddr="' + result.emailaddr[i] + '">'
                            + '    <i class="weui-icon-checked"></i>'
                            + '</div>'
                            + '<div class="weui-cell__bd">'
                            + result.list_user_id[i].split("(")[0] + '<span id="list_user_id_span" style="display:none;">' + listUserIdVal + '</span>'
                            + '</div>'
                            + '</div>';
                    }
                    $("#slc_list_user_content").html(slc_list_user_content);
                    $("#slc_list_user_content").find("[name='slc_list_user']").filter(function(){
                        if (textareaval.indexOf($(this).val()) >= 0) return true;
                        return false;
                    }).prop("checked", true);
                }
                else {
                    $.layer_error(result.msg);
                }
            },
            error: function () {
                $.layer_error('加载人员发生错误，请重新操作！');
            }
        });
    }
    //指定人
    function get_argslist(argsid) {
        $.ajax({
            type: 'post',
            dataType: 'json',
            async: true,
            cache: false,
            data: 'v=1&act=get_argslist&argsid=' + argsid,
            url: "DataProvider/Userop.aspx",
            success: function (result) {
                var slc_list_user_content = '';
                if (result.status == 'success') {
                    var tmpcount = result.list_user_id.length;
                    for (var i = 0; i < tmpcount; i++) {
                        var listUserIdVal = result.list_user_id[i].split("(")[1].split(")")[0];
                        slc_list_user_content += '<div class="weui-cell weui-check__label" for="slc_list_user' + i + '">'
                            + '<div class="weui-cell__hd">'
                            + '    <input type="checkbox" class="weui-check" id="slc_list_user' + i + '" name="slc_list_user" value="' + result.list_user_id[i] + '" data-username="' + result.username[i] + '" data-emailaddr="' + result.emailaddr[i] + '">'
                            + '    <i class="weui-icon-checked"></i>'
                            + '</div>'
                            + '<div class="weui-cell__bd">'
                            + result.list_user_id[i].split("(")[0] + '<span id="list_user_id_span" style="display:none;">' + listUserIdVal + '</span>'
                            + '</div>'
                            + '</div>';
                    }
                    $("#slc_list_user_content").html(slc_list_user_content);
                    $("#slc_list_user_content").find("[name='slc_list_user']").filter(function(){
                        if (textareaval.indexOf($(this).val()) >= 0) return true;
                        return false;
                    }).prop("checked", true);
                }
                else {
                    $.layer_error(result.msg);
                }
            },
            error: function () {
                $.layer_error('加载人员发生错误，请重新操作！');
            }
        });
    }
</script>
