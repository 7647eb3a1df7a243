<%@ Application Inherits="WebTestCaptcha.MvcApplication" Language="C#" %>
