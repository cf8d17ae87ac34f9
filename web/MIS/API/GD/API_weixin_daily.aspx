<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_API_GD_API_weixin_daily" %>
