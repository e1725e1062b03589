<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="main.aspx.cs" Inherits="WebPortal.main" %>
<%@ Register Src="TreeBrowser.ascx" TagName="TreeBrowser" TagPrefix="dr" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <dr:TreeBrowser ID="treeBrowser" runat="server" />
</asp:Content>
