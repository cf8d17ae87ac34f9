<%@ WebHandler Language="C#" Class="chat_person_history" %>
