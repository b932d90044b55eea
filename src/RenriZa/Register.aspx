<%@ Page Language="C#" Inherits="RenriZa.Register" %>
<!DOCTYPE html>
<html>
<head><title>Register</title></head>
<body>
  <form id="Login" runat="server">
    <h1>Register</h1>
    <asp:Label ID="lbl_Label" runat="server" ForeColor="Red" Visible="false" />
    <p><label>E-mail <asp:TextBox ID="txt_Email" runat="server" /></label>
      <asp:RequiredFieldValidator ID="valIDate_UsernameRequired" runat="server" ControlToValidate="txt_Email" ErrorMessage="E-mail is required" Display="Dynamic" />
      <asp:RegularExpressionValidator ID="valIDate_UserEmail" runat="server" ControlToValidate="txt_Email" ValidationExpression="^[^@\s]+@[^@\s]+\.[^@\s]+$" ErrorMessage="Enter a valid e-mail address" Display="Dynamic" /></p>
    <p><label>Confirm e-mail <asp:TextBox ID="txt_Confirm_Email" runat="server" /></label>
      <asp:CompareValidator ID="valIDate_ConfirmEmail" runat="server" ControlToValidate="txt_Confirm_Email" ControlToCompare="txt_Email" ErrorMessage="The e-mail addresses do not match" Display="Dynamic" /></p>
    <p><label>Password <asp:TextBox ID="txt_Password" runat="server" TextMode="Password" /></label>
      <asp:RequiredFieldValidator ID="valIDate_password" runat="server" ControlToValidate="txt_Password" ErrorMessage="Password is required" Display="Dynamic" /></p>
    <p><label>Confirm password <asp:TextBox ID="txt_Confirm_password" runat="server" TextMode="Password" /></label>
      <asp:RequiredFieldValidator ID="rfv_ConfirmPassword" runat="server" ControlToValidate="txt_Confirm_password" ErrorMessage="Confirm the password" Display="Dynamic" />
      <asp:CompareValidator ID="valIDate_ConfirmPassword" runat="server" ControlToValidate="txt_Confirm_password" ControlToCompare="txt_Password" ErrorMessage="The passwords do not match" Display="Dynamic" /></p>
    <p><label>Name <asp:TextBox ID="txt_Name" runat="server" /></label></p>
    <p><label>Address <asp:TextBox ID="txt_Address" runat="server" /></label></p>
    <p><label>City <asp:TextBox ID="txt_City" runat="server" /></label></p>
    <p><label>State <asp:TextBox ID="txt_State" runat="server" /></label></p>
    <p><label>ZIP <asp:TextBox ID="txt_ZIP" runat="server" /></label>
      <asp:RegularExpressionValidator ID="rev_ZipCode" runat="server" ControlToValidate="txt_ZIP" ValidationExpression="^[0-9A-Za-z \-]{3,10}$" ErrorMessage="Enter a valid ZIP code" Display="Dynamic" /></p>
    <p><label>Phone <asp:TextBox ID="txt_Phone" runat="server" /></label>
      <asp:RegularExpressionValidator ID="rev_PhoneNumber" runat="server" ControlToValidate="txt_Phone" ValidationExpression="^[0-9+()\- ]{5,20}$" ErrorMessage="Enter a valid phone number" Display="Dynamic" /></p>
    <div id="terms_of_service" runat="server"><h2>Terms of service</h2></div>
    <p><asp:Button ID="btn_Register" runat="server" Text="Register" OnClick="btn_Register_Click" /></p>
  </form>
</body>
</html>
