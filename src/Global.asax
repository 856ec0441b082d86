<%@ Application Inherits="galtatix.Global" %>
