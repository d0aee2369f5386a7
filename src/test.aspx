<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetTG.Test" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title id="title" runat="server"></title>
    <link href="Site.css" rel="stylesheet" type="text/css" />
    <script src="test.js" type="text/javascript"></script>
</head>
<body id="body" runat="server">
    <form id="Form1" runat="server">
    <asp:ScriptManager ID="script_m1" runat="server" />
    <div id="div_item" runat="server" class="main">
        <asp:Label ID="Question" runat="server" />
    </div>
    <div id="div_answers" runat="server" class="main"></div>
    <div id="div_navigation" runat="server" class="main">
        <input type="button" id="Back" runat="server" onclick="submitForm(this.id)" />
        <input type="button" id="Forw" runat="server" onclick="submitForm(this.id)" />
    </div>
    <asp:UpdatePanel ID="update_panel" runat="server">
        <ContentTemplate>
            <div id="div_bottom" runat="server" class="main">
                <asp:Label ID="b_label1" runat="server" Visible="false" />
                <asp:Label ID="b_label2" runat="server" Visible="false" />
                <div id="i_bar_1" runat="server" visible="false" style="width: 300px; border: 1px solid #808080;">
                    <div id="i_bar_2" runat="server" visible="false" style="height: 8px; background-color: #4080c0;"></div>
                </div>
                <asp:Label ID="b_label3" runat="server" Visible="false" />
                <asp:Label ID="b_label4" runat="server" Visible="false" />
                <div id="t_bar_1" runat="server" visible="false" style="width: 300px; border: 1px solid #808080;">
                    <div id="t_bar_2" runat="server" visible="false" style="height: 8px; background-color: #c08040;"></div>
                </div>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:HiddenField ID="Hitem" runat="server" />
    <asp:HiddenField ID="Hkeys" runat="server" />
    <asp:HiddenField ID="Hsender" runat="server" />
    <asp:HiddenField ID="Hmode" runat="server" />
    <asp:HiddenField ID="Hcorrection" runat="server" />
    <asp:HiddenField ID="Heditable" runat="server" />
    <asp:HiddenField ID="Hskip" runat="server" />
    <asp:HiddenField ID="Hend" runat="server" />
    </form>
</body>
</html>
