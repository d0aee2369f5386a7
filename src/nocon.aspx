<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.nocon" %>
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
        <h3>No test is connected at the moment.</h3>
        <p>Please try again later.</p>
        <asp:Button ID="btn1" runat="server" Text="Home" PostBackUrl="~/nettg.aspx" />
    </div>
    </form>
</body>
</html>
