<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="client_add.aspx.cs" Inherits="MIS_crm_client_add" EnableSessionState="true"%>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Collections.Generic"%>
<%@ Import Namespace="System.Data.SqlClient"%>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=gb2312" />
<meta http-equiv="expires" content="no-cache"/>
<% =BackgroundUINameSpace.BackgroundUI.skin_file_response %>
<script language=javascript src="../../inc/js/xmlhttp.js"></script>
<script language="javascript">
var sel_sort_name='';
var record_id='';
var sql_table="";
var last_sql_table="";
var url_adr="";
var num=0;
var num1=0;
var numy=0;
var back_time=1;
var total_menu=100;
var curr_menu=1;
var flag=0;
var myxmlHttp = createXmlHttp();
var busy_int = 0;
function changebgcolor(num, sort_content_name, tabcontent_length){
	var td_num = document.getElementById("td_num");
	var detail = document.getElementById("td_"+num);
	var tab_height = 400;
	for(var i=1;i<=td_num.value;i++)
	{
		var tab_obj = eval("document.getElementById('td_"+i+"')");
		tab_obj.style.backgroundColor = "white"; 
	}
	sel_sort_name=sort_content_name;
	detail.style.backgroundColor = "#DCECF6";
	inserRows(sort_content_name, tabcontent_length);
	
	if(tabcontent_length.split("|").length>=8){
		tab_height+=25;
	}
	for(var i=1;i<=8;i++){
		if(tabcontent_length.split("|").length>=(8+i)){
			tab_height+=19;
		}
	}
	record_area.style.height = tab_height;
}

function inserRows(sort_content_name, tabcontent_length){
var in_content=tabcontent_length;
record_area.innerHTML=in_content;
var itemArr = document.getElementById("itemArr");//得到表name_list

if(itemArr!=null && itemArr.value.length>0){
			var itemlist = itemArr.value.split(",");
				for(var k=0;k<itemlist.length;k++){
					if(document.getElementById("sp_"+itemlist[k])!=null){
					document.getElementById("sp_"+itemlist[k]).style.color = "red";
					}
				}
}

if(sort_content_name=="基础信息")
document.form1.item_id.focus();
}

function defined_page_content(){
	var url = "content_definded.asp";
	var forMyArchiveWin = window.showModalDialog(url, null, "dialogHeight:900px;dialogWidth:870px;center:yes;help:0;resizable:1;status:0");
	return;
} 

function give_back_func(){
	var newArray = content_definded_content.split(";");
	for(var i=0;i<newArray.length-1;i++)
	{
		changebgcolor(i+1,newArray[i].split("@@@")[1],newArray[i].split("@@@")[3]);
	}
	CalculatingGaodu();
} 
</script>
</head>
<body leftMargin=0 topMargin=0 marginwidth="0" marginheight="0">
<form id="form1" runat="server">
<% =index_top_content %>
<% =search_result_up_content %>
        <table class="table_style" cellspacing="0" cellpadding="0">
            <tr style="background-color: #EFEBE7;"><td width="*" align=center ><table border="0" cellspacing="0" cellpadding="0" style="word-break:break-all;border-collapse:collapse;" ><tr><% =td_inf %></tr></table></td></tr>
            <tr>
                <td width="*" id="record_area" align="center" valign="top" style="height:400px;padding:0px;" colspan="2">
                </td>
            </tr>
        </table><input type="hidden" name="td_num" id="td_num" runat="server" />
<input type="hidden" name="client_code" id="client_code"/>
<% =search_result_down_content %>
</form>
</body>
</html>
