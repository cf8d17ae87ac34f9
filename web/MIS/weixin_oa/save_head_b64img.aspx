<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_weixin_oa_save_head_b64img" %>
