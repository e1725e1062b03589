<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WaitReport.aspx.cs" Inherits="WebPortal.WebAPI.WaitReport" %>
<!DOCTYPE html>
<html>
<head><title>Report generation</title></head>
<body>
    <form id="MainForm" runat="server">
        <asp:ScriptManager ID="ScriptManager" runat="server" />
        <asp:UpdatePanel ID="TimerUpdPanel" runat="server">
            <ContentTemplate>
                <asp:Timer ID="WaitTimer" runat="server" Interval="1000" OnTick="WaitTimer_Tick" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="ContentUpdatePanel" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:Image ID="WaitImage" runat="server" ImageUrl="~/images/wait.svg" />
                <asp:Label ID="MessageTex" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
