<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Outlook Web App</title></head>
<body>
<p id="mailbox">Mailbox of <%= Server.HtmlEncode(User.Identity.Name) %></p>
<p><a href="logoff.owa">Sign out</a></p>
</body>
</html>
