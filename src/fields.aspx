<%@ Page Title="NetTG data fields" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="NetTG.fields" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <h3><asp:Label ID="label1" runat="server" Text="Not connected - Currently not available" /></h3>
    <div id="div1" runat="server">
        <asp:Table ID="table1" runat="server" Visible="false" />
    </div>
</asp:Content>
