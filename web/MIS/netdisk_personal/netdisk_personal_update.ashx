<%@ WebHandler Language="C#" Class="netdisk_personal_update" %>
