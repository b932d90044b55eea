<%@ WebHandler Language="C#" Class="RenriZa.GetLogo" %>
