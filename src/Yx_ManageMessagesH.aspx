<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" CodeFile="Yx_ManageMessagesH.aspx.cs" Inherits="Admin_Messages_Yx_ManageMessagesH" %>
<html>
<head runat="server"><title>回复在线消息</title></head>
<body>
<form id="form1" runat="server">
<asp:TextBox ID="TextBox2" runat="server" TextMode="MultiLine" Rows="8" Columns="60"></asp:TextBox>
<asp:Button ID="Button1" runat="server" Text="回复" OnClick="Button1_Click" />
</form>
</body>
</html>
