<%@ Page Language="C#" MasterPageFile="~/IPhone/Application.Master" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.Folders" %>
<%@ Register TagPrefix="uc" TagName="TreeNode" Src="~/IPhone/UserControls/TreeNodeWebUserControl.ascx" %>
<asp:Content ContentPlaceHolderID="bodyPlaceHolder" runat="server">
  <h2>Folders</h2>
  <ul class="tree">
    <asp:Repeater ID="rptTree" runat="server" OnItemDataBound="rptTree_ItemsDataBound">
      <ItemTemplate><uc:TreeNode ID="treeNode" runat="server" /></ItemTemplate>
    </asp:Repeater>
  </ul>
  <h2>Recent</h2>
  <ul class="recent">
    <asp:Repeater ID="rptRecent" runat="server" OnItemDataBound="rptRecent_ItemDataBound">
      <ItemTemplate><li><asp:CheckBox ID="cbFavoritesRecent" runat="server" Enabled="false" />
        <a href="FavoritesController.aspx?folderId=<%# Eval("Folder.FolderID") %>&amp;operation=Add-To-Favorites">&#9734;</a>
        <%# Eval("Folder.FolderName") %></li></ItemTemplate>
    </asp:Repeater>
  </ul>
  <h2>Favorites</h2>
  <ul class="favorites">
    <asp:Repeater ID="rptFavorites" runat="server">
      <ItemTemplate><li><%# Eval("EntityName") %>
        <a href="FavoritesController.aspx?folderId=<%# Eval("FolderID") %>&amp;operation=Remove-From-Favorites">remove</a></li></ItemTemplate>
    </asp:Repeater>
  </ul>
</asp:Content>
