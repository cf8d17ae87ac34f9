<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_mb_app_crm_client_edit" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title></title></head>
<body>
<form id="Form1" runat="server">
<input type="hidden" id="username" runat="server" />
<input type="hidden" id="post_url" runat="server" />
<input type="hidden" id="phone_sn" runat="server" />
<input type="hidden" id="login_type" runat="server" />
<input type="hidden" id="page_sn" runat="server" />
<input type="text" id="cCompany" runat="server" />
<input type="text" id="cTel" runat="server" />
<input type="text" id="cAddress" runat="server" />
<select id="client_property" runat="server"></select>
<input type="text" id="cUser" runat="server" />
<input type="hidden" id="cUsername" runat="server" />
<select id="client_status" runat="server"></select>
<select id="client_protect_status" runat="server"></select>
<input type="text" id="c_flow_id" runat="server" />
<input type="hidden" id="cId" runat="server" />
<input type="text" id="c_own_id" runat="server" />
<input type="text" id="industry_all_name" runat="server" />
<input type="hidden" id="industry_all_code" runat="server" />
<input type="hidden" id="industry_innerid" runat="server" />
<input type="text" id="cFax" runat="server" />
<input type="text" id="client_post" runat="server" />
<input type="text" id="cEmail" runat="server" />
<input type="text" id="area_all_name" runat="server" />
<input type="hidden" id="area_all_code" runat="server" />
<input type="hidden" id="area_innerid" runat="server" />
<input type="text" id="city_all_name" runat="server" />
<input type="hidden" id="city_all_code" runat="server" />
<input type="hidden" id="city_innerid" runat="server" />
<select id="client_size" runat="server"></select>
<select id="client_operation" runat="server"></select>
<select id="client_finances" runat="server"></select>
<input type="text" id="sendbtn" runat="server" />
<input type="hidden" id="all_file_id" runat="server" />
</form>
</body>
</html>
