<%@ WebHandler Language="C#" Class="imap_get_list_byuser2" %>
