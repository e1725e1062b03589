<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="welcome.aspx.cs" Inherits="WebPortal.welcome" %>
<%@ Import Namespace="WebPortal" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p><%= DRWeb.GetLangString("STATIONS_LIST") %></p>
    <asp:DropDownList ID="stationList" runat="server" />
    <asp:Button ID="Go" runat="server" OnClick="Go_Click" />
    <p><a href="main.aspx"><%= DRWeb.GetLangString("BACK_TO_MAIN") %></a></p>
</asp:Content>
