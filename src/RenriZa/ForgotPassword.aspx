<%@ Page Language="C#" Inherits="RenriZa.ForgotPassword" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Password assistance</title></head>
<body>
  <form id="Login" runat="server">
    <h1>Password assistance</h1>
    <p><asp:Label ID="lbl_error" runat="server" ForeColor="Red" Visible="false" /> <asp:HyperLink ID="loginLink" runat="server" Visible="false" /></p>
    <p id="enterUserNamePasswordMessage" runat="server">Enter your user name and choose how to recover your password.</p>
    <p><asp:Label ID="lbl_login_username" runat="server" Text="User name" AssociatedControlID="txt_login_username" /> <asp:TextBox ID="txt_login_username" runat="server" />
      <asp:RequiredFieldValidator ID="validate_UsernameRequired" runat="server" ControlToValidate="txt_login_username" ErrorMessage="User name is required" Display="Dynamic" /></p>
    <p><asp:Label ID="ChooseAssistanceOptionMessage" runat="server" Text="How do you want to recover your password?" /></p>
    <asp:RadioButtonList ID="rbl_Choose_Assistance_Option" runat="server">
      <asp:ListItem Value="answer-security-question" Selected="True">Answer my security question</asp:ListItem>
      <asp:ListItem Value="send-reset-link">Send me a reset link</asp:ListItem>
    </asp:RadioButtonList>
    <div id="securityAnswerDiv" runat="server" visible="false">
      <p><asp:Label ID="lbl_question" runat="server" /></p>
      <p><asp:Label ID="lbl_security_answer" runat="server" Text="Answer" AssociatedControlID="txt_security_answer" /> <asp:TextBox ID="txt_security_answer" runat="server" />
        <asp:RequiredFieldValidator ID="validate_SecurityAnswerRequired" runat="server" ControlToValidate="txt_security_answer" ErrorMessage="Answer is required" Display="Dynamic" />
        <asp:Label ID="lbl_Security_Answer_Error" runat="server" ForeColor="Red" Visible="false" /></p>
    </div>
    <div id="passwordDiv" runat="server" visible="false">
      <p><asp:Label ID="lblNewPassword" runat="server" Text="New password" AssociatedControlID="txt_NewPassword" /> <asp:TextBox ID="txt_NewPassword" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="validate_NewPassword" runat="server" ControlToValidate="txt_NewPassword" ErrorMessage="New password is required" Display="Dynamic" /></p>
      <p><asp:Label ID="lblConfirmPassword" runat="server" Text="Confirm password" AssociatedControlID="txt_ConfirmPassword" /> <asp:TextBox ID="txt_ConfirmPassword" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="validate_ConfirmPassword" runat="server" ControlToValidate="txt_ConfirmPassword" ErrorMessage="Confirm the password" Display="Dynamic" />
        <asp:CompareValidator ID="comparePassword" runat="server" ControlToValidate="txt_ConfirmPassword" ControlToCompare="txt_NewPassword" ErrorMessage="The passwords do not match" Display="Dynamic" /></p>
    </div>
    <p>
      <asp:Button ID="btn_Submit" runat="server" Text="Continue" />
      <asp:Button ID="btn_Submit_Answer" runat="server" Text="Submit answer" Visible="false" />
      <asp:Button ID="btn_Submit_Password" runat="server" Text="Change password" Visible="false" />
    </p>
    <p><a id="lnkGoBackToLogin" runat="server" href="~/Login.aspx">Back to sign in</a></p>
  </form>
</body>
</html>
