<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ReportsTree.ascx.cs" Inherits="WebPortal.ReportsTree" %>
<%@ Register TagPrefix="wc" Namespace="WebCore" Assembly="WebCore" %>
<wc:ReportTree ID="treeMain" runat="server" OnSelectedNodeChanged="treeMain_SelectedNodeChanged" OnLoad="treeMain_Load" />
