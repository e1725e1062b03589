<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="filereport.aspx.cs" Inherits="WebPortal.filereport" %>
<%@ Register Src="ReportsTree.ascx" TagName="ReportsTree" TagPrefix="dr" %>
<%@ Register Src="FileTree.ascx" TagName="FileTree" TagPrefix="dr" %>
<%@ Import Namespace="WebPortal" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <table>
        <tr>
            <td valign="top">
                <p><%= DRWeb.GetLangString("REPORTS_LIST") %></p>
                <dr:ReportsTree ID="reportsTree" runat="server" />
                <asp:Panel ID="ReportFilesPanel" runat="server">
                    <p><%= DRWeb.GetLangString("REPORT_FILES") %></p>
                    <%-- a partial postback: the report frame keeps its file while the list is redrawn --%>
                    <asp:UpdatePanel ID="FilesUpdatePanel" runat="server">
                        <ContentTemplate>
                            <%= DRWeb.GetLangString("RADIO_BTN_LISTNAME") %>
                            <asp:RadioButton ID="radioRepName" runat="server" GroupName="ShowFilesAs" AutoPostBack="true" OnCheckedChanged="radioRepName_CheckedChanged" />
                            <%= DRWeb.GetLangString("RADIO_REPORT_NAME") %>
                            <asp:RadioButton ID="radioRepTimestamp" runat="server" GroupName="ShowFilesAs" AutoPostBack="true" OnCheckedChanged="radioRepTimestamp_CheckedChanged" />
                            <%= DRWeb.GetLangString("RADIO_REPORT_TIMESTAMP") %>
                            <dr:FileTree ID="filesTree" runat="server" />
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </asp:Panel>
            </td>
            <td valign="top">
                <table>
                    <tr>
                        <td><%= DRWeb.GetLangString("REPORT_NAME") %></td><td><asp:Label ID="ReportName" runat="server" /></td>
                        <td><asp:HyperLink ID="NewSRGLink" runat="server"><%= DRWeb.GetLangString("NEW_REP") %></asp:HyperLink></td>
                    </tr>
                    <tr>
                        <td><%= DRWeb.GetLangString("DESCRIPTION") %></td><td><asp:Label ID="ReportDescription" runat="server" /></td>
                        <td><asp:HyperLink ID="NewDRGLink" runat="server"><%= DRWeb.GetLangString("NEW_DYN_REP") %></asp:HyperLink></td>
                    </tr>
                    <tr>
                        <td><%= DRWeb.GetLangString("REPORT_FILE_NAME") %></td><td><asp:Label ID="ReportFile" runat="server" /></td>
                        <td><%= DRWeb.GetLangString("REPORT_GENERATED_ON") %> <asp:Label ID="ReportDate" runat="server" /></td>
                    </tr>
                </table>
                <iframe id="ReportFrame" src="<%= DRFrameSrc %>" width="900" height="700"></iframe>
            </td>
        </tr>
    </table>
</asp:Content>
