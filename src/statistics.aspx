<%@ Page Title="NetTG statistics" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="NetTG.statistics" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lheader" runat="server" Text="Not connected - Currently not available" />
    <div id="div1" runat="server">
        <h3><asp:Label ID="label1" runat="server" Text="Statistics" /></h3>
        <asp:Table ID="table1" runat="server" />
        <h3><asp:Label ID="label2" runat="server" Text="Queue" /></h3>
        <asp:Table ID="table2" runat="server" />
        <h3><asp:Label ID="label3" runat="server" Text="Errors" /></h3>
        <asp:Table ID="table3" runat="server" />
    </div>
</asp:Content>
