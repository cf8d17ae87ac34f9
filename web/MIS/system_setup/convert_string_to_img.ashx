<%@ WebHandler Language="C#" Class="convert_string_to_img" %>
