<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_uploader_preview_oldver" %>
