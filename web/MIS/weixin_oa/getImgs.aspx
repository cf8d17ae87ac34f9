<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_getImgs" %>
