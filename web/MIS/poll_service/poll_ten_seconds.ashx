<%@ WebHandler Language="C#" Class="poll_ten_seconds" %>
