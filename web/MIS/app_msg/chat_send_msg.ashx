<%@ WebHandler Language="C#" Class="chat_send_msg" %>
