<%@ Page Language="C#" AutoEventWireup="true" Inherits="RenriZa.Frontend.EditContent" %>
<%@ Register Assembly="RenriZa" Namespace="RenriZa.Controls" TagPrefix="rz" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Edit content</title>
  <script type="text/javascript">
    function sizeset() { }
    function onCloseClient() { if (window.parent && window.parent.FboxClose) window.parent.FboxClose(); }
    function onCancelCloseClient() { if (window.parent && window.parent.CancleCloseFacebox) window.parent.CancleCloseFacebox(); }
  </script>
</head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManagerEditContent" runat="server" />
    <asp:PlaceHolder ID="placeHolderNoName" runat="server">
      <asp:PlaceHolder ID="placeHolderforlist" runat="server">
        <span class="count"><asp:Label ID="snippetCount" runat="server" /> snippets</span>
        <asp:Repeater ID="repeaterSnippetList" runat="server">
          <ItemTemplate><a href="?entityname=<%# Server.UrlEncode((string)Eval("EntityName")) %>" class="snippet"><%# Eval("EntityName") %></a></ItemTemplate>
        </asp:Repeater>
      </asp:PlaceHolder>
    </asp:PlaceHolder>
    <asp:UpdatePanel ID="UpdatePanelEditContent" runat="server">
      <ContentTemplate>
        <asp:HiddenField ID="hiddenField_SnippetName" runat="server" />
        <asp:Button ID="btn_Refresh" runat="server" Text="Refresh" OnClick="OnClick_btn_Refresh" style="display:none" />
        <asp:PlaceHolder ID="bg" runat="server">
          <rz:DynamicControlsPlaceholder ID="contentscrollpane" runat="server" />
        </asp:PlaceHolder>
      </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Button ID="btnClancel" runat="server" Text="Cancel" />
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="AddContent" />
  </form>
</body>
</html>
