<%@ Page Title="NetTG setup" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" Inherits="NetTG._setup" %>
<asp:Content ID="HeaderContent" ContentPlaceHolderID="HeadContent" runat="server">
    <script type="text/javascript">
        // h_warning is 1 while data of finished tests waits in the queue.
        function confirmDisconnect() {
            if (document.getElementById('h_warning').value != '1') return true;
            return confirm('Data of finished tests is still waiting in the queue and will be lost. Disconnect?');
        }
    </script>
</asp:Content>
<asp:Content ID="BodyContent" ContentPlaceHolderID="MainContent" runat="server">
    <div id="div_header" runat="server">
        Connected test file: <asp:Label ID="label1" runat="server" />
        <asp:Button ID="btnDisconnect" runat="server" Text="Disconnect" OnClick="btnDisconnect_Click" OnClientClick="return confirmDisconnect();" />
    </div>
    <asp:Label ID="l_no_worker" runat="server" ForeColor="Red" Visible="false" Text="The background worker is not running: test files cannot be connected." />
    <div id="div_mdb" runat="server">
        <asp:Label ID="label2" runat="server" Text="Test file in App_Data: " />
        <asp:DropDownList ID="combo1" runat="server" />
        <asp:Button ID="btnConnect" runat="server" Text="Connect" OnClick="btnConnect_Click" />
        <asp:Label ID="lRequired" runat="server" ForeColor="Red" Visible="false" Text="Choose a test file." />
    </div>
    <div id="div_queue" runat="server">
        <asp:Label ID="lqueue" runat="server" Text="Data of finished tests waiting to be written" />
        <asp:Table ID="table1" runat="server" />
    </div>
    <div id="div_no_mdb" runat="server">
        <asp:Label ID="label3" runat="server" Text="There is no test file (.mdb) in App_Data." />
        <br />
        <asp:Label ID="label4" runat="server" Text="Copy a test file into the App_Data folder of the site." />
    </div>
    <asp:HiddenField ID="h_warning" runat="server" Value="0" />
    <p><asp:Label ID="lstatus" runat="server" /></p>
</asp:Content>
