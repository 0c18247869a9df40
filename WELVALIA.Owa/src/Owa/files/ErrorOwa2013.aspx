<%@ Page Language="C#" Inherits="WELVALIA.Owa.files.ErrorOwa2013" %>
<%@ Import Namespace="WELVALIA.Owa" %>
<!DOCTYPE html>
<html>
<head>
<title>Outlook Web App</title>
<link rel="stylesheet" href="<%= B("owa.css") %>" />
</head>
<body>
<p id="error"><%: Request.QueryString["error"] ?? TwoFactorModule.ExceptionToDisplay.GetOrElse(() => new Exception("An error has occurred")).Message %></p>
<p><a href="<%= ResolveUrl(TwoFactorModule.LogoffUrlExchange2013) %>">Sign out</a></p>
</body>
</html>
