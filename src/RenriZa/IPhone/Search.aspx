<%@ Page Language="C#" MasterPageFile="~/IPhone/Application.Master" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.Search" %>
<%@ Register TagPrefix="uc" TagName="Pager" Src="~/IPhone/UserControls/PagerWebUserControl.ascx" %>
<asp:Content ContentPlaceHolderID="bodyPlaceHolder" runat="server">
  <a class="back" href="<%= GetBackPath() %>">Back</a>
  <div class="simple"><asp:TextBox ID="tbSearchText" runat="server" /><asp:Button ID="bSearch" runat="server" Text="Search" OnClick="bSearchClick_Click" CausesValidation="false" /></div>
  <ul class="results">
    <asp:Repeater ID="rpItems" runat="server">
      <ItemTemplate><li data-id="<%# Eval("Id") %>"><%# Server.HtmlEncode((string)Eval("EntityName")) %></li></ItemTemplate>
    </asp:Repeater>
  </ul>
  <uc:Pager ID="pager" runat="server" />
  <div class="advanced">
    <asp:TextBox ID="tbAdvancedSearchText" runat="server" />
    <asp:DropDownList ID="ddTypesList" runat="server" />
    <asp:TextBox ID="tbCreatedBy" runat="server" />
    <asp:TextBox ID="tbModifiedBy" runat="server" />
    <asp:TextBox ID="tbCreatedInNumber" runat="server" />
    <asp:DropDownList ID="ddCreatedInUnit" runat="server"><asp:ListItem>Days</asp:ListItem><asp:ListItem>Months</asp:ListItem><asp:ListItem>Years</asp:ListItem></asp:DropDownList>
    <asp:RegularExpressionValidator ID="rexpValCreatedIn" runat="server" ControlToValidate="tbCreatedInNumber" ValidationExpression="^\d*$" ErrorMessage="A number" EnableClientScript="false" />
    <asp:TextBox ID="tbModifiedInNumber" runat="server" />
    <asp:DropDownList ID="ddModifiedInUnit" runat="server"><asp:ListItem>Days</asp:ListItem><asp:ListItem>Months</asp:ListItem><asp:ListItem>Years</asp:ListItem></asp:DropDownList>
    <asp:RegularExpressionValidator ID="rexpValModifiedIn" runat="server" ControlToValidate="tbModifiedInNumber" ValidationExpression="^\d*$" ErrorMessage="A number" EnableClientScript="false" />
    <asp:Button ID="bAdvancedSearch" runat="server" Text="Search" OnClick="bAdvancedSearchClick_Click" />
  </div>
</asp:Content>
