<%@ Application Language="C#" Inherits="RenriZa.Global" %>
