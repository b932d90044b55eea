<%@ WebHandler Language="C#" Class="RenriZa.InternalThemeHandler" %>
