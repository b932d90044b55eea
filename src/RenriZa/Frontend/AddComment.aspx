<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenriZa.Frontend.AddComment" %>
<%@ Register Assembly="CuteEditor" Namespace="CuteEditor" TagPrefix="CE" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>AddComment</title></head>
<body>
  <form id="formComment" runat="server">
    <asp:TextBox ID="txtTitle" runat="server" />
    <CE:Editor ID="editContentArea1" runat="server" />
    <asp:Button ID="btnClancel" runat="server" Text="Cancel" OnClientClick="window.parent.CancleCloseFacebox(); return false;" />
    <asp:Button ID="dtnCreate" runat="server" Text="Add" OnClick="BtnCreateClick" />
  </form>
</body>
</html>
