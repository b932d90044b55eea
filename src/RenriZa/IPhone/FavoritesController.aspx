<%@ Page Language="C#" AutoEventWireup="true" Inherits="Decisions.IPhoneWebApp.FavoritesController1" %>
<!DOCTYPE html>
<html><head><title>Favorites</title></head><body><form id="form1" runat="server"></form></body></html>
