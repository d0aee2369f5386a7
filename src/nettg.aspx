<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.nettg" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>NetTG</title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
    <script type="text/javascript">
        function init() {
            document.getElementById('btn1').focus();
        }
    </script>
</head>
<body id="body" runat="server">
    <form id="form1" runat="server">
    <div id="div1" runat="server" class="main">
        <h1>NetTG</h1>
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="up1" runat="server" Visible="false">
            <ContentTemplate>
                <asp:AdRotator ID="AdRot1" runat="server" Visible="false" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <p><asp:Button ID="btn1" runat="server" Text="Start the test" PostBackUrl="~/instruction.aspx" /></p>
    </div>
    </form>
</body>
</html>
