<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_callback_kaoqin_other_user_list_more" %>
