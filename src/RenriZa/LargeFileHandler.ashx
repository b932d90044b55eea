<%@ WebHandler Language="C#" Class="RenriZa.LargeFileHandler" %>
