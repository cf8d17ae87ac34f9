<%@ WebHandler Language="C#" Class="chat_group_add" %>
