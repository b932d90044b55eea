<%@ Page Language="C#" Inherits="RenriZa.SelectPortal" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Select portal</title></head>
<body>
  <div id="login_logo" runat="server"></div>
  <form id="Login" runat="server">
    <h1>Where do you want to go?</h1>
    <p>
      <asp:Button ID="btn_user_portal" runat="server" Text="User portal" OnClick="User_portal_login" />
      <asp:Button ID="btn_designer_portal" runat="server" Text="Studio" OnClick="Designer_portal_login" />
    </p>
    <p><asp:CheckBox ID="cb_choice_remember" runat="server" /> <asp:Label ID="lbl_choice_remember" runat="server" Text="Remember my choice" AssociatedControlID="cb_choice_remember" /></p>
    <asp:HiddenField ID="displayType" runat="server" />
    <div class="<%= GetCSSClassNameForLoginSubPanel() %>"><div id="div_login_links" runat="server">
      <a id="anc_getHelp" runat="server">Help</a>
      <a id="anc_contactUs" runat="server">Contact us</a>
    </div></div>
  </form>
</body>
</html>
