<%@ Page Language="C#" AutoEventWireup="true" Inherits="DownloadContentKit.Layouts.DownloadContent.Download_Content, DownloadContentKit" %>
<%@ Register TagPrefix="uc" TagName="DownloadContent" Src="~/_CONTROLTEMPLATES/DownloadContentKit/Download Content/Download ContentUserControl.ascx" %>
<html>
<head><title>Download Content</title></head>
<body>
<form id="form1" runat="server">
<uc:DownloadContent ID="UserControlDownloadContent" runat="server" />
</form>
</body>
</html>
