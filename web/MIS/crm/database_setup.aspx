<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="database_setup.aspx.cs" Inherits="MIS_crm_database_setup" %>
<html>
<head id="Head1" runat="server">
<meta http-equiv="Content-Type" content="text/html; charset=gb2312" />
<meta http-equiv="expires" content="no-cache" />
<%=BackgroundUINameSpace.BackgroundUI.skin_file_response%>
<title>示例MIS系统</title>
</head>
<script type="text/javascript" src="../js/common.js"></script>
<body onkeydown="javascript:if(event.keyCode == 8){press_backspace();}" style=" margin:0px; overflow-y:auto; overflow-x:auto;">
<form id="form1" runat="server">
<%=index_top_content%>
<%=search_term_up_content%>
<%=database_table_list%>
<%=search_term_down_content%>
</form>
</body>
</html>
