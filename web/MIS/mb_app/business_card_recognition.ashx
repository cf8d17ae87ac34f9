<%@ WebHandler Language="C#" Class="business_card_recognition" %>
