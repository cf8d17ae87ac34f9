<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_get_crm_frist_industry_list_choose" %>
