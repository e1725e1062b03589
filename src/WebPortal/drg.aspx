<%@ Page Language="C#" MasterPageFile="~/DRWeb.Master" AutoEventWireup="true" CodeBehind="drg.aspx.cs" Inherits="WebPortal.drg" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3><%= getLangString("DYN_REP_GEN") %></h3>
    <table id="idTableNames" runat="server">
        <tr><td><%= getLangString("REPORT_SELECTED") %></td><td><b id="RepName" runat="server"></b></td></tr>
        <tr><td>Instance</td><td><b id="RepInstance" runat="server"></b></td></tr>
    </table>
    <p><%= getLangString("SELECT_TYPE_GEN") %></p>
    <label><input type="radio" name="DrgMode" value="2" checked="checked" onclick="SwitchMode()" /><%= getLangString("TYPE_DYN_FIXED") %></label>
    <label><input type="radio" name="DrgMode" value="3" onclick="SwitchMode()" /><%= getLangString("TYPE_DYN_RELATIVE") %></label>
    <label><input type="radio" name="DrgMode" value="4" onclick="SwitchMode()" /><%= getLangString("TYPE_DYN_ABSOLUTE") %></label>
    <label><input type="radio" name="DrgMode" value="5" onclick="SwitchMode()" /><%= getLangString("TYPE_DYN_ORIGINAL") %></label>
    <label><input type="radio" name="DrgMode" value="6" onclick="SwitchMode()" /><%= getLangString("BATCH_BASED") %></label>

    <div id="DrgMode2">
        <select id="FTimeMode"><option value="0"><%= getLangString("LAST") %></option><option value="1"><%= getLangString("CURRENT") %></option></select>
        <input id="FTimeNb" type="text" value="1" size="<%= GetSpinSize() %>" />
        <select id="FTimePeriod">
            <option value="0"><%= getLangString("MINUTE_S") %></option>
            <option value="1"><%= getLangString("HOUR_S") %></option>
            <option value="2" selected="selected"><%= getLangString("DAY_S") %></option>
            <option value="3"><%= getLangString("WEEK_S") %></option>
            <option value="4"><%= getLangString("MONTH_S") %></option>
            <option value="5"><%= getLangString("QUARTER_S") %></option>
            <option value="6"><%= getLangString("YEAR_S") %></option>
        </select>
    </div>
    <div id="DrgMode3">
        <table>
            <tr><td></td><td><%= getLangString("DAYS_BACK") %></td><td><%= getLangString("HMS") %></td></tr>
            <tr><td><%= getLangString("FROM") %></td><td><input id="RDayFrom" type="text" value="1" size="<%= GetSpinSize() %>" /></td>
                <td><input id="RTimeFromH" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="RTimeFromM" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="RTimeFromS" type="text" value="0" size="<%= GetSpinSize() %>" /></td></tr>
            <tr><td><%= getLangString("TO") %></td><td><input id="RDayTo" type="text" value="0" size="<%= GetSpinSize() %>" /></td>
                <td><input id="RTimeToH" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="RTimeToM" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="RTimeToS" type="text" value="0" size="<%= GetSpinSize() %>" /></td></tr>
        </table>
    </div>
    <div id="DrgMode4">
        <table>
            <tr><td></td><td><%= getLangString("DMY") %></td><td><%= getLangString("HMS") %></td></tr>
            <tr><td><%= getLangString("FROM") %></td><td><input id="ADateFrom" type="text" placeholder="dd/mm/yyyy" /></td>
                <td><input id="ATimeFromH" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="ATimeFromM" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="ATimeFromS" type="text" value="0" size="<%= GetSpinSize() %>" /></td></tr>
            <tr><td><%= getLangString("TO") %></td><td><input id="ADateTo" type="text" placeholder="dd/mm/yyyy" /></td>
                <td><input id="ATimeToH" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="ATimeToM" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="ATimeToS" type="text" value="0" size="<%= GetSpinSize() %>" /></td></tr>
        </table>
        <label><input id="UTCTime" type="checkbox" />UTC</label>
    </div>
    <div id="DrgMode5">
        <%= getLangString("DMY") %> <input id="OriginalDate" type="text" placeholder="dd/mm/yyyy" />
        <%= getLangString("HMS") %> <input id="OriginalH" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="OriginalM" type="text" value="0" size="<%= GetSpinSize() %>" />:<input id="OriginalS" type="text" value="0" size="<%= GetSpinSize() %>" />
    </div>
    <div id="DrgMode6">
        <%= getLangString("BATCH_SELECT_DEF") %> <select id="batchDef" runat="server"></select>
        <%= getLangString("BATCH_MODE") %>
        <select id="BatchType" onchange="SwitchMode()">
            <option value="0"><%= getLangString("BATCH_MODE_LAST") %></option>
            <option value="1"><%= getLangString("BATCH_MODE_CURRENT") %></option>
            <option value="2"><%= getLangString("BATCH_MODE_GOLDEN_BATCH") %></option>
            <option value="3"><%= getLangString("BATCH_MODE_ABSOLUTE_ID") %></option>
            <option value="4"><%= getLangString("BATCH_GEN_SPECIFIC_ID") %></option>
        </select>
        <div id="DrgBatch0"><input id="BatchCount" type="text" value="1" size="<%= GetSpinSize() %>" /> <%= getLangString("BATCH") %></div>
        <div id="DrgBatch3">
            <asp:UpdatePanel ID="UpdatePanel_absoluteBatchs" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:DropDownList ID="batchAbsoluteId" runat="server" OnSelectedIndexChanged="batchAbsolute_SelectedIndexChanged" />
            </ContentTemplate></asp:UpdatePanel>
            <asp:UpdatePanel ID="UpdatePanel_btnBrowseBatchIDs" runat="server" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="btnBrowseAbsoluteId" runat="server" Text="..." OnClick="btnBrowseAbsoluteId_Click" />
            </ContentTemplate></asp:UpdatePanel>
        </div>
        <div id="DrgBatch4">
            <asp:UpdatePanel ID="UpdatePanel_btnBatchBrowse" runat="server"><ContentTemplate>
                <asp:LinkButton ID="batchBrowse" runat="server" OnClick="batchBrowse_Click"><%= getLangString("ALL_BATCH_IDS") %></asp:LinkButton>
            </ContentTemplate></asp:UpdatePanel>
            <table>
                <tr><td><%= getLangString("BATCH_FROM") %></td>
                    <td><asp:UpdatePanel ID="UpdatePanel_batchFrom" runat="server" UpdateMode="Conditional"><ContentTemplate>
                        <asp:DropDownList ID="batchFrom" runat="server" AutoPostBack="true" OnSelectedIndexChanged="batchFrom_SelectedIndexChanged" />
                    </ContentTemplate></asp:UpdatePanel></td>
                    <td><asp:UpdatePanel ID="UpdatePanel_batchTimeFrom" runat="server" UpdateMode="Conditional"><ContentTemplate>
                        <asp:TextBox ID="batchTimeFrom" runat="server" ReadOnly="true" />
                    </ContentTemplate><Triggers><asp:AsyncPostBackTrigger ControlID="batchFrom" EventName="SelectedIndexChanged" /></Triggers></asp:UpdatePanel></td></tr>
                <tr><td><%= getLangString("BATCH_TO") %></td>
                    <td><asp:UpdatePanel ID="UpdatePanel_batchTo" runat="server" UpdateMode="Conditional"><ContentTemplate>
                        <asp:DropDownList ID="batchTo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="batchTo_SelectedIndexChanged" />
                    </ContentTemplate></asp:UpdatePanel></td>
                    <td><asp:UpdatePanel ID="UpdatePanel_batchTimeTo" runat="server" UpdateMode="Conditional"><ContentTemplate>
                        <asp:TextBox ID="batchTimeTo" runat="server" ReadOnly="true" />
                    </ContentTemplate><Triggers><asp:AsyncPostBackTrigger ControlID="batchTo" EventName="SelectedIndexChanged" /></Triggers></asp:UpdatePanel></td></tr>
            </table>
        </div>
        <asp:UpdatePanel ID="UpdatePanel_loading" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <div id="blockLoadingBrowse" runat="server"><asp:Label ID="Label_batchLoading" runat="server" /></div>
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel_loadingError" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <div id="blockLoadingBrowseError" runat="server"><asp:Label ID="Label_batchLoadingError" runat="server" CssClass="error" /></div>
        </ContentTemplate></asp:UpdatePanel>
    </div>
    <p><input id="DrgGenerate" type="button" value="<%= getLangString("GENERATE") %>" onclick="Generate()" /></p>

    <script type="text/javascript">
        // The form shows the fields of the chosen period type; Generate builds the generate.aspx
        // query from them (typeRep 2 fixed, 3 relative, 4 absolute, 5 original time, 6 batch).
        function DrgMode() {
            var r = document.getElementsByName('DrgMode');
            for (var i = 0; i < r.length; i++)
                if (r[i].checked) return r[i].value;
            return '2';
        }
        function SwitchMode() {
            var mode = DrgMode(), batchType = document.getElementById('BatchType').value;
            for (var m = 2; m <= 6; m++)
                document.getElementById('DrgMode' + m).style.display = m == mode ? '' : 'none';
            document.getElementById('DrgBatch0').style.display = batchType == '0' || batchType == '1' ? '' : 'none';
            document.getElementById('DrgBatch3').style.display = batchType == '3' ? '' : 'none';
            document.getElementById('DrgBatch4').style.display = batchType == '4' ? '' : 'none';
        }
        function DrgQuery(name) {
            var m = new RegExp('[?&]' + name + '=([^&#]*)', 'i').exec(location.search);
            return m ? m[1] : null;
        }
        function DrgValue(id) {
            return encodeURIComponent(document.getElementById(id).value);
        }
        function DrgText(id) {
            var s = document.getElementById(id);
            return s && s.selectedIndex >= 0 ? encodeURIComponent(s.options[s.selectedIndex].text) : '';
        }
        function Generate() {
            var mode = DrgMode(), fields = [];
            var url = 'generate.aspx?typeRep=' + mode + '&RepId=' + DrgQuery('RepId');
            if (DrgQuery('InstanceId') != null)
                url += '&InstanceId=' + DrgQuery('InstanceId');
            switch (mode) {
                case '2': fields = ['FTimeMode', 'FTimeNb', 'FTimePeriod']; break;
                case '3': fields = ['RDayFrom', 'RTimeFromH', 'RTimeFromM', 'RTimeFromS', 'RDayTo', 'RTimeToH', 'RTimeToM', 'RTimeToS']; break;
                case '4':
                    url += '&UTCTime=' + (document.getElementById('UTCTime').checked ? '1' : '0');
                    fields = ['ADateFrom', 'ATimeFromH', 'ATimeFromM', 'ATimeFromS', 'ADateTo', 'ATimeToH', 'ATimeToM', 'ATimeToS'];
                    break;
                case '5': fields = ['OriginalDate', 'OriginalH', 'OriginalM', 'OriginalS']; break;
                case '6':
                    var batchType = document.getElementById('BatchType').value;
                    url += '&BatchName=' + DrgValue('<%= batchDef.ClientID %>') + '&BatchType=' + batchType;
                    if (batchType == '0' || batchType == '1') fields = ['BatchCount'];
                    if (batchType == '3') url += '&BatchAbsoluteID=' + DrgText('<%= batchAbsoluteId.ClientID %>');
                    if (batchType == '4') url += '&BatchSpecIdGen=1&BatchFrom=' + DrgText('<%= batchFrom.ClientID %>') + '&BatchTo=' + DrgText('<%= batchTo.ClientID %>');
                    break;
            }
            for (var i = 0; i < fields.length; i++)
                url += '&' + fields[i] + '=' + DrgValue(fields[i]);
            location.href = url;
        }
    </script>
</asp:Content>
