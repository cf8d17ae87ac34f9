<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="delete_username_from_favorites.aspx.cs" Inherits="MIS_weixin_oa_delete_username_from_favorites" %>
