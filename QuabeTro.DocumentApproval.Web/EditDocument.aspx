<%@ Page language="c#" Codebehind="EditDocument.aspx.cs" AutoEventWireup="false" Inherits="QuabeTro.DocumentApproval.Web.EditDocument" %>
<html>
<head><title>Document</title></head>
<body>
<form id="EditDocument" method="post" runat="server">
	<p><asp:Label id="Label1" runat="server" Text="Title:" /><br />
	<asp:TextBox id="ctlTitle" runat="server" Columns="60" /></p>
	<p><asp:Label id="Label2" runat="server" Text="State:" />
	<asp:Label id="ctlState" runat="server" /></p>
	<asp:Panel id="ctlActionsPanel" runat="server" />
	<p><asp:Label id="Label3" runat="server" Text="Content:" /><br />
	<asp:TextBox id="ctlContent" runat="server" TextMode="MultiLine" Columns="60" Rows="12" /></p>
	<p><asp:HyperLink id="ctlSearchDocuments" runat="server" NavigateUrl="ViewDocuments.aspx" Text="Back to the documents" /></p>
</form>
</body>
</html>
