<%@ Page Title="NetTG language" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="NetTG.language" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <div id="div1" runat="server">
        <h3><asp:Label ID="label1" runat="server" /></h3>
        <asp:Table ID="table1" runat="server" />
        <p>
            <asp:Label ID="legend0" runat="server" Text="Black: used by NetTG." /><br />
            <asp:Label ID="legend1" runat="server" ForeColor="Red" Text="Red: not used by NetTG." />
        </p>
    </div>
</asp:Content>
