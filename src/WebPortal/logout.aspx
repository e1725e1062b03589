<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="logout.aspx.cs" Inherits="WebPortal.logout" %>
<%@ Import Namespace="WebPortal" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p><a href="Default.aspx"><%= DRWeb.GetLangString("LOGIN") %></a></p>
</asp:Content>
