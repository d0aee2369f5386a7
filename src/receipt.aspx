<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.receipt" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>NetTG</title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
    <div class="main">
        <asp:Image ID="Image1" runat="server" ImageUrl="~/images/blank.png" AlternateText="NetTG" />
        <h3><asp:Label ID="label1" runat="server" /></h3>
        <div id="div_warning" runat="server">
            <asp:Label ID="warning_db" runat="server" ForeColor="Red" Text="Warning: the test file is missing, so your data may not be saved." /><br />
            <asp:Label ID="warning_bw" runat="server" ForeColor="Red" Text="Warning: the background worker is not running, so your data may not be saved." />
        </div>
        <p>
            <asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="~/nettg.aspx" Text="Home" /> |
            <asp:HyperLink ID="HyperLink2" runat="server" NavigateUrl="~/instruction.aspx" Text="Take the test again" />
        </p>
    </div>
    </form>
</body>
</html>
