<%@ Page language="c#" Codebehind="src/Default.aspx.cs" AutoEventWireup="false" Inherits="QuabeTro.DocumentApproval.Web._Default" %>
