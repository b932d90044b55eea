<%@ Page Language="C#" MasterPageFile="~/IPhone/Application.Master" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.Folder" %>
<%@ Register TagPrefix="uc" TagName="SearchBar" Src="~/IPhone/UserControls/SearchBarWebUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="BreadCrumb" Src="~/IPhone/UserControls/BreadCrumbWebUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="UserFilter" Src="~/IPhone/UserControls/UserFilterWebUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="Pager" Src="~/IPhone/UserControls/PagerWebUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="ActionsList" Src="~/IPhone/UserControls/ActionsListUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="Details" Src="~/IPhone/UserControls/DetailsUserControl.ascx" %>
<asp:Content ContentPlaceHolderID="bodyPlaceHolder" runat="server">
  <uc:SearchBar ID="searchBar" runat="server" />
  <uc:BreadCrumb ID="breadCrumb" runat="server" />
  <div class="tabs" data-tab="<%= GetCurrentTabIndex() %>"></div>
  <uc:UserFilter ID="userFilter" runat="server" />
  <ul class="items">
    <asp:Repeater ID="rpItems" runat="server">
      <ItemTemplate><li><a href="<%# GetPath((Decisions.IPhoneWebApp.AppCode.Concrete.FolderContentItem)Container.DataItem) %>"><%# Server.HtmlEncode(TrimEntityName((Decisions.IPhoneWebApp.AppCode.Concrete.FolderContentItem)Container.DataItem)) %></a> <span class="type"><%# Eval("TypeName") %></span></li></ItemTemplate>
    </asp:Repeater>
  </ul>
  <asp:Panel ID="pShowHiddenItems" runat="server" Visible="false"><asp:LinkButton ID="lbShowHiddenItems" runat="server" Text="Show hidden items" OnClick="lbShowHiddenItems_Click" /></asp:Panel>
  <uc:Pager ID="pager" runat="server" />
  <input type="hidden" id="hiddenActionId" runat="server" />
  <asp:LinkButton ID="lbExecuteAction" runat="server" Text="Run action" OnClick="lbExecuteAction_Click" />
  <uc:ActionsList ID="actionsList" runat="server" />
  <uc:Details ID="details" runat="server" />
</asp:Content>
