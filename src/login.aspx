<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>NetTG log in</title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
    <script type="text/javascript">
        // hidden1 names the box that takes the focus.
        window.onload = function () {
            document.getElementById(document.getElementById('hidden1').value).focus();
        };
    </script>
</head>
<body>
    <form id="form1" runat="server">
    <asp:Panel ID="panel1" runat="server" CssClass="main" DefaultButton="LoginBtn">
        <h2><asp:Label ID="lcaption" runat="server" Text="Log in" /></h2>
        <asp:ValidationSummary ID="LoginUserValidationSummary" runat="server" ForeColor="Red" ValidationGroup="LoginUserValidationGroup" />
        <p>
            <asp:Label ID="lusername" runat="server" AssociatedControlID="username" Text="Username:" /><br />
            <asp:TextBox ID="username" runat="server" MaxLength="50" />
            <asp:RequiredFieldValidator ID="UserNameRequired" runat="server" ControlToValidate="username" ErrorMessage="Username is required."
                ToolTip="Username is required." Text="*" ForeColor="Red" ValidationGroup="LoginUserValidationGroup" />
        </p>
        <p>
            <asp:Label ID="lpassword" runat="server" AssociatedControlID="password" Text="Password:" /><br />
            <asp:TextBox ID="password" runat="server" TextMode="Password" MaxLength="50" />
            <asp:RequiredFieldValidator ID="PasswordRequired" runat="server" ControlToValidate="password" ErrorMessage="Password is required."
                ToolTip="Password is required." Text="*" ForeColor="Red" ValidationGroup="LoginUserValidationGroup" />
        </p>
        <asp:Button ID="LoginBtn" runat="server" Text="Log in" OnClick="LoginBtn_Click" ValidationGroup="LoginUserValidationGroup" />
        <p><asp:Label ID="feedback" runat="server" ForeColor="Red" Visible="false" /></p>
        <asp:HiddenField ID="hidden1" runat="server" />
    </asp:Panel>
    </form>
</body>
</html>
