<%@ Application Inherits="IISHostedService.Global" Language="C#" %>
