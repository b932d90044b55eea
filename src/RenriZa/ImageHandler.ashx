<%@ WebHandler Language="C#" Class="RenriZa.ImageHandler" %>
