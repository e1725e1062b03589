<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="waitnoui.aspx.cs" Inherits="WebPortal.waitnoui" %>
