<%@ WebHandler Language="C#" Class="notice_list_ajax_content" %>
