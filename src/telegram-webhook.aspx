<%@ Page Language="C#" Inherits="galtatix.telegram_webhook" %>
<form id="form1" runat="server"></form>
