<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="login.aspx.cs" Inherits="WebPortal.login" %>
<%@ Import Namespace="WebPortal" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p><%= DRWeb.GetLangString("PLEASE_NAME_PWD_GO") %></p>
    <table>
        <tr><td><%= DRWeb.GetLangString("LOGIN") %></td><td><asp:TextBox ID="Login" runat="server" /></td></tr>
        <tr><td><%= DRWeb.GetLangString("PASSWORD") %></td><td><asp:TextBox ID="Password" runat="server" TextMode="Password" /></td></tr>
    </table>
    <asp:Button ID="BtnLogin" runat="server" OnClick="BtnLogin_Click" />
    <asp:Label ID="MessageLabel" runat="server" Visible="false" CssClass="error" />
</asp:Content>
