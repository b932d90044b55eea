<%@ Control Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.UserControls.UserFilterWebUserControl" %>
<div class="filter">
  <asp:DropDownList ID="ddlFilterClassList" runat="server" />
  <label><input type="checkbox" id="cbShowHiddenn" runat="server" /> Show hidden (<%= ShowHiddenTextState %>)</label>
  <asp:LinkButton ID="lbApplyFilter" runat="server" Text="Apply" OnClick="lbApplyFilter_Click" />
</div>
