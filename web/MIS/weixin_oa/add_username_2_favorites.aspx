<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="add_username_2_favorites.aspx.cs" Inherits="MIS_weixin_oa_add_username_2_favorites" %>
