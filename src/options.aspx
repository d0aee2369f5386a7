<%@ Page Title="NetTG options" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="NetTG.options" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lheader" runat="server" Text="Not connected - Currently not available" />
    <div id="div_content" runat="server">
        <h3>Options</h3>
        <asp:CheckBoxList ID="cBoxList" runat="server">
            <asp:ListItem Text="Turn the test's styles off" Value="0" />
            <asp:ListItem Text="Enable dynamic clock" Value="1" />
        </asp:CheckBoxList>
        Clock interval (seconds):
        <asp:DropDownList ID="combo1" runat="server">
            <asp:ListItem>1</asp:ListItem>
            <asp:ListItem>2</asp:ListItem>
            <asp:ListItem>5</asp:ListItem>
            <asp:ListItem>10</asp:ListItem>
            <asp:ListItem>30</asp:ListItem>
            <asp:ListItem>60</asp:ListItem>
            <asp:ListItem>120</asp:ListItem>
            <asp:ListItem>300</asp:ListItem>
            <asp:ListItem>600</asp:ListItem>
        </asp:DropDownList>
        <p><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" /></p>
        <asp:Label ID="feedback" runat="server" Visible="false" />
        <asp:Label ID="warning" runat="server" ForeColor="Red" Visible="false" />
    </div>
</asp:Content>
