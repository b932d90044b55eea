<%@ Page Language="C#" MasterPageFile="~/IPhone/Application.Master" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.Login" %>
<asp:Content ContentPlaceHolderID="bodyPlaceHolder" runat="server">
  <asp:Label ID="lbInvalidUsername" runat="server" Visible="false" />
  <asp:TextBox ID="tbUserName" runat="server" />
  <asp:RequiredFieldValidator ID="rqValUsername" runat="server" ControlToValidate="tbUserName" ErrorMessage="User name is required" EnableClientScript="false" />
  <asp:RegularExpressionValidator ID="regexpValUsername" runat="server" ControlToValidate="tbUserName" ValidationExpression="^\S+$" ErrorMessage="No spaces" EnableClientScript="false" />
  <asp:TextBox ID="tbPassword" runat="server" TextMode="Password" />
  <asp:RequiredFieldValidator ID="PasswordRequired" runat="server" ControlToValidate="tbPassword" ErrorMessage="Password is required" EnableClientScript="false" />
  <asp:CheckBox ID="cbRememberMe" runat="server" Text="Remember me" />
  <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
</asp:Content>
