<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notice_show_content.aspx.cs" Inherits="MIS_app_msg_notice_show_content" %>
<style type="text/css">.print_only{display:none;} @media print{.screen_only{display:none;} .print_only{display:block;}}</style>
<input type="hidden" id="user_username" runat="server" value="" />
<input type="hidden" id="check_result" runat="server" value="" />
<div style="min-height:100%;<%=water_css%>">
    <div class="screen_only" style="padding:1em;">
        <div style="text-align:center;font-size:1.4em;margin:0.4em 0 0 0;"><%: doc_title %></div>
        <div style="margin:1em 0 0 0;line-height:160%;"><%=doc_content%></div>
    </div>
    <div class="print_only"><%=print_body%></div>
    <div class="screen_only" style="height:2.4em;padding:0.4em;"><%=commentdiv%><%=confirmbtn%></div>
</div>
<script type="text/javascript">
    var notice_id = "<%=HttpUtility.JavaScriptStringEncode(id)%>";
    var inf_feedback_id = "<%=HttpUtility.JavaScriptStringEncode(inf_feedback_id)%>";
    function post_notice(url, data) {
        var xhr = new XMLHttpRequest();
        xhr.open("POST", url, true);
        xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        xhr.onreadystatechange = function () {
            if (xhr.readyState == 4) {
                if (xhr.responseText.indexOf("\"save_sucess\":\"1\"") > -1) { window.location.reload(); } else { alert("提交失败"); }
            }
        };
        xhr.send(data);
    }
    function changebtn(obj) {
        document.getElementById("comment_sendbtn").style.display = "block";
        document.getElementById("confirmbtn").style.display = "none";
    }
    function resetbtn(obj) {
        if (obj.value == "") {
            document.getElementById("comment_sendbtn").style.display = "none";
            document.getElementById("confirmbtn").style.display = "block";
        }
    }
    function comment_send() {
        var re_content = document.getElementById("re_content").value;
        if (re_content == "") { return; }
        post_notice("notice_comment_ajax.aspx", "notice_id=" + encodeURIComponent(notice_id) + "&re_content=" + encodeURIComponent(encodeURIComponent(re_content)));
    }
    function confirm_receive_notice() {
        post_notice("notice_confirm_ajax.aspx", "notice_id=" + encodeURIComponent(notice_id) + "&inf_feedback_id=" + encodeURIComponent(inf_feedback_id));
    }
</script>
