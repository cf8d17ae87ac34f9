<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_workflow_add_list_ajax" %>
