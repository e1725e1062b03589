<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="drg.aspx.cs" Inherits="WebPortal.drg" %>
