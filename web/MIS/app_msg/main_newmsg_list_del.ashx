<%@ WebHandler Language="C#" Class="main_newmsg_list_del" %>
