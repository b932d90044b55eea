<%@ Control Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.UserControls.DetailsUserControl" %>
<div class="details"><%= ItemDescription %></div>
