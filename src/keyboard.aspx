<%@ Page Title="NetTG keyboard" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="NetTG.keyboard" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lheader" runat="server" Text="Not connected - Currently not available" />
    <div id="div1" runat="server">
        <h3><asp:Label ID="label1" runat="server" /></h3>
        <asp:Table ID="table1" runat="server" />
    </div>
</asp:Content>
