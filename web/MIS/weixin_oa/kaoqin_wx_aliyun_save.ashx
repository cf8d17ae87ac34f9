<%@ WebHandler Language="C#" Class="kaoqin_wx_aliyun_save" %>
