<%@ Application Codebehind="Global.asax.cs" Inherits="WebPortal.Global" Language="C#" %>
