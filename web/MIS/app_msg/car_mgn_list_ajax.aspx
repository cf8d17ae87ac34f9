<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_app_msg_car_mgn_list_ajax" %>
