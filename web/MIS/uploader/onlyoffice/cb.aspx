<%@ Page Language="C#" AutoEventWireup="true" Inherits="mis_uploader_onlyoffice_cb" %>
