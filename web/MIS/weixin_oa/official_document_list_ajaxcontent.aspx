<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="official_document_list_ajaxcontent.aspx.cs" Inherits="MIS_weixin_oa_official_document_list_ajaxcontent" %>
