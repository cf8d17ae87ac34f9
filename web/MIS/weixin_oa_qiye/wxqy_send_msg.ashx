<%@ WebHandler Language="C#" Class="wxqy_send_msg" %>
