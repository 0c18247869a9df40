<%@ Page Language="C#" Inherits="WELVALIA.Owa.files.LogonOwa2013" %>
<%@ Import Namespace="WELVALIA.Owa" %>
<!DOCTYPE html>
<html>
<head>
<title>Outlook Web App</title>
<link rel="stylesheet" href="<%= B("owa.css") %>" />
</head>
<body>
<form id="otpForm" method="post">
  <p>Enter the one-time password from your mobile app or text message.</p>
  <p><input id="otp" name="otp" autocomplete="off" /> <input type="submit" value="Sign in" /></p>
  <p id="error"></p>
  <p><a href="<%= ResolveUrl(TwoFactorModule.LogoffUrlExchange2013) %>">Sign out</a></p>
</form>
<script>
  // Posts the OTP to the module's asyncotp.aspx, which answers {"Authentication":"true"} or
  // {"Authentication":"false","Error":"..."}; on success returns to the page the user asked for.
  document.getElementById('otpForm').onsubmit = function () {
    var request = new XMLHttpRequest();
    request.open('POST', '<%= ResolveUrl(ResourcePathProvider.PathPrefix + "asyncotp.aspx") %>');
    request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    request.onload = function () {
      var answer = request.status == 200 ? JSON.parse(request.responseText) : { Error: 'An error has occurred.' };
      if (answer.Authentication == 'true') {
        var target = new URLSearchParams(location.search).get('<%= TwoFactorModule.UrlReturnParam %>');
        location.href = target && target.charAt(0) == '/' && target.charAt(1) != '/' && target.indexOf('\\') < 0 ? target : '<%= ResolveUrl("~/") %>';
      } else {
        document.getElementById('error').textContent = answer.Error;
      }
    };
    request.send('otp=' + encodeURIComponent(document.getElementById('otp').value));
    return false;
  };
</script>
</body>
</html>
