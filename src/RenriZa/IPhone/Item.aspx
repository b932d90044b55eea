<%@ Page Language="C#" MasterPageFile="~/IPhone/Application.Master" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.Item" %>
<%@ Register TagPrefix="uc" TagName="BreadCrumb" Src="~/IPhone/UserControls/BreadCrumbWebUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="ActionsList" Src="~/IPhone/UserControls/ActionsListUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="Details" Src="~/IPhone/UserControls/DetailsUserControl.ascx" %>
<asp:Content ContentPlaceHolderID="bodyPlaceHolder" runat="server">
  <uc:BreadCrumb ID="breadCrumb" runat="server" />
  <h2><%= Server.HtmlEncode(CurrentEntity.EntityName) %></h2>
  <input type="hidden" id="hiddenActionId" runat="server" />
  <asp:LinkButton ID="lbExecuteAction" runat="server" Text="Run action" />
  <uc:ActionsList ID="actionsList" runat="server" />
  <uc:Details ID="details" runat="server" />
</asp:Content>
