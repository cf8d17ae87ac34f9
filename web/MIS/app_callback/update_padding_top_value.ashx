<%@ WebHandler Language="C#" Class="update_padding_top_value" %>
