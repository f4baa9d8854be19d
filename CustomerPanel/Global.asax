<%@ Application Codebehind="Global.asax.cs" Inherits="CustomerPanel.MvcApplication" Language="C#" %>
