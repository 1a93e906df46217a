<%@ Application Codebehind="Global.asax.cs" Inherits="QuabeTro.DocumentApproval.Web.Global" %>
<%-- Stand-in for the Windows sign-in the pages were written for: sets the roles of each signed-in user from web.config. --%>
