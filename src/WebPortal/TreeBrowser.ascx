<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="TreeBrowser.ascx.cs" Inherits="WebPortal.TreeBrowser" %>
<%@ Register TagPrefix="tb" Namespace="TreeBrowserTable" Assembly="WebPortal" %>
<%@ Import Namespace="WebPortal" %>
<p><%= DRWeb.GetLangString("CURRENT_LEVEL") %> <asp:Label ID="CurrentPathLabel" runat="server" /></p>
<tb:TreeBrowserTable ID="BrosweTable" runat="server" CellSpacing="0">
    <asp:TableHeaderRow ID="HeadRow" runat="server">
        <asp:TableHeaderCell ID="NameCol" runat="server"><%= DRWeb.GetLangString("REPORT_NAME") %></asp:TableHeaderCell>
        <asp:TableHeaderCell ID="FormatsCol" runat="server"><%= DRWeb.GetLangString("REPORT_FORMATS") %></asp:TableHeaderCell>
        <asp:TableHeaderCell ID="DescCol" runat="server"><%= DRWeb.GetLangString("DESCRIPTION") %></asp:TableHeaderCell>
        <asp:TableHeaderCell ID="LastGenCol" runat="server"><%= DRWeb.GetLangString("LAST_UPDATE") %></asp:TableHeaderCell>
        <asp:TableHeaderCell ID="NewCol" runat="server"><%= DRWeb.GetLangString("GENERATE") %></asp:TableHeaderCell>
    </asp:TableHeaderRow>
</tb:TreeBrowserTable>
