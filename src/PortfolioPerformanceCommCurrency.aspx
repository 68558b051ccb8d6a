<%@ Page Language="C#" AutoEventWireup="true" Inherits="Reports_PortfolioPerformanceCommCurrency" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Portfolio Performance</title>
    <script type="text/javascript">
        function Show(id, show) { document.getElementById(id).style.display = show ? '' : 'none'; }
        function Page_Load() { Show('divReportArea', false); }
        function SignOff() { window.location = '../stubs/Login.aspx'; }
        function NORECORD(n) {
            Show('divReportArea', false);
            document.getElementById('divMessage').innerHTML = n == 1 ? 'No Record Found.' : 'Please select an instrument type.';
            Show('divMessage', true);
        }
        function Display() {
            Show('divMessage', false);
            Show('divReportArea', true);
            Show('trPaging', document.getElementById('ddlrpttype').value == '0');
        }
        function fnddldate() {
            var period = document.getElementById('ddldate').value == '1';
            Show('trAsOn', !period);
            Show('trPeriod', period);
        }
        function fnddlGroup() {
            var group = document.getElementById('ddlGroup').value == '1';
            Show('trBranch', !group);
            Show('trGroup', group);
        }
        function fnGroupChange() {
            fnddlGroup();
            if (document.getElementById('ddlGroup').value == '1')
                document.getElementById('btnhide').click();
        }
        // The pick list of chosen clients, branches, groups, assets or expiries.
        var PickKind;
        function ShowPick(kind) {
            PickKind = kind;
            document.getElementById('spanPickKind').innerHTML = kind;
            document.getElementById('lstPick').options.length = 0;
            Show('divPick', true);
        }
        function AddPick() {
            var txt = document.getElementById('txtPick');
            if (txt.value != '')
                document.getElementById('lstPick').options.add(new Option(txt.value, txt.value));
            txt.value = '';
        }
        function DonePick() {
            var items = [], list = document.getElementById('lstPick');
            for (var i = 0; i < list.options.length; i++)
                items.push(list.options[i].value + ';' + list.options[i].text);
            if (items.length > 0)
                CallServer(PickKind + '~' + items.join(','), '');
            Show('divPick', false);
        }
        function ReceiveServerData(reply) {
            var parts = reply.split('~');
            var fields = { Clients: 'HiddenField_Client', Branch: 'HiddenField_Branch', Group: 'HiddenField_Group', Product: 'HiddenField_Product', Expiry: 'HiddenField_Expiry' };
            if (fields[parts[0]])
                document.getElementById(fields[parts[0]]).value = parts[1];
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <table id="tblFilter">
            <tr><td>Date</td><td>
                <asp:DropDownList ID="ddldate" runat="server" onchange="fnddldate()">
                    <asp:ListItem Value="0" Text="As On Date" />
                    <asp:ListItem Value="1" Text="For A Period" />
                </asp:DropDownList></td></tr>
            <tr id="trAsOn"><td>For / Expiry</td><td>
                <dxe:ASPxDateEdit ID="dtfor" runat="server" /> <dxe:ASPxDateEdit ID="dtExpiry" runat="server" /></td></tr>
            <tr id="trPeriod"><td>From / To</td><td>
                <dxe:ASPxDateEdit ID="dtfrom" runat="server" /> <dxe:ASPxDateEdit ID="dtto" runat="server" /></td></tr>
            <tr><td>View</td><td>
                <asp:DropDownList ID="ddlrptview" runat="server">
                    <asp:ListItem Value="0" Text="Branch/Group And Client Wise" />
                    <asp:ListItem Value="1" Text="Asset And Contract Wise" />
                </asp:DropDownList>
                <asp:DropDownList ID="ddlrpttype" runat="server">
                    <asp:ListItem Value="0" Text="Detail" />
                    <asp:ListItem Value="1" Text="Summary" />
                </asp:DropDownList></td></tr>
            <tr><td>Group By</td><td>
                <asp:DropDownList ID="ddlGroup" runat="server" onchange="fnGroupChange()">
                    <asp:ListItem Value="0" Text="Branch" />
                    <asp:ListItem Value="1" Text="Group" />
                </asp:DropDownList></td></tr>
            <tr id="trBranch"><td>Branch</td><td>
                <asp:RadioButton ID="rdbranchAll" runat="server" GroupName="Branch" Text="All" Checked="true" />
                <asp:RadioButton ID="rdbranchSelected" runat="server" GroupName="Branch" Text="Selected" onclick="ShowPick('Branch')" /></td></tr>
            <tr id="trGroup"><td>Group Type</td><td>
                <asp:DropDownList ID="ddlgrouptype" runat="server" />
                <asp:RadioButton ID="rdddlgrouptypeAll" runat="server" GroupName="GroupType" Text="All" Checked="true" />
                <asp:RadioButton ID="rdddlgrouptypeSelected" runat="server" GroupName="GroupType" Text="Selected" onclick="ShowPick('Group')" /></td></tr>
            <tr><td>Clients</td><td>
                <asp:RadioButton ID="rdbClientALL" runat="server" GroupName="Client" Text="All" Checked="true" />
                <asp:RadioButton ID="rdbClientSelected" runat="server" GroupName="Client" Text="Selected" onclick="ShowPick('Clients')" /></td></tr>
            <tr><td>Asset</td><td>
                <asp:RadioButton ID="rdbunderlyingall" runat="server" GroupName="Underlying" Text="All" Checked="true" />
                <asp:RadioButton ID="rdbunderlyingSelected" runat="server" GroupName="Underlying" Text="Selected" onclick="ShowPick('Product')" /></td></tr>
            <tr><td>Expiry</td><td>
                <asp:RadioButton ID="rdbExpiryAll" runat="server" GroupName="Expiry" Text="All" Checked="true" />
                <asp:RadioButton ID="rdbExpirySelected" runat="server" GroupName="Expiry" Text="Selected" onclick="ShowPick('Expiry')" /></td></tr>
            <tr><td>Terminal</td><td>
                <asp:RadioButton ID="rdbTerminalAll" runat="server" GroupName="Terminal" Text="All" Checked="true" />
                <asp:RadioButton ID="rdbTerminalSelected" runat="server" GroupName="Terminal" Text="Id" />
                <asp:TextBox ID="txtTerminal_hidden" runat="server" /></td></tr>
            <tr><td>Instrument</td><td>
                <asp:CheckBoxList ID="chkinstrutype" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="FUT" Text="Futures" Selected="true" />
                    <asp:ListItem Value="C" Text="Call" Selected="true" />
                    <asp:ListItem Value="P" Text="Put" Selected="true" />
                    <asp:ListItem Value="ACROSS" Text="Across Exchange" />
                </asp:CheckBoxList></td></tr>
            <tr><td>MTM Basis</td><td>
                <asp:DropDownList ID="ddlmtmcalbasis" runat="server">
                    <asp:ListItem Value="1" Text="Instrument Close" />
                    <asp:ListItem Value="2" Text="Asset Close" />
                    <asp:ListItem Value="0" Text="Both" />
                </asp:DropDownList></td></tr>
            <tr><td>Net Clients</td><td>
                <asp:RadioButton ID="rdbnetclientboth" runat="server" GroupName="NetClient" Text="Both" Checked="true" />
                <asp:RadioButton ID="rdbnetclientrecivabel" runat="server" GroupName="NetClient" Text="Receivable" />
                <asp:RadioButton ID="rdbnetclientpayabel" runat="server" GroupName="NetClient" Text="Payable" /></td></tr>
            <tr><td>Options</td><td>
                <asp:CheckBox ID="ChkBFQty" runat="server" Text="Ignore B/F Qty" />
                <asp:CheckBox ID="ChkBFPositionValue" runat="server" Text="Value B/F Position" />
                <asp:CheckBox ID="ChkConsolidatedExchange" runat="server" Text="Consolidate Exchange Segments" />
                <asp:CheckBox ID="chkopen" runat="server" Text="Open Positions Only" />
                <asp:CheckBox ID="chkopenbfpositive" runat="server" Text="Open B/F Positive" />
                <asp:CheckBox ID="chkclosepricezero" runat="server" Text="Close Price Zero" />
                <asp:CheckBox ID="chknetpremium" runat="server" Text="Net Premium" />
                <asp:CheckBox ID="chkCharge" runat="server" Text="Charges" />
                <asp:CheckBox ID="chkChargeBrkUp" runat="server" Text="Charge Break-Up" />
                <asp:CheckBox ID="ChkMarketValue" runat="server" Text="Including Brokerage" />
                <asp:CheckBox ID="chkInterest" runat="server" Text="Interest" />
                <asp:CheckBox ID="ChkDISTRIBUTION" runat="server" Text="Distribution" />
                <asp:CheckBox ID="ChkActiveCurrency" runat="server" Text="Active Currency" />
                <asp:CheckBox ID="chkDoNotShowAssetWiseTot" runat="server" Text="Do Not Show Asset Wise Total" /></td></tr>
            <tr><td>Output</td><td>
                <asp:RadioButton ID="rbScreen" runat="server" GroupName="Output" Text="Screen" Checked="true" />
                <asp:RadioButton ID="rbPrint" runat="server" GroupName="Output" Text="Print" /></td></tr>
            <tr><td></td><td>
                <asp:Button ID="btnshow" runat="server" Text="Show" OnClick="btnshow_Click" />
                <asp:Button ID="btnhide" runat="server" Text="Group Types" OnClick="btnhide_Click" style="display:none" /></td></tr>
        </table>
        <div id="divPick" style="display:none">
            <span id="spanPickKind"></span>:
            <input type="text" id="txtPick" /> <input type="button" value="Add" onclick="AddPick()" />
            <select id="lstPick" size="4" multiple="multiple"></select>
            <input type="button" value="Done" onclick="DonePick()" />
        </div>
        <asp:HiddenField ID="HiddenField_Client" runat="server" />
        <asp:HiddenField ID="HiddenField_Branch" runat="server" />
        <asp:HiddenField ID="HiddenField_Group" runat="server" />
        <asp:HiddenField ID="HiddenField_Product" runat="server" />
        <asp:HiddenField ID="HiddenField_Expiry" runat="server" />
        <div id="divMessage" style="display:none"></div>
        <div id="divReportArea" style="display:none">
            <asp:DropDownList ID="cmbgroup" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbgroup_SelectedIndexChanged" />
            <span id="trPaging">
                <asp:DropDownList ID="cmbclient" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbclient_SelectedIndexChanged" />
                <asp:Button ID="btnPrevious" runat="server" Text="Previous" OnClick="btnPrevious_Click" />
                <asp:Label ID="listRecord" runat="server" />
                <asp:Button ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" />
            </span>
            <asp:DropDownList ID="ddlExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlExport_SelectedIndexChanged" onchange="var d = this; setTimeout(function () { d.selectedIndex = 0; }, 500);">
                <asp:ListItem Value="0" Text="Export" />
                <asp:ListItem Value="E" Text="Excel" />
                <asp:ListItem Value="S" Text="Excel: client asset summary" />
            </asp:DropDownList>
            <div id="DivReport" runat="server"></div>
        </div>
        <script type="text/javascript">fnddldate(); fnddlGroup();</script>
    </form>
</body>
</html>
