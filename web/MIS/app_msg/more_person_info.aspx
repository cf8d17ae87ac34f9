<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_more_person_info" %>
