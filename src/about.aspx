<%@ Page Title="About NetTG" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="NetTG.About" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <div id="div" runat="server">
        <asp:Image ID="Image1" runat="server" ImageUrl="~/images/blank.png" AlternateText="NetTG" />
        <h3>About NetTG</h3>
        <p>NetTG 1.0 serves a WinTG test over the web: respondents fill in its data fields and answer its
        questions, and their data is written back into the test file.</p>
    </div>
</asp:Content>
