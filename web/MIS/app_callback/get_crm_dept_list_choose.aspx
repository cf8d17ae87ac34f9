<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_get_crm_dept_list_choose" %>
