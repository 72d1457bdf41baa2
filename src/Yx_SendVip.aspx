<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" CodeFile="Yx_SendVip.aspx.cs" Inherits="Admin_Messages_Yx_SendVip" %>
<html>
<head runat="server"><title>发送在线消息</title></head>
<body>
<form id="form1" runat="server">
<asp:RadioButtonList ID="kind" runat="server" AutoPostBack="True" RepeatDirection="Horizontal" OnSelectedIndexChanged="kind_SelectedIndexChanged">
<asp:ListItem Selected="True">单发</asp:ListItem>
<asp:ListItem>群发</asp:ListItem>
</asp:RadioButtonList>
<asp:Panel ID="Panel1" runat="server">
会员：<asp:ListBox ID="username" runat="server" Rows="6"></asp:ListBox><br />
标题：<asp:TextBox ID="title1" runat="server"></asp:TextBox><br />
内容：<asp:TextBox ID="content1" runat="server" TextMode="MultiLine" Rows="6" Columns="50"></asp:TextBox><br />
<asp:Button ID="Button1" runat="server" Text="发送" OnClick="Button1_Click" />
</asp:Panel>
<asp:Panel ID="Panel2" runat="server" Visible="False">
标题：<asp:TextBox ID="title2" runat="server"></asp:TextBox><br />
内容：<asp:TextBox ID="content2" runat="server" TextMode="MultiLine" Rows="6" Columns="50"></asp:TextBox><br />
<asp:Button ID="Button2" runat="server" Text="群发" OnClick="Button2_Click" />
</asp:Panel>
</form>
</body>
</html>
