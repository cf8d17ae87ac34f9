<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_dingding_oa_dd_login_check_user" %>
