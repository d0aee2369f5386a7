<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.instruction" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title id="title" runat="server"></title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
    <div id="div1" runat="server" class="main">
        <p><asp:Label ID="Label1" runat="server" /></p>
        <asp:Button ID="btn1" runat="server" PostBackUrl="~/dataf.aspx" />
    </div>
    </form>
</body>
</html>
