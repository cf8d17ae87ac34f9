<%@ WebHandler Language="C#" Class="abnormal_order_notice_get" %>
