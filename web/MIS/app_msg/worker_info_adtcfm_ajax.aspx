<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_worker_info_adtcfm_ajax" %>
