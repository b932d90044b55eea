<%@ WebHandler Language="C#" Class="RenriZa.SilverStarterHandler" %>
