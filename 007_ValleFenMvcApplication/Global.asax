<%@ Application Inherits="ValleFenMvcApplication.MvcApplication" Language="C#" %>
