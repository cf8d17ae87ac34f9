<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_kaoqin_list_other" %>
<script type="text/javascript">var username = "<%=HttpUtility.JavaScriptStringEncode(username)%>";</script>
