<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="wait.aspx.cs" Inherits="WebPortal.wait" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UpdPanel" runat="server">
        <ContentTemplate>
            <asp:Image ID="WaitImage" runat="server" ImageUrl="~/images/wait.svg" />
            <asp:Label ID="WaitMessageLabel" runat="server" Visible="false" />
            <asp:Timer ID="WaitTimer" runat="server" Interval="1000" OnTick="WaitTimer_Tick" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Button ID="CancelButton" runat="server" OnClick="CancelButton_Click" />
</asp:Content>
