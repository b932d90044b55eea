<%@ Control Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.UserControls.SearchBarWebUserControl" %>
<div class="searchbar"><asp:TextBox ID="tbSearch" runat="server" /><asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" /></div>
