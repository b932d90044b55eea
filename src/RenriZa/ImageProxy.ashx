<%@ WebHandler Language="C#" Class="RenriZa.ImageProxy" %>
