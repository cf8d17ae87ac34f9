<%@ Page Language="C#" AutoEventWireup="true" Inherits="get_real_ip" %>
