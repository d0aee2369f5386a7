<%@ Page Language="C#" AutoEventWireup="true" %>
<!DOCTYPE html>
<html>
<head>
    <title>NetTG error</title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <div class="main">
        <h3>The test file could not be read or written.</h3>
        <p><a href="nettg.aspx">Home</a></p>
    </div>
</body>
</html>
