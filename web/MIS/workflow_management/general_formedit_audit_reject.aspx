<%@ Page Language="C#" AutoEventWireup="true" Inherits="mis_workflow_management_general_formedit_audit_reject" %>
