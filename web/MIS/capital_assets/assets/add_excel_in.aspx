<%@ Page Language="C#" AutoEventWireup="true" Inherits="MIS_capital_assets_assets_add_excel_in" %>
