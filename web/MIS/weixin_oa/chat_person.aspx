<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_chat_person" %>
<div class="weui-cells__title"><%: target_name %></div>
<script type="text/javascript">
    var chat_username = "<%=HttpUtility.JavaScriptStringEncode(target)%>";
    var chat_name = "<%=HttpUtility.JavaScriptStringEncode(target_name)%>";
    var chat_user_innerid="<%=HttpUtility.JavaScriptStringEncode(target_innerid)%>";
    var chat_user_openid = "<%=HttpUtility.JavaScriptStringEncode(target_openid)%>";
    var username="<%=HttpUtility.JavaScriptStringEncode(username)%>";
    var user_innerid="<%=HttpUtility.JavaScriptStringEncode(user_innerid)%>";
</script>
