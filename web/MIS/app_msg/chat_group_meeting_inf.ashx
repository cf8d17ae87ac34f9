<%@ WebHandler Language="C#" Class="chat_group_meeting_inf" %>
