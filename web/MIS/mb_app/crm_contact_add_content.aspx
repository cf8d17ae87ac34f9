<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="crm_contact_add_content.aspx.cs" Inherits="MIS_mb_app_crm_contact_add_content" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title></title>
</head>
<body>
<table style="width: 100%;">
<form runat="server" action="crm_contact_add_content.asp" name="form2" method="post">
<tr style="height: 0px;">
	<td style="width: 6%"></td>
	<td style="width: 26%;"></td>
	<td style="width: 64%;"></td>
	<td style="width: 4%"></td>
</tr>
<tr style="display: none;"><td>
	<input type="hidden" value="" id="username" runat="server" />
	<input type="hidden" value="" id="post_url" runat="server" />
	<input type="hidden" value="" id="phone_sn" runat="server" />
	<input type="hidden" value="" id="login_type" runat="server" />
	<input type="hidden" value="<%: frm %>" id="frm" name="frm"/>
</td><td></td><td></td><td></td></tr>
<tr>
    <td><font style="color:red;">*</font></td>
	<td>客户编码</td>
	<td>
        <input placeholder="选择客户" type="text" readonly="" id="own_id" name="own_id" runat="server" onclick="javascript:open_win('crm_client_choose.asp');" />
        <input type="hidden" readonly="" id="belong_client_flow_id" name="belong_client_flow_id" runat="server" />
    </td>
	<td></td>
</tr>
<tr>
	<td><font style="color:red;">*</font></td>
	<td>客户名称</td>
	<td><input placeholder="选择客户" type="text" readonly="" id="belong_client_name" name="belong_client_name" maxlength="100" runat="server" onclick="javascript:open_win('crm_client_choose.asp');" />
        <input type="hidden" value="" id="cid" runat="server" />
    </td>
	<td></td>
</tr>
<tr>
	<td><font style="color:red;">*</font></td>
	<td>联系人姓名</td>
	<td><input placeholder="录入联系人姓名" type="text" id="contact_name" name="contact_name" maxlength="100" runat="server" />
    </td>
	<td></td>
</tr>
<tr>
	<td></td>
	<td>联系人尊称</td>
	<td><input placeholder="录入联系人尊称" type="text" id="contact_nick_name" name="contact_nick_name" maxlength="50" runat="server" />
    </td>
	<td></td>
</tr>
<tr>
	<td></td>
	<td>岗位</td>
	<td><input placeholder="录入联系人岗位" type="text" id="contact_position" name="contact_position" maxlength="50" runat="server" />
    </td>
	<td></td>
</tr>
<tr>
	<td></td>
	<td>电话</td>
	<td><input placeholder="录入电话" type="text" id="contact_tel" name="contact_tel" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr>
	<td></td>
	<td>传真</td>
	<td><input placeholder="录入传真" type="text" id="contact_fax" name="contact_fax" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr>
	<td></td>
	<td>手机</td>
	<td><input placeholder="录入手机" type="text" id="contact_mobile" name="contact_mobile" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr>
	<td></td>
	<td>邮箱</td>
	<td><input placeholder="录入邮箱" type="text" id="contact_email" name="contact_email" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr>
	<td></td>
	<td>QQ</td>
	<td><input placeholder="录入QQ" type="text" id="contact_qq" name="contact_qq" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr>
	<td></td>
	<td>微信</td>
	<td><input placeholder="录入微信" type="text" id="contact_weixin" name="contact_weixin" maxlength="100" runat="server" /></td>
	<td></td>
</tr>
<tr>
	<td></td>
	<td colspan="2" style="text-align: center;">
		<div style="height: 1.6em;">&nbsp;</div> 
		<input type="text" id="sendbtn" value="确认提交" readonly="" runat="server" style="border: 0px;background-color: #00a1ea;color: #fff;text-align: center;border-radius: 0.44em;width:100%;height: 2.6em;font-size:0.9em" onclick="javascript:changebg('sendbtn');checkform();" />
        <input type="hidden" id="submit_check" value="0" runat="server" />
	</td>
	<td></td>
</tr>
<tr>
	<td colspan="5">
	<div style="height: 4em;">&nbsp;</div>        
	</td>
</tr>
</form>
</table>
</body>
</html>
