<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="htmltopdf.aspx.cs" Inherits="WebPortal.htmltopdf" %>
