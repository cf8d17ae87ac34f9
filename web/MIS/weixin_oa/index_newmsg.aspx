<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_index_newmsg" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8">
<meta name="viewport" content="width=device-width,initial-scale=1,minimum-scale=1,maximum-scale=1,user-scalable=no">
<title>消息</title>
<link rel="stylesheet" href="css/weui.css">
<script>
//刷新消息列表
function refresh_newmsg(){
	var xmlhttp = new XMLHttpRequest();
	xmlhttp.onreadystatechange = function(){
		if(xmlhttp.readyState==4 && xmlhttp.status==200){
			document.getElementById("newmsg_list").innerHTML = xmlhttp.responseText;
		}
	};
	xmlhttp.open("GET", "index_newmsg.aspx?refresh=yes&timestamp=" + new Date().getTime(), true);
	xmlhttp.send();
}
function open_chat_window(target, type, obj){
	document.location.href = "chat_person.aspx?target=" + encodeURIComponent(target);
}
function open_chat_group(meeting_id, type, obj, meeting_name){
	document.location.href = "chat_group_meeting.aspx?meeting_id=" + encodeURIComponent(meeting_id);
}
function open_notice_list(type, obj){
	document.location.href = "official_document_list.aspx";
}
function open_work_liaison_list(type, obj){
	document.location.href = "work_liaison_list.aspx";
}
function open_work_log_sub(type, obj){
	document.location.href = "work_log_sub.aspx?username=<%=HttpUtility.UrlEncode(username) %>";
}
</script>
</head>
<body>
<div id="newmsg_list"><%=page_content %></div>
<script>refresh_newmsg();</script>
</body>
</html>
