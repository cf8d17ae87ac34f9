<%@ Page Language="C#" CodeBehind="client_add.aspx.cs" Inherits="MIS_mb_app_crm_client_add" %>
<html>
	<head>
		<title></title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
		
		<meta name="apple-mobile-web-app-capable" content="yes" />
		<meta name="apple-mobile-web-app-status-bar-style" content="white">
	    <meta name="viewport" content="width=device-width, initial-scale=1.0, minimum-scale=1.0, maximum-scale=1.0, user-scalable=no">
    	
    	<meta name="format-detection" content="telephone=no">
		<link rel="stylesheet" type="text/css" href="/content/css/mb_style.css?v=20230906">
		<!-- ace styles -->
		<link rel="stylesheet" type="text/css" href="/content/css/sweetalert-arker-v2.0.1.css?v=20230906">
		<link rel="stylesheet" type="text/css" href="/lib/css/zui.min.css?v=1.5.0">
		<link rel="stylesheet" href="/lib/css/iconfont.css?v=1.2">

		<script type="text/javascript" src="/content/js/jquery-1.11.1.min.js?v=20221011"></script>
		<script type="text/javascript" src="/js/common.js?v=20230906"></script>
		<script type="text/javascript" src="/content/js/function_base.js?v=20230906"></script>
		<script type="text/javascript" src="/content/js/sweetalert.min.js?v=20230906"></script>
		<script type="text/javascript" src="/content/js/sweetalert.index.min.js?v=20230906"></script><!-- 服务器端主体 --> 
        <script type="text/javascript" src="/content/js/layer.2.2/layer.m/layer.m.min.js?v=20230906"></script><!-- 服务器端主体 --> 
        <script type="text/javascript" src="/content/js/layer.2.2/layer_m_common.js?v=20230906"></script><!-- 服务器端主体 -->

        <link rel="stylesheet" href="/lib/Huiselect/Huiselect.css?v=20191126" />
        <script type="text/javascript" src="/lib/Huiselect/Huiselect.js?v=20191126"></script>
		<style>
		.choose-btn{
			background: #00A1EA;
			border:0;
			color: #fff;
			height: 2.2em;
			font-size: 0.9em;
		}
		.choose-btn:active{
			background: rgba(0,161,234,0.7);
			border:0;
		}
		.div-group {
		    background-color: white;
		    border-radius: 8px;
		    font-family: PMingLiU-ExtB !important;
		    font-size: 12px;
		    font-style: normal;
		    font-weight: 400;
		    display: -webkit-box;
		    display: -ms-flexbox;
		    display: flex;
		    flex-direction: row;
		    align-items: stretch;
		    align-items: stretch;
		    vertical-align: middle
		}
		.parting-line{
		    height: 26px !important;
		    width: 1px !important;
		    background: #ececec !important;
		    align-self: center;
		}
		</style>
	</head>
	<body>
	<h1 class="zui-404-title"></h1>
	<hr>
	<form method="post" name="form2" action="/mis/crm/client_add_mb.ashx" runat="server">
<input type="hidden" id="username" runat="server" />
<input type="hidden" id="post_url" runat="server" />
<input type="hidden" id="phone_sn" runat="server" />
<input type="hidden" id="login_type" runat="server" />
<input type="hidden" id="page_sn" runat="server" />
<table border="0" class="formTable" width="100%" cellpadding="1" cellspacing="0">
<tr>
	<td width="1px"><font style="color:red;">*</font></td>
	<td>客户名称</td>
	<td><input placeholder="录入客户名称" type="text" value="" id="cCompany" name="cCompany" maxlength="100" runat="server" /></td>
	<td width="1px"></td>
</tr>
<tr id="cTel_tr" style="display: none;">
	<td width="1px"></td>
	<td>联系电话</td>
	<td><input placeholder="录入联系电话" type="text" value="" id="cTel" name="cTel" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr id="cAddress_tr">
	<td><font style="color:red;">*</font></td>
	<td>客户地址</td>
	<td><input placeholder="录入客户地址" type="text" value="" id="cAddress" name="cAddress" maxlength="255" runat="server" /></td>
	<td></td>
</tr>
<tr id="client_property_tr">
	<td><font style="color:red;">*</font></td>
	<td>客户性质</td>
	<td>
		<select id="client_property" name="client_property" runat="server">
			<option value="">请选择</option>
			<option value="0" selected="selected">民营</option>
			<option value="1">个体</option>
			<option value="2">国企</option>
			<option value="3">外资</option>
			<option value="4">其它</option>
		</select>
	</td>
	<td></td>
</tr>

<tr id="cUser_tr">
	<td><font style="color:red;">*</font></td>
	<td>主业务员</td>
	<td>
		<input placeholder="选择业务员" type="text" value="" id="cUser" name="cUser" readonly="readonly" onclick="open_win('crm_user_list_choose_content.asp');" runat="server" />
        <input type="hidden" value="" id="cUsername" name="cUsername" runat="server" />
	</td>
	<td></td>
</tr>
<tr id="client_status_tr">
	<td><font style="color:red;">*</font></td>
	<td>客户状态</td>
	<td>
		<select id="client_status" name="client_status" runat="server">
			<option value="" style="background-color:#DEDEDE;" disabled="disabled">==潜在客户==</option>
			<option value="1" selected="selected">跟进中：暂不明了</option>
			<option value="2">跟进中：有意向</option>
			<option value="" style="background-color:#DEDEDE;" disabled="disabled">==合作客户==</option>
			<option value="3">合作中客户</option>
			<option value="6">曾合作客户</option>
			<option value="" style="background-color:#DEDEDE;" disabled="disabled">==放弃客户==</option>
			<option value="4">无意向：未用竞品</option>
			<option value="5">无意向：已用竞品</option>
			<option value="" style="background-color:#DEDEDE;" disabled="disabled">==作废==</option>
			<option value="0">作废</option>
		</select>
	</td>
	<td></td>
</tr>
<tr id="client_protect_status_tr">
	<td><font style="color:red;">*</font></td>
	<td>是否保护</td>
	<td>
		<select id="client_protect_status" name="client_protect_status" runat="server">
			<option value="1" selected="selected">是</option>
			<option value="0">否</option>
		</select>
	</td>
	<td></td>
</tr>
<tr id="cFax_tr" style="display: none;">
	<td width="1px"></td>
	<td>单位传真</td>
	<td><input placeholder="录入单位传真" type="text" value="" id="cFax" name="cFax" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr id="client_post_tr" class="not_must_info">
	<td></td>
	<td>单位邮编</td>
	<td><input placeholder="录入单位邮编" type="text" value="" id="client_post" name="client_post" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr id="cEmail_tr" class="not_must_info">
	<td></td>
	<td>单位邮箱</td>
	<td><input placeholder="录入单位邮箱" type="text" value="" id="cEmail" name="cEmail" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr id="area_innerid_tr" class="not_must_info">
	<td></td>
	<td>所在区域</td>
	<td>
		<input placeholder="选择区域" type="text" value="" id="area_all_name" name="area_all_name" readonly="readonly" onclick="open_win('crm_area_list_choose_content.asp');" runat="server" />
        <input type="hidden" value="" id="area_all_code" name="area_all_code" runat="server" />
        <input type="hidden" value="" id="area_innerid" name="area_innerid" runat="server" />
	</td>
	<td></td>
</tr>
<tr id="city_innerid_tr" class="not_must_info">
	<td></td>
	<td>所在省市</td>
	<td>
		<input placeholder="选择省市" type="text" value="" id="city_all_name" name="city_all_name" readonly="readonly" onclick="open_win('crm_city_list_choose_content.asp');" runat="server" />
        <input type="hidden" value="" id="city_all_code" name="city_all_code" runat="server" />
        <input type="hidden" value="" id="city_innerid" name="city_innerid" runat="server" />
	</td>
	<td></td>
</tr>

<tr id="industry_innerid_tr" class="not_must_info">
	<td></td>
	<td>所在行业</td>
	<td>
		<input placeholder="选择所在行业" type="text" value="" id="industry_all_name" name="industry_all_name" readonly="readonly" onclick="open_win('crm_industry_list_choose_content.asp');" runat="server" />
        <input type="hidden" value="" id="industry_all_code" name="industry_all_code" runat="server" />
        <input type="hidden" value="" id="industry_innerid" name="industry_innerid" runat="server" />
	</td>
	<td></td>
</tr>
<tr id="client_size_tr" class="not_must_info">
	<td></td>
	<td>公司规模</td>
	<td>
		<select id="client_size" name="client_size" runat="server">
		</select>
	</td>
	<td></td>
</tr>
<tr id="client_operation_tr" class="not_must_info">
	<td></td>
	<td>经营状况</td>
	<td>
		<select id="client_operation" name="client_operation" runat="server">
			<option value="">请选择经营状况</option>
		</select>
	</td>
	<td></td>
</tr>
<tr id="client_finances_tr" class="not_must_info">
	<td></td>
	<td>财务状况</td>
	<td>
		<select id="client_finances" name="client_finances" runat="server">
			<option value="">请选择财务状况</option>
		</select>
	</td>
	<td></td>
</tr>
<%=custom_filed_tr%>
<tr>
	<td></td>
	<td colspan="2" style="text-align: center;">
		<div style="height: 1.6em;">&nbsp;</div> 
		<input type="text" id="sendbtn" value="确认提交" readonly="" style="border: 0px;background-color: #00a1ea;color: #fff;text-align: center;border-radius: 0.44em;width:100%;height: 2.6em;font-size:0.9em" onclick="changebg('sendbtn');checkform();" runat="server" />
        <input type="hidden" name="sendbtn" value="确认提交" runat="server" />
  		<input type="hidden" id="all_file_id" name="all_file_id" value="" runat="server" />
	</td>
	<td></td>
</tr>
<tr>
	<td colspan="5">
	<div style="height: 4em;">&nbsp;</div>        
	</td>
</tr>
</table>
</form>
<script type="text/javascript">
			text_onkeyup();

	function checkform()
{
	var cCompany = encodeURIComponent(document.getElementById('cCompany').value).replace(/%/g, "_||_");
	if(cCompany == "")
    {
        alert("客户名称不能为空");
        return false; 
    }
	var cTel = encodeURIComponent(document.getElementById('cTel').value).replace(/%/g, "_||_");
	var cFax = encodeURIComponent(document.getElementById('cFax').value).replace(/%/g, "_||_");
	var cUsername = encodeURIComponent(document.getElementById('cUsername').value).replace(/%/g, "_||_");
	var cUser = encodeURIComponent(document.getElementById('cUser').value).replace(/%/g, "_||_");
	var client_post = encodeURIComponent(document.getElementById('client_post').value).replace(/%/g, "_||_");
	var area_innerid = encodeURIComponent(document.getElementById('area_innerid').value).replace(/%/g, "_||_");                 //添加文本框处理（出自1建立自定义）
	var area_all_code = encodeURIComponent(document.getElementById('area_all_code').value).replace(/%/g, "_||_");
	var cEmail = encodeURIComponent(document.getElementById('cEmail').value).replace(/%/g, "_||_");
	var city_innerid = encodeURIComponent(document.getElementById('city_innerid').value).replace(/%/g, "_||_");                 //添加文本框处理（出自1建立自定义）
	var city_all_code = encodeURIComponent(document.getElementById('city_all_code').value).replace(/%/g, "_||_");
	var client_property = encodeURIComponent(document.getElementById('client_property').value).replace(/%/g, "_||_");
	var industry_innerid = encodeURIComponent(document.getElementById('industry_innerid').value).replace(/%/g, "_||_");        //添加文本框处理（出自1建立自定义）
	var industry_all_code = encodeURIComponent(document.getElementById('industry_all_code').value).replace(/%/g, "_||_");
	var client_size = encodeURIComponent(document.getElementById('client_size').value).replace(/%/g, "_||_");
	var client_status = encodeURIComponent(document.getElementById('client_status').value).replace(/%/g, "_||_");
	var client_operation = encodeURIComponent(document.getElementById('client_operation').value).replace(/%/g, "_||_");
	var client_protect_status = encodeURIComponent(document.getElementById('client_protect_status').value).replace(/%/g, "_||_");
	var client_finances = encodeURIComponent(document.getElementById('client_finances').value).replace(/%/g, "_||_");
	var cAddress = encodeURIComponent(document.getElementById('cAddress').value).replace(/%/g, "_||_");          //添加文本框处理（出自1建立自定义）
<% foreach (string field_name in custom_filed_save.Split(',')) { if (field_name != "") { %>        var <%=field_name%> = encodeURIComponent(document.getElementById('<%=field_name%>').value).replace(/%/g, "_||_");<% } } %>
	$.post("/mis/crm/client_add_mb.ashx?timestamp="+new Date().getTime()+"", {"cCompany":cCompany
, "cTel":cTel
, "cFax":cFax
, "cUsername":cUsername
, "cUser":cUser
, "client_post":client_post
, "area_innerid":area_innerid
, "area_all_code":area_all_code
, "cEmail":cEmail
, "city_innerid":city_innerid
, "city_all_code":city_all_code
, "client_property":client_property
, "industry_innerid":industry_innerid
, "industry_all_code":industry_all_code
, "client_size":client_size
, "client_status":client_status
, "client_operation":client_operation
, "client_protect_status":client_protect_status
, "client_finances":client_finances
, "cAddress":cAddress
<% foreach (string field_name in custom_filed_save.Split(',')) { if (field_name != "") { %>, <%=field_name%>:<%=field_name%><% } } %>
}, function(responseText){
if(responseText.length>6&&responseText.substr(0,6)=="alert:"){
show_alert(responseText.substr(6));

return;
}

if(responseText=='ok'){

window.location=decodeURIComponent(getCookie("request_next_page_url"));
return;
}
if(responseText.length>14&&responseText.substr(0,14)=="save_data_true")
{
var current_id = responseText.substr(14);   //得到新建的id

window.location="/mis/crm/client_add_mb.ashx?client_id="+current_id+"&modid="+getCookie("modid")+"";

return;

}


show_alert(responseText);



});

}


/*用来控制下拉菜单中的所选中的文本颜色问题*/
$(function(){//页面加载后执行

	document.getElementById("client_property").style.color="#999";
	$("#client_property").change(function(){
		var sel = $(this).find('option:selected').text();//获取当前选中的option的text赋值给sel
		if(sel=="请选择"){
			$("#client_property").css("color","#999")//如果是请选择则将文字置灰
			} else {
				$("#client_property").css("color","")//如不是，则默认
				}
		})

	document.getElementById("client_status").style.color="#999";
	$("#client_status").change(function(){
		var sel = $(this).find('option:selected').text();//获取当前选中的option的text赋值给sel
		if(sel=="请选择"){
			$("#client_status").css("color","#999")//如果是请选择则将文字置灰
			} else {
				$("#client_status").css("color","")//如不是，则默认
				}
		})

	document.getElementById("client_protect_status").style.color="#999";
	$("#client_protect_status").change(function(){
		var sel = $(this).find('option:selected').text();//获取当前选中的option的text赋值给sel
		if(sel=="请选择"){
			$("#client_protect_status").css("color","#999")//如果是请选择则将文字置灰
			} else {
				$("#client_protect_status").css("color","")//如不是，则默认
				}
		})

	document.getElementById("client_size").style.color="#999";
	$("#client_size").change(function(){
		var sel = $(this).find('option:selected').text();//获取当前选中的option的text赋值给sel
		if(sel=="请选择"){
			$("#client_size").css("color","#999")//如果是请选择则将文字置灰
			} else {
				$("#client_size").css("color","")//如不是，则默认
				}
		})

	document.getElementById("client_operation").style.color="#999";
	$("#client_operation").change(function(){
		var sel = $(this).find('option:selected').text();//获取当前选中的option的text赋值给sel
		if(sel=="请选择"){
			$("#client_operation").css("color","#999")//如果是请选择则将文字置灰
			} else {
				$("#client_operation").css("color","")//如不是，则默认
				}
		})

	document.getElementById("client_finances").style.color="#999";
	$("#client_finances").change(function(){
		var sel = $(this).find('option:selected').text();//获取当前选中的option的text赋值给sel
		if(sel=="请选择"){
			$("#client_finances").css("color","#999")//如果是请选择则将文字置灰
			} else {
				$("#client_finances").css("color","")//如不是，则默认
				}
		})
})


	function showerrorcode() {
	<%=replace_default_control%>
	//加入必录信息
	<%=add_need_input_info%>
	//循环数据源字段 
	<%=repeat_data_soruce_filed%>
	//执行自动执行JS
	try{<%=javascript_auto%>}catch(err){};
    //执行表体JS
    try{<%=javascript_text%>}catch(err){};
}
window.onload = function(){ change_size(); }
</script>
</body>
</html>
