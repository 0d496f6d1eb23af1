<%@ Control Language="C#" AutoEventWireup="true" Inherits="DownloadContentKit.Admin_Download_Library.Admin_Download_LibraryUserControl, DownloadContentKit" %>
<script type="text/javascript">
    function ConfirmUpdate(title) {
        return confirm('Do you want to change the download status of ' + title + '?');
    }
</script>
<asp:UpdatePanel ID="upnlManageDownloadLibrary" runat="server">
<ContentTemplate>
<asp:Label ID="lblMessage" runat="server" />
<asp:GridView ID="gvDownload" runat="server" AutoGenerateColumns="false" DataKeyNames="ID" AllowPaging="true" PageSize="10"
    OnPageIndexChanging="gvDownload_PageIndexChanging" OnPageIndexChanged="gvDownload_PageIndexChanged"
    OnRowUpdating="gvDownload_Update" OnRowDataBound="gvDownload_ItemDataBound">
<Columns>
<asp:BoundField DataField="ID" HeaderText="ID" />
<asp:BoundField DataField="Title" HeaderText="Title" />
<asp:TemplateField HeaderText="Status">
<ItemTemplate>
<asp:Label ID="lblStatus" runat="server" Text='<%# Eval("Status") %>' />
<asp:DropDownList ID="ddlStatus" runat="server">
<asp:ListItem Value="0" Text="0" />
<asp:ListItem Value="1" Text="1" />
</asp:DropDownList>
<asp:LinkButton ID="lnkUpdate" runat="server" CommandName="Update" Text="Update" />
</ItemTemplate>
</asp:TemplateField>
</Columns>
</asp:GridView>
</ContentTemplate>
</asp:UpdatePanel>
