<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="work_liaison_show.aspx.cs" Inherits="MIS_weixin_oa_work_liaison_show" %>
