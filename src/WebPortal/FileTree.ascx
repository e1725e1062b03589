<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="FileTree.ascx.cs" Inherits="WebPortal.FileTree" %>
<%@ Register TagPrefix="wc" Namespace="WebCore" Assembly="WebCore" %>
<wc:FileTree ID="treeMain" runat="server" OnSelectedNodeChanged="treeMain_SelectedNodeChanged" OnLoad="treeMain_Load" />
