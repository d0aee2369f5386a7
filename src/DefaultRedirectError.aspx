<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.DefaultRedirectErrorPage" %>
<!DOCTYPE html>
<html>
<head>
    <title>NetTG error</title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <div class="main">
        <h3>An error occurred. Please try again later.</h3>
        <p><a href="nettg.aspx">Home</a></p>
    </div>
</body>
</html>
