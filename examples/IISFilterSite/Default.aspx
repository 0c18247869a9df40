<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Protected page</title></head>
<body>
<p id="protected">Protected page for <%= Server.HtmlEncode(User.Identity.Name) %></p>
<p><a href="auth/logoff.aspx">Log off</a></p>
</body>
</html>
