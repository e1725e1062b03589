<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="FileUploadCtl.ascx.cs" Inherits="Nordemex.DreamReport.WebAppGenerator.AppTemplate.FileUploadCtl" %>
<script type="text/javascript">
    // The real file input lies transparent over the text box, which shows the chosen file's name.
    function FileUploadMoveFileName(fileId, fakeTextId, buttonId) {
        var name = document.getElementById(fileId).value;
        document.getElementById(fakeTextId).value = name.substring(Math.max(name.lastIndexOf('\\'), name.lastIndexOf('/')) + 1);
        document.getElementById(buttonId).focus();
    }
</script>
<asp:Panel ID="FileUploadPannel" runat="server" style="position:relative; display:inline-block; white-space:nowrap;">
    <asp:TextBox ID="FakeFileName" runat="server" ReadOnly="true" />
    <asp:FileUpload ID="FileToUpload" runat="server" style="position:absolute; left:0; top:0; opacity:0;" />
    <asp:Button ID="UploadBtn" runat="server" Text="Upload" OnClick="UploadBtn_Click" />
</asp:Panel>
