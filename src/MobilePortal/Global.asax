<%@ Application Codebehind="Global.asax.cs" Inherits="MobilePortal.Global" Language="C#" %>
