<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="main_mydesk.aspx.cs" Inherits="MIS_app_msg_main_mydesk" %>

  <div>
   <%= send_content %>
  </div>
  <div style="height:50px;">&nbsp;</div>
