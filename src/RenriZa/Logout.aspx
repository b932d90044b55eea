<%@ Page Language="C#" Inherits="RenriZa.Logout" %>
