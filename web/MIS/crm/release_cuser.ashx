<%@ WebHandler Language="C#" Class="release_cuser" %>
