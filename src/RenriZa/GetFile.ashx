<%@ WebHandler Language="C#" Class="RenriZa.GetFile" %>
