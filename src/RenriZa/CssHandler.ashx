<%@ WebHandler Language="C#" Class="RenriZa.CssHandler" %>
