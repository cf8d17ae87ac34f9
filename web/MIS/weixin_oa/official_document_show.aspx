<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="official_document_show.aspx.cs" Inherits="MIS_weixin_oa_official_document_show" %>
<div style="min-height:100%;background-color:#ffffff;">
<input type="hidden" name="user_username" id="user_username" runat="server" value="" />
	<table border="0" cellpadding="0" cellspacing="0" width="100%" style="table-layout:fixed;" align="center">
    <tr>
		<td style="vertical-align:top;padding:1em;">
            <div style="text-align:center;font-size:1.4em;margin:0.4em 0 0 0;"><%: doc_title %></div>
            <div style="margin:1em 0 0 0;line-height:160%;"><%=doc_content%></div>
        </td>
	</tr>
	</table>
</div>
