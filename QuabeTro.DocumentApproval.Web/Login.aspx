<%@ Page language="c#" Codebehind="Login.aspx.cs" AutoEventWireup="false" Inherits="QuabeTro.DocumentApproval.Web.Login" %>
<%-- Stand-in for the Windows sign-in the pages were written for: Forms authentication against the users in web.config. --%>
<html>
<head><title>Sign in</title></head>
<body>
<form id="Login" method="post" runat="server">
	<h1>Sign in</h1>
	<p>User: <asp:TextBox id="ctlUser" runat="server" /></p>
	<p>Password: <asp:TextBox id="ctlPassword" runat="server" TextMode="Password" /></p>
	<p><asp:Button id="ctlSignIn" runat="server" Text="Sign in" /> <asp:Label id="ctlMessage" runat="server" /></p>
</form>
</body>
</html>
