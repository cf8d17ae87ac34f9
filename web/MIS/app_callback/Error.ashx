<%@ WebHandler Language="C#" Class="chkerror" %>
