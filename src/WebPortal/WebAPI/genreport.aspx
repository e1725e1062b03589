<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="genreport.aspx.cs" Inherits="WebPortal.WebAPI.genreport" %>
<!DOCTYPE html>
<html>
<head><title>Report generation</title></head>
<body>
    <form id="MainForm" runat="server">
        <asp:Label ID="MessageText" runat="server" />
    </form>
</body>
</html>
