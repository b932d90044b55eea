<%@ Page Language="C#" MasterPageFile="~/IPhone/Application.Master" AutoEventWireup="true" Inherits="RenriZa.IPhone.ReportPreview" %>
<%@ Register TagPrefix="uc" TagName="BreadCrumb" Src="~/IPhone/UserControls/BreadCrumbWebUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="Pager" Src="~/IPhone/UserControls/PagerWebUserControl.ascx" %>
<%@ Register TagPrefix="uc" TagName="Details" Src="~/IPhone/UserControls/DetailsUserControl.ascx" %>
<asp:Content ContentPlaceHolderID="bodyPlaceHolder" runat="server">
  <uc:BreadCrumb ID="breadCrumb" runat="server" />
  <ul class="report">
    <asp:Repeater ID="rpReport" runat="server">
      <ItemTemplate><li><a href="<%# GetReportActionPath((DecisionsFramework.Design.Report.Service.Comunication.ReportTextOutput)Container.DataItem) %>"><%# TrimEntityName((DecisionsFramework.Design.Report.Service.Comunication.ReportTextOutput)Container.DataItem) %></a></li></ItemTemplate>
    </asp:Repeater>
  </ul>
  <uc:Pager ID="pager" runat="server" />
  <uc:Details ID="details" runat="server" />
</asp:Content>
