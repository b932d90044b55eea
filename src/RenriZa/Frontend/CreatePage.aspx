<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenriZa.Frontend.CreatePage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Create page</title></head>
<body>
  <form id="form1" runat="server">
    <asp:Label ID="errorlog" runat="server" />
    <asp:TextBox ID="txtPageName" runat="server" />
    <asp:TextBox ID="txtPageDescription" runat="server" />
    <asp:TextBox ID="txtPageKeywords" runat="server" />
    <asp:DropDownList ID="selectPageTemplate" runat="server" />
    <asp:RadioButton ID="radioTopLevel" runat="server" GroupName="parent" Text="Top level" />
    <asp:RadioButton ID="radioCurrentPage" runat="server" GroupName="parent" Text="Under the current page" Checked="true" />
    <asp:Label ID="lblPathLength" runat="server" />
    <asp:RadioButton ID="radioCreateunder" runat="server" GroupName="parent" Text="Under" />
    <asp:TextBox ID="txtCreateunder" runat="server" />
    <asp:HiddenField ID="txtCreateunderpageId" runat="server" />
    <asp:Button ID="btnClancel" runat="server" Text="Cancel" OnClientClick="window.parent.CancleCloseFacebox(); return false;" />
    <asp:Button ID="dtnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
  </form>
</body>
</html>
