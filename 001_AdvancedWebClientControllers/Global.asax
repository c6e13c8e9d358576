<%@ Application Inherits="AdvancedWebClient.MvcApplication" Language="C#" %>
