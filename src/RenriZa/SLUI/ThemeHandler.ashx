<%@ WebHandler Language="C#" Class="RenriZa.ThemeHandler" %>
