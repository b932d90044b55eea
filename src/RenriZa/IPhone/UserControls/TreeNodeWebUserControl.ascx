<%@ Control Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.UserControls.TreeNodeWebUserControl" %>
<li class="level<%= CurrentLevel %>">
  <asp:CheckBox ID="cbFavorites" runat="server" Enabled="false" />
  <a href="<%= NodePath %>"><%= Server.HtmlEncode(FolderWrapper.Folder.FolderName) %></a>
  <ul><asp:PlaceHolder ID="phChildNodes" runat="server" /></ul>
</li>
