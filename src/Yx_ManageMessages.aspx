<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Yx_ManageMessages.aspx.cs" Inherits="Admin_Messages_Yx_ManageMessages" %>
<html>
<head runat="server"><title>在线消息管理</title></head>
<body>
<form id="form1" runat="server">
<asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowPaging="True" PageSize="10" OnPageIndexChanging="GridView1_PageIndexChanging">
<Columns>
<asp:BoundField DataField="Yx_Title" HeaderText="标题" />
<asp:BoundField DataField="Yx_UserName" HeaderText="会员" />
<asp:BoundField DataField="Yx_Time" HeaderText="时间" />
<asp:TemplateField HeaderText="状态"><ItemTemplate><%# StateShow((int)Eval("Yx_Hf")) %></ItemTemplate></asp:TemplateField>
<asp:HyperLinkField Text="回复" DataNavigateUrlFields="Yx_ID" DataNavigateUrlFormatString="Yx_ManageMessagesH.aspx?id={0}" />
<asp:HyperLinkField Text="删除" DataNavigateUrlFields="Yx_ID" DataNavigateUrlFormatString="Yx_DelMessages.aspx?id={0}" />
</Columns>
</asp:GridView>
</form>
</body>
</html>
