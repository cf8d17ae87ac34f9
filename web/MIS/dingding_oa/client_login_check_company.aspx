<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_dingding_oa_login_check_company" %>
