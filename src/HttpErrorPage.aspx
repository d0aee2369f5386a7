<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.HttpErrorPage" %>
<!DOCTYPE html>
<html>
<head>
    <title>NetTG error</title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <div class="main">
        <h3>The request could not be handled (HTTP error).</h3>
        <p><a href="nettg.aspx">Home</a></p>
    </div>
</body>
</html>
