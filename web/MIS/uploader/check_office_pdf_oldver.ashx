<%@ WebHandler Language="C#" Class="check_office_pdf_oldver" %>
