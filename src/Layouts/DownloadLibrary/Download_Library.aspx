<%@ Page Language="C#" AutoEventWireup="true" Inherits="DownloadContentKit.Layouts.DownloadLibrary.Download_Library, DownloadContentKit" %>
<%@ Register TagPrefix="uc" TagName="AdminDownloadLibrary" Src="~/_CONTROLTEMPLATES/DownloadContentKit/Admin Download Library/Admin Download LibraryUserControl.ascx" %>
<html>
<head><title>Download Library</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<uc:AdminDownloadLibrary ID="UserControlAdminDownloadLibrary" runat="server" />
</form>
</body>
</html>
