<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_uploader_preview_oldver" %>
<% if (id != "")
    { %>
<div style="min-height:100%;background-color:#ffffff;">
    <div id="preview_tip" style="text-align:center;margin:0.4em 0;"><%: visitcode %></div>
    <iframe id="preview_frame" style="width:100%;height:90vh;border:0;"></iframe>
</div>
<script type="text/javascript">
    var visitcode = "<%= HttpUtility.JavaScriptStringEncode(visitcode) %>";
    var file_ext = "<%= file_ext %>";
    var sort = "<%= sort %>";
    var N100685_w = "<%= N100685_w %>", N100685_e = "<%= N100685_e %>", N100685_p = "<%= N100685_p %>";
    var N100685_doc = "<%= N100685_doc %>", N100685_xls = "<%= N100685_xls %>", N100685_ppt = "<%= N100685_ppt %>";
    var file_url = decodeURIComponent(visitcode.replace(/@/g, "%"));
    if (file_url.indexOf("/files/") < 0) file_url = "/files/webfile" + file_url;
    if (/^(doc|xls|ppt)/.test(file_ext.toLowerCase())) {
        // office files are shown as the PDF that check_office_pdf_oldver makes beside them
        var xhr = new XMLHttpRequest();
        xhr.open("GET", "check_office_pdf_oldver.ashx?sort=" + encodeURIComponent(sort) + "&c=" + encodeURIComponent(visitcode));
        xhr.onload = function () {
            if (xhr.responseText == "saveok") document.getElementById("preview_frame").src = file_url.replace(/\.[^.\/]*$/, ".pdf");
            else document.getElementById("preview_tip").innerText = xhr.responseText;
        };
        xhr.send();
    }
    else {
        document.getElementById("preview_frame").src = file_url;
    }
</script>
<% } %>
