<%@ Page Language="C#" AutoEventWireup="true" Inherits="DownloadContentKit.Layouts.ArchiveDownload.Download, DownloadContentKit" %>
<html>
<head><title>Download</title></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
