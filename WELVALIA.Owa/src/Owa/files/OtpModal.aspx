<%@ Page Language="C#" Inherits="WELVALIA.Owa.files.WebForm1" %>
<!DOCTYPE html>
<html>
<head><title><%: PageTitle %></title></head>
<body>
<form id="form1" runat="server">
  <p><asp:Label ID="OtpErrorLabel" runat="server" /></p>
  <p><asp:Label ID="OtpLabel" runat="server" AssociatedControlID="Otp" Text="One-time password" />
     <asp:TextBox ID="Otp" runat="server" autocomplete="off" /></p>
  <p><asp:Button ID="submitButton" runat="server" Text="Sign in" OnClick="submitButton_Click" />
     <asp:Button ID="cancelButton" runat="server" Text="Cancel" OnClick="cancelButton_Click" /></p>
  <p><asp:Label ID="ErrorLabel" runat="server" /></p>
</form>
</body>
</html>
