<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="webreport.aspx.cs" Inherits="WebPortal.webreport" %>
<%@ Register Src="ReportsTree.ascx" TagName="ReportsTree" TagPrefix="dr" %>
<%@ Import Namespace="WebPortal" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <table>
        <tr>
            <td valign="top">
                <p><%= DRWeb.GetLangString("REPORTS_LIST") %></p>
                <dr:ReportsTree ID="reportsTree" runat="server" />
            </td>
            <td valign="top">
                <table id="idTableNames" runat="server">
                    <tr><td><%= DRWeb.GetLangString("REPORT_NAME") %></td><td><%= HttpUtility.HtmlEncode(ShownName) %></td></tr>
                    <tr><td><%= DRWeb.GetLangString("DESCRIPTION") %></td><td><%= HttpUtility.HtmlEncode(ShownDescription) %></td></tr>
                </table>
                <iframe id="WebReportFrame" src="<%= DRFrameSrc %>" width="900" height="700"></iframe>
            </td>
        </tr>
    </table>
</asp:Content>
