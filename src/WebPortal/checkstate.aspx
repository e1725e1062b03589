<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="checkstate.aspx.cs" Inherits="WebPortal.checkstate" %>
