<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_worker_birthday_list_ajax" %>
