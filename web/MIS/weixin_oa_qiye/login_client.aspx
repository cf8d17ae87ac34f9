<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_qiye_login_client" %>
