<%@ Control Language="C#" AutoEventWireup="true" LinePragmas="false" Inherits="RenriZa.Actions.UI.Concrete.EditListActionDialogUserControl" %>
<div class="dialog">
  <h3><%= _title %></h3>
  <label><%= _description %></label>
  <asp:ListBox ID="lbItems" runat="server" SelectionMode="Multiple" />
  <input type="text" id="<%= lbItems.ClientID %>_new" />
  <button type="button" onclick="editList.add()">Add</button>
  <button type="button" onclick="editList.remove()">Remove</button>
  <asp:HiddenField ID="hiddenItems" runat="server" />
  <asp:Button ID="btnOK" runat="server" />
  <asp:Button ID="btnCancel" runat="server" />
</div>
<script type="text/javascript">
  // The list arrives as {"items":[...]} on the first request; the dialog posts it back as comma-separated text.
  var editList = (function () {
    var list = document.getElementById('<%= lbItems.ClientID %>'), hidden = document.getElementById('<%= hiddenItems.ClientID %>');
    var value = hidden.value, items = value.charAt(0) == '{' ? JSON.parse(value).items : value.split(',');
    items.forEach(function (item) { if (item) list.options.add(new Option(item, item)); });
    list.form.addEventListener('submit', function () {
      hidden.value = [].map.call(list.options, function (o) { return o.value; }).join(',');
      list.selectedIndex = -1;
    });
    return {
      add: function () { var box = document.getElementById(list.id + '_new'); if (box.value) list.options.add(new Option(box.value, box.value)); box.value = ''; },
      remove: function () { for (var i = list.options.length - 1; i >= 0; i--) if (list.options[i].selected) list.remove(i); }
    };
  })();
</script>
