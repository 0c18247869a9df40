<%@ Page Language="C#" %>
<script runat="server">
    // Exchange's forms logon, as far as the OWA module sees it: the forms ticket and OWA's session cookie.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.HttpMethod == "POST")
        {
            string user = Request.Form["user"];
            if (FormsAuthentication.Authenticate(user, Request.Form["password"]))
            {
                Response.Cookies.Add(new HttpCookie("OutlookSession", Guid.NewGuid().ToString("N")));
                FormsAuthentication.RedirectFromLoginPage(user, false);
                return;
            }
            message.Text = "Wrong user name or password.";
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Outlook Web App</title></head>
<body>
<form method="post">
  <p><asp:Literal id="message" runat="server" /></p>
  <p>User <input name="user" /></p>
  <p>Password <input name="password" type="password" /></p>
  <p><input type="submit" value="Sign in" /></p>
</form>
</body>
</html>
