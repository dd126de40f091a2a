<%@ Application Inherits="Nebulosa.MvcApplication" Language="C#" %>
