<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Yx_DelMessages.aspx.cs" Inherits="Admin_Messages_Yx_DelMessages" %>
