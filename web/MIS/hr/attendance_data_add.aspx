<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_hr_attendance_data_add" %>
