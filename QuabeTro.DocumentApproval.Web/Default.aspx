<%@ Page language="c#" Codebehind="Default.aspx.cs" AutoEventWireup="false" Inherits="QuabeTro.DocumentApproval.Web._Default" %>
