<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ToolBar.ascx.cs" Inherits="WebPortal.ToolBar" %>
<asp:Panel ID="ToolBarPanel" runat="server" CssClass="toolbar">
    <asp:HyperLink ID="HomeLink" runat="server" NavigateUrl="~/main.aspx"><%= WebPortal.DRWeb.GetLangString("BACK_TO_MAIN") %></asp:HyperLink>
    <asp:HyperLink ID="ReloadLink" runat="server" NavigateUrl="~/Default.aspx?Reload=1"><%= WebPortal.DRWeb.GetLangString("REFRESH_CURRENT_VIEW") %></asp:HyperLink>
    <asp:HyperLink ID="LogoutLink" runat="server" NavigateUrl="~/logout.aspx"><%= WebPortal.DRWeb.GetLangString("LOGOUT") %></asp:HyperLink>
    <asp:HyperLink ID="HyperLink1" runat="server" Visible="false" />
    <asp:HyperLink ID="HyperLink2" runat="server" Visible="false" />
    <asp:HyperLink ID="HyperLink3" runat="server" Visible="false" />
</asp:Panel>
