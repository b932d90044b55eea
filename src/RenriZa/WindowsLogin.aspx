<%@ Page Language="C#" Inherits="RenriZa.WindowsLogin" %>
