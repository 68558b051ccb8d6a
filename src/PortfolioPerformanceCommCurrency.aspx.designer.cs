//------------------------------------------------------------------------------
// The controls of PortfolioPerformanceCommCurrency.aspx that the code-behind reads.
//------------------------------------------------------------------------------

public partial class Reports_PortfolioPerformanceCommCurrency
{
    protected global::System.Web.UI.WebControls.DropDownList ddldate;
    protected global::System.Web.UI.WebControls.DropDownList ddlrptview;
    protected global::System.Web.UI.WebControls.DropDownList ddlrpttype;
    protected global::System.Web.UI.WebControls.DropDownList ddlGroup;
    protected global::System.Web.UI.WebControls.DropDownList ddlgrouptype;
    protected global::System.Web.UI.WebControls.DropDownList ddlmtmcalbasis;
    protected global::System.Web.UI.WebControls.DropDownList cmbgroup;
    protected global::System.Web.UI.WebControls.DropDownList cmbclient;
    protected global::System.Web.UI.WebControls.DropDownList ddlExport;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtfor;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtExpiry;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtfrom;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtto;
    protected global::System.Web.UI.WebControls.CheckBoxList chkinstrutype;
    protected global::System.Web.UI.WebControls.CheckBox ChkBFQty;
    protected global::System.Web.UI.WebControls.CheckBox ChkBFPositionValue;
    protected global::System.Web.UI.WebControls.CheckBox ChkConsolidatedExchange;
    protected global::System.Web.UI.WebControls.CheckBox chkopen;
    protected global::System.Web.UI.WebControls.CheckBox chkopenbfpositive;
    protected global::System.Web.UI.WebControls.CheckBox chkclosepricezero;
    protected global::System.Web.UI.WebControls.CheckBox chknetpremium;
    protected global::System.Web.UI.WebControls.CheckBox chkCharge;
    protected global::System.Web.UI.WebControls.CheckBox chkInterest;
    protected global::System.Web.UI.WebControls.CheckBox ChkDISTRIBUTION;
    protected global::System.Web.UI.WebControls.CheckBox ChkMarketValue;
    protected global::System.Web.UI.WebControls.CheckBox ChkActiveCurrency;
    protected global::System.Web.UI.WebControls.CheckBox chkChargeBrkUp;
    protected global::System.Web.UI.WebControls.CheckBox chkDoNotShowAssetWiseTot;
    protected global::System.Web.UI.WebControls.RadioButton rdbClientALL;
    protected global::System.Web.UI.WebControls.RadioButton rdbranchAll;
    protected global::System.Web.UI.WebControls.RadioButton rdddlgrouptypeAll;
    protected global::System.Web.UI.WebControls.RadioButton rdbunderlyingall;
    protected global::System.Web.UI.WebControls.RadioButton rdbExpiryAll;
    protected global::System.Web.UI.WebControls.RadioButton rdbTerminalAll;
    protected global::System.Web.UI.WebControls.RadioButton rdbnetclientboth;
    protected global::System.Web.UI.WebControls.RadioButton rdbnetclientrecivabel;
    protected global::System.Web.UI.WebControls.RadioButton rdbnetclientpayabel;
    protected global::System.Web.UI.WebControls.RadioButton rbScreen;
    protected global::System.Web.UI.WebControls.RadioButton rbPrint;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_Client;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_Branch;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_Group;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_Product;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_Expiry;
    protected global::System.Web.UI.WebControls.TextBox txtTerminal_hidden;
    protected global::System.Web.UI.WebControls.Label listRecord;
    protected global::System.Web.UI.WebControls.Button btnshow;
    protected global::System.Web.UI.WebControls.Button btnhide;
    protected global::System.Web.UI.WebControls.Button btnPrevious;
    protected global::System.Web.UI.WebControls.Button btnNext;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DivReport;
}
