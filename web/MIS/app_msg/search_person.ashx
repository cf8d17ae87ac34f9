<%@ WebHandler Language="C#" Class="chat_search_person" %>
