<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="webreport.aspx.cs" Inherits="WebPortal.webreport" %>
<%@ Register Src="ReportsTree.ascx" TagName="ReportsTree" TagPrefix="dr" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <table>
        <tr>
            <td valign="top"><dr:ReportsTree ID="reportsTree" runat="server" /></td>
            <td valign="top">
                <table>
                    <tr><td><%= ShownName %></td></tr>
                    <tr><td><%= ShownDescription %></td></tr>
                </table>
                <iframe id="WebReportFrame" src="<%= DRFrameSrc %>" width="900" height="700"></iframe>
            </td>
        </tr>
    </table>
</asp:Content>
