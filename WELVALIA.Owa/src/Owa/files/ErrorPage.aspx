<%@ Page Language="C#" Inherits="WELVALIA.Owa.files.ErrorPage" %>
<%@ Import Namespace="WELVALIA.Owa" %>
<!DOCTYPE html>
<html>
<head><title><%: PageTitle %></title></head>
<body>
<p id="error"><%: Request.QueryString["error"] ?? TwoFactorModule.ExceptionToDisplay.GetOrElse(() => new Exception("An error has occurred")).Message %></p>
<p><a href="<%= ResolveUrl(TwoFactorModule.LogoffUrl) %>">Sign out</a></p>
</body>
</html>
