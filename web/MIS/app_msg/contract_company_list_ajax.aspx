<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_contract_company_list_ajax" %>
