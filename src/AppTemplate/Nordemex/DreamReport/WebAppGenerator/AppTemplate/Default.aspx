<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Nordemex.DreamReport.WebAppGenerator.AppTemplate.Default" %>
<!DOCTYPE html>
<html>
<head id="DocumentHead" runat="server">
    <title></title>
</head>
<body>
    <form id="frmMain" runat="server">
        <asp:ScriptManager ID="ReportFrameScriptManager" runat="server" />
        <asp:UpdatePanel ID="BackgroundUpdatePanel" runat="server">
            <ContentTemplate>
                <%-- the report's web elements: one Ctl<uuid> control each --%>
                <asp:HiddenField ID="DRAlertMessageValue" runat="server" />
                <asp:HiddenField ID="DRUTCOffsetHours" runat="server" />
                <asp:HiddenField ID="DRParentRedirectURL" runat="server" />
                <input type="hidden" id="DRWaitProcess" value="<%= (int)DROPType %>" />
                <asp:Label ID="DRLogLabel" runat="server" style="display:none" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <%-- the report's file upload elements (full postbacks) --%>
    </form>
    <script type="text/javascript">
        // "refresh|<triggerId>|<reportName>" and "reset|...": Page_Load hands the argument to
        // RaisePostBackEvent; the empty target makes a full postback that is not raised twice.
        function DRPostBack(verb, triggerId) {
            __doPostBack('', verb + '|' + triggerId + '|' + "<%= GetReportName(true) %>");
        }
        function DRRefreshReport(triggerId) { DRPostBack('refresh', triggerId); }
        function DRResetReport(triggerId) { DRPostBack('reset', triggerId); }

        // A refresh or reset is set up: the portal's waitnoui.aspx starts it, answers OK while it
        // runs and DONE with the new web report's URL; a failed one is sent back to Default.aspx.
        function DRWaitForReport() {
            var rq = new XMLHttpRequest();
            rq.open('GET', "<%= DRRedirectBase %>waitnoui.aspx", true);
            rq.onload = function () {
                var answer = null;
                try { answer = JSON.parse(rq.responseText); } catch (e) { }
                if (answer == null)
                    window.location.href = 'Default.aspx';
                else if (answer.code == 'DONE')
                    window.parent.location.href = answer.data;
                else if (answer.code == 'ERROR')
                    alert(answer.data);
                else
                    setTimeout(DRWaitForReport, 1000);
            };
            rq.send();
        }

        // After every load and partial postback: the handlers' message and parent redirect.
        function DRShowResults() {
            var message = document.getElementById('<%= DRAlertMessageValue.ClientID %>');
            var redirect = document.getElementById('<%= DRParentRedirectURL.ClientID %>');
            if (message.value.length > 0) {
                alert(message.value);
                message.value = '';
            }
            if (redirect.value.length > 0) {
                var url = redirect.value;
                redirect.value = '';
                window.parent.location.href = url;
            }
            else if (document.getElementById('DRWaitProcess').value != '0')
                DRWaitForReport();
        }

        window.onload = function () {
            document.getElementById('<%= DRUTCOffsetHours.ClientID %>').value = -new Date().getTimezoneOffset() / 60;
            if (!<%= showContextMenuStr %>)
                document.oncontextmenu = function () { return false; };
            Sys.WebForms.PageRequestManager.getInstance().add_endRequest(DRShowResults);
            DRShowResults();
        };
    </script>
</body>
</html>
