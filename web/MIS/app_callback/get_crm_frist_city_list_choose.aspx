<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_get_crm_frist_city_list_choose" %>
