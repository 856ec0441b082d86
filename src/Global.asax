<%@ Application Language="C#" Inherits="galtatix.Global" %>
