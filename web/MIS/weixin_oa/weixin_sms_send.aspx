<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_weixin_sms_send" %>
