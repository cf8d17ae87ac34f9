<%@ WebHandler Language="C#" Class="client_login_userid_info_ajax" %>
