<%@ WebHandler Language="C#" Class="delete_temp_directory" %>
