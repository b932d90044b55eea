<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenriZa.Frontend.FileAdd" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Add file</title></head>
<body>
  <form id="formpopupnewFile" runat="server" enctype="multipart/form-data">
    <asp:Label ID="ErrorLabel" runat="server" />
    <asp:FileUpload ID="FileUpload1" runat="server" />
    <asp:TextBox ID="txtDescription" runat="server" />
    <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClientClick="window.parent.CancleCloseFacebox(); return false;" />
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
  </form>
</body>
</html>
