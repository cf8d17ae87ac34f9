<%@ WebHandler Language="C#" Class="salary_excel_save" %>
