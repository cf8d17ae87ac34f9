<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_hr_emp_work_arrange" %>
