<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_chat_group_select_member" %>
<form runat="server"><select id="select_list_user_slcdept" runat="server"></select></form>
