<%@ Page Language="C#" Inherits="RenriZa.ChangePassword" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Change password</title></head>
<body>
  <div id="mainForm" runat="server">
    <form id="Form1" runat="server">
      <h1 id="pHeader">Change password</h1>
      <p><asp:Label ID="lbl_error" runat="server" ForeColor="Red" Visible="false" /></p>
      <div id="hide_on_change_password" runat="server">
        <p id="user_name_container"><asp:Label ID="lbl_login_username" runat="server" Text="User name:" AssociatedControlID="txt_login_username" /> <asp:TextBox ID="txt_login_username" runat="server" />
          <asp:RequiredFieldValidator ID="valIDate_UsernameRequired" runat="server" ControlToValidate="txt_login_username" ErrorMessage="User name is required" Display="Dynamic" /></p>
        <p><asp:Label ID="lblPassword" runat="server" Text="Password:" AssociatedControlID="txt_Password" /> <asp:TextBox ID="txt_Password" runat="server" TextMode="Password" />
          <asp:RequiredFieldValidator ID="valIDate_Password" runat="server" ControlToValidate="txt_Password" ErrorMessage="Password is required" Display="Dynamic" /></p>
        <p><asp:Label ID="lblNewPassword" runat="server" Text="New password:" AssociatedControlID="txt_NewPassword" /> <asp:TextBox ID="txt_NewPassword" runat="server" TextMode="Password" />
          <asp:RequiredFieldValidator ID="valIDate_NewPassword" runat="server" ControlToValidate="txt_NewPassword" ErrorMessage="New password is required" Display="Dynamic" /></p>
        <p><asp:Label ID="lblConfirmPassword" runat="server" Text="Confirm password:" AssociatedControlID="txt_ConfirmPassword" /> <asp:TextBox ID="txt_ConfirmPassword" runat="server" TextMode="Password" />
          <asp:RequiredFieldValidator ID="valIDate_ConfirmPassword" runat="server" ControlToValidate="txt_ConfirmPassword" ErrorMessage="Confirm the password" Display="Dynamic" />
          <asp:CompareValidator ID="comparePassword" runat="server" ControlToValidate="txt_ConfirmPassword" ControlToCompare="txt_NewPassword" ErrorMessage="The passwords do not match" Display="Dynamic" /></p>
        <p><asp:Button ID="btn_Submit" runat="server" Text="Change password" OnClick="btn_Submit_Click" /></p>
      </div>
      <p><asp:HyperLink ID="lnkGoBackToLogin" runat="server" NavigateUrl="~/Login.aspx" Text="Back to sign in" /></p>
    </form>
  </div>
</body>
</html>
