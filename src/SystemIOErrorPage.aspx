<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.SystemIOErrorPage" %>
<!DOCTYPE html>
<html>
<head>
    <title>NetTG error</title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
    <div class="main">
        <h3>A file could not be read or written on the server.</h3>
        <p><a href="nettg.aspx">Home</a></p>
    </div>
    </form>
</body>
</html>
