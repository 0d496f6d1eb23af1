<%@ Page Language="C#" %>
<%-- Stand-in for a SharePoint web part page that places the solution's two web parts. --%>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="AdminDownloadLibrary" Namespace="DownloadContentKit.Admin_Download_Library" Assembly="DownloadContentKit" %>
<%@ Register TagPrefix="DownloadContent" Namespace="DownloadContentKit.Download_Content" Assembly="DownloadContentKit" %>
<html>
<head><title>Web part page</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<WebPartPages:WebPartZone ID="Main" runat="server">
<AdminDownloadLibrary:Admin_Download_Library ID="AdminDownloadLibrary" runat="server" />
<DownloadContent:Download_Content ID="DownloadContent" runat="server" />
</WebPartPages:WebPartZone>
</form>
</body>
</html>
