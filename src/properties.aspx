<%@ Page Title="NetTG properties" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="NetTG.properties" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <h3><asp:Label ID="lheader" runat="server" /></h3>
    <div id="div1" runat="server">
        <asp:Table ID="table1" runat="server" />
        <p>
            <asp:Label ID="legend0" runat="server" Text="Black: used by NetTG." /><br />
            <asp:Label ID="legend1" runat="server" ForeColor="Blue" Text="Blue: used by the WinTG analysis only." /><br />
            <asp:Label ID="legend2" runat="server" ForeColor="Red" Text="Red: not supported by NetTG." /><br />
            <asp:Label ID="legend3" runat="server" ForeColor="Green" Text="Green: not used while the test's styles are off (options)." />
        </p>
    </div>
</asp:Content>
