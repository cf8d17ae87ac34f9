<%@ WebHandler Language="C#" Class="chat_fav_list" %>
