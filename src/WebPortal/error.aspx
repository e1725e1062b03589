<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="error.aspx.cs" Inherits="WebPortal.error" %>
<%@ Import Namespace="WebPortal" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3><%= DRWeb.GetLangString("MSG_LAST_RUN_ERRORS") %></h3>
    <asp:Label ID="ErrorMsg" runat="server" CssClass="error" />
    <p><a href="main.aspx"><%= DRWeb.GetLangString("BACK_TO_MAIN") %></a></p>
</asp:Content>
