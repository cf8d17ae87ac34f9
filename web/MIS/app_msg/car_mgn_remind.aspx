<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="car_mgn_remind.aspx.cs" Inherits="MIS_app_msg_car_mgn_remind" %>
