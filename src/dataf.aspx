<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.dataf" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title id="title" runat="server"></title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
    <script type="text/javascript">
        // h_align is 1 when each caption stands left of its field.
        function init() {
            if (document.getElementById('h_align').value == '1')
                document.getElementById('div1').style.textAlign = 'left';
        }
        function setColor(field) {
            field.style.backgroundColor = '#FFFFE0';
        }
        function resetColor(field) {
            field.style.backgroundColor = 'White';
        }
    </script>
</head>
<body id="body" runat="server">
    <form id="form1" runat="server">
    <div id="div1" runat="server" class="main"></div>
    <div id="div2" runat="server" class="main">
        <asp:ValidationSummary ID="val_summary" runat="server" ForeColor="Red" />
        <asp:Button ID="btn1" runat="server" OnClick="start_Test" />
    </div>
    <asp:HiddenField ID="h_align" runat="server" Value="0" />
    </form>
</body>
</html>
