<%@ WebHandler Language="C#" Class="Quavovex_weixin_sms_send" %>
