<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_contract_worker_list_ajax" %>
