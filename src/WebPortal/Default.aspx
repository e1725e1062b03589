<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="WebPortal.Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpdPanel" runat="server">
        <ContentTemplate>
            <asp:Image ID="WaitImage" runat="server" ImageUrl="~/images/wait.svg" />
            <asp:Label ID="DefaultMessage" runat="server" />
            <asp:Timer ID="ReloadTimer" runat="server" Interval="2000" OnTick="ReloadTimer_Tick" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
