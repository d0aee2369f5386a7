<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.GenericTestErrorPage" %>
<!DOCTYPE html>
<html>
<head>
    <title>NetTG error</title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <form id="form1" runat="server">
    <div class="main">
        <h3>An error occurred in the test. Your answers may not have been saved.</h3>
        <p><a href="nettg.aspx">Home</a></p>
    </div>
    </form>
</body>
</html>
