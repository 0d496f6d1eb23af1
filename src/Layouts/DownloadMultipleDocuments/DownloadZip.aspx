<%@ Page Language="C#" AutoEventWireup="true" Inherits="DownloadContentKit.Layouts.DownloadMultipleDocuments.DownloadZip, DownloadContentKit" %>
<html>
<head><title>Download</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lblmessage" runat="server" />
</form>
</body>
</html>
