<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.Http404ErrorPage" %>
<!DOCTYPE html>
<html>
<head>
    <title>NetTG error</title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <div class="main">
        <h3>The page you asked for does not exist.</h3>
        <p><a href="nettg.aspx">Home</a></p>
    </div>
</body>
</html>
