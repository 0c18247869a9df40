<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.HttpMethod == "POST")
        {
            string user = Request.Form["user"];
            if (FormsAuthentication.Authenticate(user, Request.Form["password"]))
            {
                FormsAuthentication.RedirectFromLoginPage(user, false);
                return;
            }
            message.Text = "Wrong user name or password.";
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Log in</title></head>
<body>
<form method="post">
  <p><asp:Literal id="message" runat="server" /></p>
  <p>User <input name="user" /></p>
  <p>Password <input name="password" type="password" /></p>
  <p><input type="submit" value="Log in" /></p>
</form>
</body>
</html>
