<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenriZa.EditHtml" %>
<%@ Register Assembly="CuteEditor" Namespace="CuteEditor" TagPrefix="CE" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
  <form id="form1" runat="server">
    <asp:Label ID="labActionLabel" runat="server" />
    <CE:Editor ID="htmlEditor" runat="server" />
    <asp:Button ID="Button1" runat="server" Text="Save" />
  </form>
</body>
</html>
