<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="generate.aspx.cs" Inherits="WebPortal.generate" %>
