<%@ WebHandler Language="C#" Class="imap_update_foldername" %>
