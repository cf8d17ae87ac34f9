<%@ WebHandler Language="C#" Class="repair_netdisk_company_bug" %>
