<%@ Page Language="C#" AutoEventWireup="true" Inherits="SPPropertyBagViewer.Layouts.SPPropertyBagViewer.SPPropertyBagViewer" %>
<!DOCTYPE html>
<html>
<head>
    <title>Property Bag Viewer - <%= PageTitleSufix %></title>
</head>
<body>
    <form id="form1" runat="server">
        <h2><%= PageTitleSufix %></h2>
        <asp:LinkButton ID="btnReturn" runat="server" />
        <asp:Panel ID="listPBConfig" runat="server" Visible="false">
            <asp:CheckBox ID="cbxEnableViewForItems" runat="server" Text="Enable property bag viewer for list items" />
            <asp:ListBox ID="lbPermissions" runat="server" SelectionMode="Multiple" />
            <asp:Button ID="btnApplyListSettings" runat="server" Text="Apply" OnClick="btnApplyListSettings_OnClick" />
        </asp:Panel>
        <asp:PlaceHolder ID="ErrorMessage" runat="server" Visible="false">
            <asp:Literal ID="ErrorMessageText" runat="server" />
        </asp:PlaceHolder>
        <asp:Panel ID="MainInfo" runat="server">
            <asp:GridView ID="gvPropertyBagDatails" runat="server" />
        </asp:Panel>
    </form>
</body>
</html>
