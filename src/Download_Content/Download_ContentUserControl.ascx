<%@ Control Language="C#" AutoEventWireup="true" Inherits="DownloadContentKit.Download_Content.Download_ContentUserControl, DownloadContentKit" %>
<asp:Label ID="lblMessage" runat="server" />
<asp:ImageButton ID="imbDownload" runat="server" ImageUrl="/_layouts/images/DownloadContentKit/download.png" AlternateText="Download Content" />
