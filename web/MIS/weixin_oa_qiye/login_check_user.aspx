<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_login_check_user" %>
