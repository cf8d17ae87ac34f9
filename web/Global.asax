<%@ Application Language="C#" Inherits="ASP.global_asax" ClassName="site_global_asax" %>
