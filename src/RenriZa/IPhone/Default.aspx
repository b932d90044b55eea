<%@ Page Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.Default" %>
