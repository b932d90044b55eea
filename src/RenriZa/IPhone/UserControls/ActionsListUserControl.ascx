<%@ Control Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.UserControls.ActionsListUserControl" %>
<%@ Register TagPrefix="uc" TagName="Pager" Src="~/IPhone/UserControls/PagerWebUserControl.ascx" %>
<asp:MultiView ID="mwActionsList" runat="server">
  <asp:View ID="wNoItems" runat="server"><p>No actions</p></asp:View>
  <asp:View ID="wItemsList" runat="server">
    <asp:Repeater ID="rpActionsInfo" runat="server">
      <ItemTemplate><span class="action-info" data-action="<%# Eval("ActionUniqueName") %>"></span></ItemTemplate>
    </asp:Repeater>
    <ul class="actions" data-entity="<%= CurrentEntityId %>">
      <asp:Repeater ID="rpActions" runat="server" OnItemDataBound="rpActions_ItemDataBound">
        <ItemTemplate>
          <asp:PlaceHolder ID="phFinishPreviousCollapsed" runat="server" Visible="false"></ul></li></asp:PlaceHolder>
          <asp:PlaceHolder ID="plHeader" runat="server"><li class="category"><%# Eval("Category") %></asp:PlaceHolder>
          <asp:PlaceHolder ID="phStartnewCollapsed" runat="server" Visible="false"><ul></asp:PlaceHolder>
          <li class="action" data-navigation='<%# GetRedirectionUrl((DecisionsFramework.ServiceLayer.Actions.BaseActionType)Container.DataItem) %>'><%# Eval("Name") %></li>
        </ItemTemplate>
      </asp:Repeater>
    </ul>
    <uc:Pager ID="pager" runat="server" />
  </asp:View>
</asp:MultiView>
