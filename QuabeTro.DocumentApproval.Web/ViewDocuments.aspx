<%@ Page language="c#" Codebehind="ViewDocuments.aspx.cs" AutoEventWireup="false" Inherits="QuabeTro.DocumentApproval.Web.ViewDocuments" %>
<html>
<head><title>Documents</title></head>
<body>
<form id="ViewDocuments" method="post" runat="server">
	<h1>Documents</h1>
	<asp:Panel id="ctlSearchPanel" runat="server">
		<asp:Label id="Label1" runat="server" Text="Title:" />
		<asp:TextBox id="ctlTitle" runat="server" />
		<asp:Button id="ctlSearch" runat="server" Text="Search" />
		<asp:DataGrid id="ctlDocuments" runat="server" AutoGenerateColumns="False" CellPadding="4">
			<Columns>
				<asp:HyperLinkColumn HeaderText="Title" DataTextField="title" DataNavigateUrlField="id" DataNavigateUrlFormatString="EditDocument.aspx?id={0}" />
				<asp:TemplateColumn HeaderText="State">
					<ItemTemplate><img align="absmiddle" src='img/s_<%# DataBinder.Eval(Container.DataItem, "state_id") %>.png' />&nbsp;<%# DataBinder.Eval(Container.DataItem, "state_name") %></ItemTemplate>
				</asp:TemplateColumn>
				<asp:BoundColumn HeaderText="Author" DataField="author_user_id" />
				<asp:BoundColumn HeaderText="Reviewer" DataField="reviewer_user_id" />
			</Columns>
		</asp:DataGrid>
	</asp:Panel>
	<p><asp:HyperLink id="ctlCreateDocument" runat="server" NavigateUrl="EditDocument.aspx" Text="Create a new document" /></p>
</form>
</body>
</html>
