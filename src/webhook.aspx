<%@ Page Language="C#" Inherits="galtatix.webhook" %>
<form id="form1" runat="server"></form>
