<%@ WebHandler Language="C#" Class="kaoqin_wx_localserver_save" %>
