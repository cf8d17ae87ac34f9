<%@ Page Language="C#" EnableEventValidation="false" CodeBehind="load_goods_time.aspx.cs" Inherits="SELREVO_system_setup_load_goods_time" %>

<html>
<head>
	<title></title>
	<link href="/css/base.css" rel="stylesheet" type="text/css">
	<link href="/css/list.css" rel="stylesheet" type="text/css">
	<script type="text/javascript" src="/js/main.js"></script>
	<script type="text/javascript" src="/js/ajax.js"></script>
    <script type="text/javascript">
		function check_form(type)
		{
            document.getElementById("time_name").value=myTrim(document.getElementById("time_name").value);
			if(checkNeed("form1"))
			{
				if(document.getElementById("time_name").value=="请选择")
                {
                    alert("请先选择预约时段！");
                    return false;
                }
                if(document.getElementById("reserve_client_name").value=="请选择" || document.getElementById("reserve_client_name").value=="")
                {
                    alert("请先选择预约客户！");
                    return false;
                }
                if(document.getElementById("reserve_open_id").value=="请选择")
                {
                    alert("请先选择预约车牌！");
                    return false;
                }

                document.getElementById("submit_str").value=type;
                if(type=="add")
				{
					form1.action="load_goods_time.aspx?actionType=add";
				}
				document.form1.submit();
				LoadingBarOn();
			}
		}
	</script>
</head>
<body bgcolor="#FFFFFF" text="#000000">
<form id="form1" runat="server">
<br />
<div align="left">&nbsp;&nbsp;现有预约时段信息：</div>
<asp:Repeater ID="Repeater1" runat="server">
<HeaderTemplate>
<table width="98%" border="0" align="center" cellpadding="2" cellspacing="1" class="itable" style="TABLE-LAYOUT: fixed;" >
    <tr class="title">
        <td align="center" height="24px">序号</td>
        <td align="center" height="24px">时段名称</td>
        <td align="center" height="24px">最大允许装货车辆</td>
        <td align="center" height="24px">排序</td>
    </tr>
</HeaderTemplate>
<ItemTemplate>
    <tr id="s<%# Convert.ToString((this.Repeater1.Items.Count + 1), System.Globalization.CultureInfo.CurrentCulture) %>" bgcolor="#ffffff" style="cursor:pointer;" onclick="selectRow('s<%# Convert.ToString((this.Repeater1.Items.Count + 1), System.Globalization.CultureInfo.CurrentCulture) %>','<%# Convert.ToString(Eval("id"), System.Globalization.CultureInfo.CurrentCulture)%>');">
        <td align="center" height="24px"><%=HttpUtility.HtmlEncode(user_operating_center_name) %></td>
        <td align="center" height="24px"><%# HttpUtility.HtmlEncode(string.Concat(Eval("time_name")))%></td>
        <td align="center" height="24px"><%# HttpUtility.HtmlEncode(string.Concat(Eval("max_car_number")))%></td>
        <td align="center" height="24px"><%# HttpUtility.HtmlEncode(string.Concat(Eval("time_sort")))%></td>
    </tr>
</ItemTemplate>
<FooterTemplate> 

<input type="hidden" id="delete_id" name="delete_id" value="">
<tr id="Tr1" bgcolor="#ffffff" visible='<%# Boolean.Parse((Repeater1.Items.Count == 0).ToString()) %>' runat="server">
    <td align="center" colspan="3"><br/><asp:Label ID="lbmessage" Visible='<%# Boolean.Parse((Repeater1.Items.Count == 0).ToString()) %>' runat="server" Text="未查到相关的数据！" Height="24px" ForeColor="Red" Font-Size="Medium" Font-Bold="true"></asp:Label> </td>
</tr>
</table>
</FooterTemplate>
</asp:Repeater>

<br />
<table width="98%" border="0" align="center" cellpadding="2" cellspacing="1" class="itable"  style="TABLE-LAYOUT: fixed;">
	<tr class="odd">
        <td height="24px" width="35%" class="category">预约的时段：</td>
        <td height="24px" width="35%" class="tdtext">
            <input type="text" id="time_name" name="time_name" class="Text" value="" style="width:99%;background-color:#FFFFAA;" Need="1" maxlength="100" runat="server">
        </td>
        <td height="24px" width="35%" class="category">最大允许装货车辆：</td>
        <td height="24px" width="10%" class="tdtext">
            <input type="text" name="max_car_number" id="max_car_number" value="1" style="text-align:center;width:99%;ime-mode:disabled;background-color:#FFFFAA;" size="5" maxlength="5" onkeyPress="if (event.keyCode!=46 && event.keyCode!=45 && (event.keyCode<48 || event.keyCode>57)) event.returnValue=false" onpaste="return false;" ondragenter="return false" onchange="if(!isnumeric(this.value,0)){this.value=1;};if(this.value=='' || this.value<0){this.value=1;};" Need="1" runat="server">
        </td>
        <td height="24px" width="10%" class="category">排序吗：</td>
        <td height="24px" width="10%" class="tdtext">
             <input type="text" name="time_sort" id="time_sort" value="0" style="text-align:center;width:99%;ime-mode:disabled;background-color:#FFFFAA;" size="5" maxlength="3" onkeyPress="if (event.keyCode!=46 && event.keyCode!=45 && (event.keyCode<48 || event.keyCode>57)) event.returnValue=false" onpaste="return false;" ondragenter="return false" onchange="if(!isnumeric(this.value,0)){this.value=0;};if(this.value=='' || this.value<0){this.value=0;};" Need="1" runat="server">
        </td>
    </tr>
	<tr class="odd">
        <td height="24px" width="10%" class="category">预约的客户：</td>
        <td height="24px" width="3l0%" class="tdtext">
            <input type="text" id="reserve_client_name" name="reserve_client_name" class="Text" value="" style="cursor:pointer;width:99%;" maxlength="100" readonly="readonly" onclick="javascript:window.open('slc_reserve_client_name_list.aspx?lookfor=yes','','toolbar=no,scrollbars=yes,resizable=1,menubar=no,width=640,height=450');" runat="server">
            <input type="hidden" id="reserve_client_code" name="reserve_client_code" class="Text" value="" style="width:99%;" maxlength="100" readonly="readonly" runat="server">
        </td>
        <td height="24px" width="10%" class="category">预约的车牌：</td>
        <td height="24px" width="10%" class="tdtext">
            <input type="text" id="reserve_open_id" name="reserve_open_id" class="Text" value="" style="width:99%;" maxlength="100" readonly="readonly" runat="server">
        </td>
        <td height="24px" width="10%" class="category">预定位置：</td>
        <td height="24px" width="10%" class="tdtext">
            <input type="text" name="reserve_car_no" id="reserve_car_no" value="1" style="text-align:center;width:70%;ime-mode:disabled;" size="5" maxlength="5" onkeyPress="if (event.keyCode!=46 && event.keyCode!=45 && (event.keyCode<48 || event.keyCode>57)) event.returnValue=false" onpaste="return false;" ondragenter="return false" onchange="if(!isnumeric(this.value,2)){this.value=1;};if(this.value=='' || this.value<=0){this.value=1;};" runat="server">#
        </td>
    </tr>
</table>
<br/>
<table border="0" align="center">
	<tr>
		<td align="center">
            <input id="info_id" name="info_id" type="hidden" value="" runat="server">
            <input type="hidden" id="tr_num" name="tr_num" value="" runat="server">
            <input type="hidden" id="submit_str" name="submit_str" value="">
            <input type="button" name="btn_add" id="btn_add" value="添 加" onclick="javascript:check_form('add');">
            <input type="button" name="btn_delete" id="btn_delete" value="删 除" onclick="javascript:check_form('delete');">
            <input type="button" name="btn_clear" id="btn_clear" value="重 置" onclick="document.form1.reset();">
            <input type="button" name="btn_query" id="btn_query" value="返 回" onclick="javascript:history.go(-1);">
		</td>
	</tr>
</table>
</form>
<iframe width="0" height="0" id="hidden_iframe" name="hidden_iframe" style="display:none;"></iframe>
</body>
</html>
