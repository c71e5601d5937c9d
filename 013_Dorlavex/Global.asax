<%@ Application Inherits="Dorlavex.MvcApplication" Language="C#" %>
