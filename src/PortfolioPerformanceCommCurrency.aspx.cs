/*
 * Collects filters for a commodity and currency portfolio performance report, runs the
 * PerformanceReportCommCurrency stored procedure with them, and keeps the returned DataSet in
 * ViewState. Show runs procedure, which calls htmlbind. htmlbind fills cmbgroup with groups or
 * assets and cmbclient with the clients or contracts of the chosen one. bind_Details then renders
 * a single client or contract at a time as an HTML table in DivReport, paged by CurrentPage and
 * LastPage. Paging, combo changes and export read the stored DataSet back instead of querying
 * again, so a Show must come first. A separate client callback path turns selection lists into
 * strings through the shared data field.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text;
using DevExpress.Web.ASPxEditors;

public partial class Reports_PortfolioPerformanceCommCurrency : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Result of the current client callback: set by RaiseCallbackEvent and returned by
    /// GetCallbackResult, which ASP.NET calls in that order within one callback request.
    /// </summary>
    String data;
    int pageindex;
    /// <summary>
    /// Filled by procedure, then replaced in most methods by the copy held in ViewState["dataset"].
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// The distinct clients or contracts of the chosen group or asset, in the order they are bound
    /// to cmbclient; also kept as ViewState["clients"] for paging.
    /// </summary>
    DataTable Distinctclient = new DataTable();
    /// <summary>
    /// The distinct group or asset pairs bound to cmbgroup.
    /// </summary>
    DataTable dtgroupcontactid = new DataTable();
    BusinessLogicLayer.Converter oconverter = new BusinessLogicLayer.Converter();
    /// <summary>
    /// Uses the same DBConnectionDefault setting as the SqlConnection that procedure opens.
    /// </summary>
    BusinessLogicLayer.DBEngine oDBEngine = new BusinessLogicLayer.DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a userid in session this only registers the client SignOff script; the rest of
        // Page_Load still runs.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SignOff", "<script>SignOff();</script>");
        }
        // Only the first request seeds the date editors and calls the client Page_Load script, so
        // postbacks keep what the user entered.
        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");
            date();
        }
        ddldate.Focus();
        // The client function CallServer(arg, context) starts a callback whose string result is
        // handed to the client function ReceiveServerData. It is registered again on every
        // request, postbacks included.
        String callbackRef = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript = "function CallServer(arg, context){ " + callbackRef + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
    }
    /// <summary>
    /// Zero-based index of the shown row of Distinctclient, which matches the cmbclient index. It
    /// is kept in ViewState across postbacks and reads as 0 when unset.
    /// </summary>
    public int CurrentPage
    {
        get
        {
            if (this.ViewState["CurrentPage"] == null)
            {
                return 0;
            }
            else
            {
                // Read back through Convert.ToInt16, so a stored value outside -32768 to 32767
                // throws OverflowException.
                return Convert.ToInt16(this.ViewState["CurrentPage"].ToString());
            }
        }
        set
        {
            this.ViewState["CurrentPage"] = value;
        }
    }
    /// <summary>
    /// Index of the last row of Distinctclient, i.e. its count minus one; -1 when the chosen group
    /// or asset has no clients or contracts.
    /// </summary>
    public int LastPage
    {
        get
        {
            if (this.ViewState["LastPage"] == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt16(this.ViewState["LastPage"].ToString());
            }
        }
        set
        {
            this.ViewState["LastPage"] = value;
        }
    }

    #region onclick event for the Page
    /// <summary>
    /// The argument has the form "Kind~item,item,...", where each item is "value;text". The kind
    /// decides how the values are joined into data. A missing '~' makes CallParameters[1] throw.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(String eventArgument)
    {
        string[] CallParameters, var_Parameters;

        string finalvariable;
        string finalvariable2;

        CallParameters = eventArgument.Split('~');
        var_Parameters = CallParameters[1].Split(',');

        finalvariable = "";
        finalvariable2 = "";
        for (int i = 0; i < var_Parameters.Length; i++)
        {
            // For kinds other than Clients and Expiry the values stay unquoted. For example
            // "Product~12;Gold,15;Silver" gives finalvariable "12,15" and finalvariable2
            // "12;Gold,15;Silver".
            if (CallParameters[0] != "Clients" && CallParameters[0] != "Expiry")
            {

                string[] Single_Parameters = var_Parameters[i].Split(';');
                if (finalvariable == "")
                {
                    finalvariable = Single_Parameters[0];
                    finalvariable2 = Single_Parameters[0] + ";" + Single_Parameters[1];
                }
                else
                {
                    finalvariable = finalvariable + "," + Single_Parameters[0];
                    finalvariable2 = finalvariable2 + ',' + Single_Parameters[0] + ';' + Single_Parameters[1];
                }
            }
            else
            {
                // Clients and Expiry keep only the part before '-' of each item's value and wrap
                // it in single quotes. For example "Clients~C1-A;x,C2-B;y" gives finalvariable
                // "'C1','C2'".
                string[] Single_Parameters1 = var_Parameters[i].Split(';');
                string[] Single_Parameters = Single_Parameters1[0].Split('-');
                if (finalvariable == "")
                {
                    if (CallParameters[0] == "MAILEMPLOYEE")
                    {
                        finalvariable = Single_Parameters[0];
                    }
                    else
                    {
                        finalvariable = "'" + Single_Parameters[0] + "'";
                        finalvariable2 = "'" + Single_Parameters[0] + "';" + Single_Parameters1[1];
                    }

                }
                else
                {
                    if (CallParameters[0] == "MAILEMPLOYEE")
                    {
                        finalvariable = finalvariable + "," + Single_Parameters[0];

                    }
                    else
                    {
                        finalvariable = finalvariable + ",'" + Single_Parameters[0] + "'";
                        finalvariable2 = finalvariable2 + ",'" + Single_Parameters[0] + "';" + Single_Parameters1[1];

                    }
                }
            }
        }

        // Only finalvariable reaches the result, prefixed by its kind. A kind not listed here
        // leaves data null, because each callback is served by a new page instance.
        if (CallParameters[0] == "Clients")
        {
            data = "Clients~" + finalvariable;

        }
        if (CallParameters[0] == "Expiry")
        {
            data = "Expiry~" + finalvariable;

        }
        if (CallParameters[0] == "Product")
        {
            data = "Product~" + finalvariable;
        }
        if (CallParameters[0] == "Group")
        {
            data = "Group~" + finalvariable;
        }
        if (CallParameters[0] == "Branch")
        {
            data = "Branch~" + finalvariable;
        }
        // MAILEMPLOYEE takes the first branch of the loop above, so its values are joined
        // unquoted.
        if (CallParameters[0] == "MAILEMPLOYEE")
        {
            data = "MAILEMPLOYEE~" + finalvariable;
        }
    }
    #endregion

    /// <summary>
    /// Returns whatever RaiseCallbackEvent stored in data during this same callback.
    /// </summary>
    String System.Web.UI.ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }
    #region Date
    /// <summary>
    /// Sets the date edit formats, and the default period and as-on dates shown on first load.
    /// </summary>
    private void date()
    {

        dtfor.EditFormatString = oconverter.GetDateFormat("Date");
        dtfrom.EditFormatString = oconverter.GetDateFormat("Date");
        dtExpiry.EditFormatString = oconverter.GetDateFormat("Date");
        dtto.EditFormatString = oconverter.GetDateFormat("Date");
        // Up to two most recent distinct equity_effectuntil values that fall in the current year,
        // in a month no later than the current one, newest first.
        DataTable tmpdt = oDBEngine.GetDataTable("master_equity", " DISTINCT top 2 equity_effectuntil", "  month(equity_effectuntil)<=month(getdate()) and year(equity_effectuntil)=year(getdate())", " equity_effectuntil desc");
        // With two rows, the default period runs from the day after the older date through the
        // newer date.
        if (tmpdt.Rows.Count == 2)
        {
            // The older date is rebuilt from year, month and day, which drops any time part,
            // before one day is added.
            dtfrom.Value = Convert.ToDateTime(new DateTime(Convert.ToDateTime(tmpdt.Rows[1][0].ToString()).Year, Convert.ToDateTime(tmpdt.Rows[1][0].ToString()).Month, Convert.ToDateTime(tmpdt.Rows[1][0].ToString()).Day).AddDays(1).ToString());
            dtto.Value = Convert.ToDateTime(tmpdt.Rows[0][0].ToString()); 
        }
        else
        {
            // With fewer than two rows, both ends of the period take the date from
            // oDBEngine.GetDate.
            dtfrom.Value = Convert.ToDateTime(oDBEngine.GetDate().ToString());
            dtto.Value = Convert.ToDateTime(oDBEngine.GetDate().ToString()); 
        }
      
        string[] datetimeformat;
        // dtfor takes the third string that GetDateTimeFormats yields for the database date,
        // parsed back to a DateTime. dtExpiry starts equal to it.
        datetimeformat = oDBEngine.GetDate().GetDateTimeFormats();
        dtfor.Value = Convert.ToDateTime(datetimeformat[2]);
        dtExpiry.Value = dtfor.Value;
    }
    #endregion
    #region Button
    /// <summary>
    /// Loads group types only when grouping "1" is chosen and no group has been picked yet in
    /// HiddenField_Group.
    /// </summary>
    protected void btnhide_Click(object sender, EventArgs e)
    {
        if (ddlGroup.SelectedItem.Value.ToString() == "1" && HiddenField_Group.Value.ToString().Trim() == "")
        {
            BindGroup();
        }
    }
    /// <summary>
    /// Appends the internal exchange ids of the current company to ViewState["segment"]. procedure
    /// calls it once for each selected instrument item that is not FUT, C or P.
    /// </summary>
    private void fn_segment()
    {
        DataTable dt;
        // Single quotes are doubled because the company id is placed inside a SQL string literal
        // below.
        string companyId = Session["LastCompany"].ToString().Trim().Replace("'", "''");
        // Session exchange segments "3", "6", "8" and "13" pick the company's CDX exchanges; any
        // other segment picks its COMM exchanges.
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "3" || HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "6" || HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "8" || HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "13")
            dt = oDBEngine.GetDataTable("tbl_master_companyexchange", "EXCH_INTERNALID", "isnull(exch_segmentid,'XXX') in ('CDX') and exch_segmentid is not null and exch_compid='" + companyId + "'", null);
        else
            dt = oDBEngine.GetDataTable("tbl_master_companyexchange", "EXCH_INTERNALID", "isnull(exch_segmentid,'XXX') in ('COMM') and exch_segmentid is not null and exch_compid='" + companyId + "'", null);

        if (dt.Rows.Count > 0)
        {
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                // procedure stores an int here first, and += with a string turns the value into a
                // string. For example a segment of 5 with ids X and Y becomes "5,X,Y".
                ViewState["segment"] += "," + dt.Rows[j][0].ToString();
            }
        }

    }
    /// <summary>
    /// Refills ddlgrouptype with the distinct group types. "Select GroupType" with value "0" is
    /// always put at index 0, even when there are no types.
    /// </summary>
    public void BindGroup()
    {
        ddlgrouptype.Items.Clear();
        DataTable dt = oDBEngine.GetDataTable("tbl_master_groupmaster", "distinct gpm_Type", null);
        if (dt.Rows.Count > 0)
        {
            ddlgrouptype.DataSource = dt;
            ddlgrouptype.DataTextField = "gpm_Type";
            ddlgrouptype.DataValueField = "gpm_Type";
            ddlgrouptype.DataBind();
            ddlgrouptype.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select GroupType", "0"));
            dt.Dispose();
        }
        else
        {
            ddlgrouptype.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select GroupType", "0"));
        }
    }
    protected void btnshow_Click(object sender, EventArgs e)
    {
        procedure();


    }
    /// <summary>
    /// Acts on the outcome of procedure. "YES" fills cmbgroup and shows the first client or
    /// contract, or the group or asset summary. "NO" and "SEECTION" call the client NORECORD script
    /// with 1 or 2.
    /// </summary>
    private void htmlbind(string result)
    {
        if (result == "YES")
        {
            // The DataSet is read from ViewState, where procedure has just stored it. Paging and
            // export read it from the same place.
            ds =(DataSet)ViewState["dataset"];
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Report view "0" is client-wise, grouped by GRPID. Any other view is scrip-wise,
                // grouped by MASTERPRODUCTID. Report type "0" is detail and any other type is
                // summary.
                if (ddlrptview.SelectedItem.Value.ToString() == "0")
                {
                    ddlbandforgroup();
                    if (ddlrpttype.SelectedItem.Value.ToString().Trim() == "0")
                    {
                        CurrentPage = 0;
                        ddlbandforClient();
                    }
                    else
                    {
                        htmltable_rpttypeclientwise_summary();
                    }
                }
                else
                {
                    ddlbandforasset();
                    if (ddlrpttype.SelectedItem.Value.ToString().Trim() == "0")
                    {
                        CurrentPage = 0;
                        ddlbandforScrip();
                    }
                    else
                    {
                        htmltable_rpttypescripwise_summary();
                    }
                }

            }

        }
        if (result == "NO")
        {
            // No rows came back: NORECORD(1), and the client Page_Load script runs again.
            ScriptManager.RegisterStartupScript(this, GetType(), "NORECORD3", "NORECORD(1);", true);
            Page.ClientScript.RegisterStartupScript(GetType(), "JScript567", "<script language='javascript'>Page_Load();</script>");

        }
        if (result == "SEECTION")
        {
            // No FUT, C or P instrument was selected, so the stored procedure was never called.
            ScriptManager.RegisterStartupScript(this, GetType(), "NORECORD3", "NORECORD(2);", true);            
        }
       

    }
    /// <summary>
    /// Builds the instrument filter and every stored procedure parameter from the controls and
    /// session, fills ds, stores it in ViewState and passes the outcome to htmlbind.
    /// </summary>
    private void procedure()
    {
        // Becomes "Chk" and is sent as @AcrossExchange when any selected instrument item is other
        // than FUT, C or P.
        string Islcm = "UnChk";
        string instrumentFilter = null;
        // The user's segment as an int. fn_segment may append exchange ids to it in the loop
        // below.
        this.ViewState["segment"] = Convert.ToInt32(Session["usersegid"].ToString());
      
        // Builds a SQL condition from the selected instruments. The first match opens a bracket
        // and later ones add an "or". For example FUT and C selected give "(Commodity_Identifier
        // LIKE 'FUT%' or (Commodity_Identifier LIKE 'OPT%' AND Commodity_tickerSeries LIKE 'C%')
        // )".
        foreach (System.Web.UI.WebControls.ListItem listItem in chkinstrutype.Items)
        {
            if (listItem.Selected)
            {
                if (listItem.Value == "FUT")
                {
                    if (instrumentFilter == null)
                    {
                        instrumentFilter = "(Commodity_Identifier LIKE  '" + listItem.Value + "%'";
                    }
                    else
                    {
                        instrumentFilter += " or Commodity_Identifier LIKE '" + listItem.Value + "%'";
                    }
                }
                
                else if (listItem.Value == "C" || listItem.Value == "P")
                {
                    if (instrumentFilter == null)
                    {
                        instrumentFilter = "((Commodity_Identifier LIKE 'OPT%' AND Commodity_tickerSeries LIKE  '" + listItem.Value + "%')";
                    }
                    else
                    {
                        instrumentFilter += " or (Commodity_Identifier LIKE 'OPT%' AND Commodity_tickerSeries LIKE  '" + listItem.Value + "%')";
                    }
                }
                else
                {
                    Islcm = "Chk";
                    fn_segment();                   
                }
            }
        }
        // Only a filter from FUT, C or P runs the report. Any other selection alone leads to the
        // "SEECTION" message.
        if (instrumentFilter != null)
        {
            instrumentFilter += " )";
            // The using block disposes the connection. The adapter opens and closes it itself
            // inside Fill.
            using (SqlConnection Derivative_con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                SqlCommand Derivative_cmd = new SqlCommand();
                Derivative_cmd.Connection = Derivative_con;
                Derivative_cmd.CommandText = "[PerformanceReportCommCurrency]";
                Derivative_cmd.CommandType = System.Data.CommandType.StoredProcedure;
                Derivative_cmd.Parameters.AddWithValue("@companyid",Session["LastCompany"].ToString());
                Derivative_cmd.Parameters.AddWithValue("@segment", this.ViewState["segment"].ToString());
                // Date mode "0" sends "NA" as @fromdate and packs the as-on date and the expiry
                // date into @todate, e.g. "yyyy-MM-dd~yyyy-MM-dd". Other modes send the two range
                // editor values as they are.
                if (ddldate.SelectedItem.Value.ToString() == "0")
                {
                    Derivative_cmd.Parameters.AddWithValue("@fromdate", "NA");
                    Derivative_cmd.Parameters.AddWithValue("@todate", Convert.ToDateTime(dtfor.Value.ToString()).ToString("yyyy-MM-dd") + '~' + Convert.ToDateTime(dtExpiry.Value.ToString()).ToString("yyyy-MM-dd"));
                }
                else
                {
                    Derivative_cmd.Parameters.AddWithValue("@fromdate", dtfrom.Value);
                    Derivative_cmd.Parameters.AddWithValue("@todate", dtto.Value);
                }
               
                if (rdbClientALL.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@clients", "All");
                else
                    Derivative_cmd.Parameters.AddWithValue("@clients", HiddenField_Client.Value);

                if (rdbunderlyingall.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@Seriesid", "ALL");
                else
                    Derivative_cmd.Parameters.AddWithValue("@Seriesid", HiddenField_Product.Value);

                if (rdbExpiryAll.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@Expiry", "ALL");
                else
                    Derivative_cmd.Parameters.AddWithValue("@Expiry", HiddenField_Expiry.Value);

                // Grouping "0" sends BRANCH with the branch selection. Any other grouping sends
                // the text of the chosen group type with the group selection.
                if (ddlGroup.SelectedItem.Value.ToString() == "0")
                {
                    Derivative_cmd.Parameters.AddWithValue("@grptype", "BRANCH");
                    if (rdbranchAll.Checked)
                        Derivative_cmd.Parameters.AddWithValue("@GrpId", "ALL");
                    else
                        Derivative_cmd.Parameters.AddWithValue("@GrpId", HiddenField_Branch.Value.ToString().Trim());
                }
                else
                {
                    Derivative_cmd.Parameters.AddWithValue("@grptype", ddlgrouptype.SelectedItem.Text.ToString().Trim());
                    if (rdddlgrouptypeAll.Checked)
                        Derivative_cmd.Parameters.AddWithValue("@GrpId", "ALL");

                    else
                        Derivative_cmd.Parameters.AddWithValue("@GrpId", HiddenField_Group.Value.ToString().Trim());
                }

                Derivative_cmd.Parameters.AddWithValue("@BranchHierchy", Session["userbranchHierarchy"].ToString().Trim());
                Derivative_cmd.Parameters.AddWithValue("@mtmcalbasis", ddlmtmcalbasis.SelectedItem.Value.ToString().Trim());
                Derivative_cmd.Parameters.AddWithValue("@rpttype", ddlrpttype.SelectedItem.Value.ToString().Trim());
                Derivative_cmd.Parameters.AddWithValue("@instrutype", instrumentFilter);
                if (rbPrint.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@PRINTCHK", "PRINT");
                else Derivative_cmd.Parameters.AddWithValue("@PRINTCHK", "SHOW");
                if (ChkDISTRIBUTION.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@CHKDISTRIBUTION", "CHK");
                else Derivative_cmd.Parameters.AddWithValue("@CHKDISTRIBUTION", "UNCHK");
                if (ChkBFQty.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@ignorebfqty", "CHK");
                else Derivative_cmd.Parameters.AddWithValue("@ignorebfqty", "UNCHK");

                if (chkopen.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@chkopen", "CHK");
                else Derivative_cmd.Parameters.AddWithValue("@chkopen", "UNCHK");

                if (chkopenbfpositive.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@chkopenbfpositive", "CHK");
                else Derivative_cmd.Parameters.AddWithValue("@chkopenbfpositive", "UNCHK");

                if (chkclosepricezero.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@chkclosepricezero", "true");
                else Derivative_cmd.Parameters.AddWithValue("@chkclosepricezero", "false");

                // Three separate checks. When none of the radio buttons is checked, @chknetclients
                // is not added at all.
                if (rdbnetclientboth.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@chknetclients", "BOTH");
                if (rdbnetclientrecivabel.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@chknetclients", "RECEIVE");
                if (rdbnetclientpayabel.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@chknetclients", "PAYBLE");

                if (rdbTerminalAll.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@chkterminal", "ALL");
                else Derivative_cmd.Parameters.AddWithValue("@chkterminal", txtTerminal_hidden.Text.ToString().Trim());

                if (ChkBFPositionValue.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@valuebfposition", "CHK");
                else Derivative_cmd.Parameters.AddWithValue("@valuebfposition", "UNCHK");

                if (chknetpremium.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@ChkPremium", "CHK");
                else Derivative_cmd.Parameters.AddWithValue("@ChkPremium", "UNCHK");

                if (ChkMarketValue.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@ChkMarketValue", "CHK");
                else Derivative_cmd.Parameters.AddWithValue("@ChkMarketValue", "UNCHK");
                Derivative_cmd.Parameters.AddWithValue("@rptview", ddlrptview.SelectedItem.Value.ToString().Trim());
                Derivative_cmd.Parameters.AddWithValue("@AcrossExchange", Islcm);
                if (ChkConsolidatedExchange.Checked)
                    Derivative_cmd.Parameters.AddWithValue("@ConsolidateExchSegment", "CHK");
                else Derivative_cmd.Parameters.AddWithValue("@ConsolidateExchSegment", "UNCHK");
                Derivative_cmd.Parameters.AddWithValue("@CalculateCharges", chkCharge.Checked ? "Y" : "N");
                Derivative_cmd.Parameters.AddWithValue("@CalculateInterest", chkInterest.Checked ? "Y" : "N");

                // Only the part of each session currency value before the first '~' is sent.
                Derivative_cmd.Parameters.AddWithValue("@ActiveCurrency", Session["ActiveCurrency"].ToString().Split('~')[0]);
                Derivative_cmd.Parameters.AddWithValue("@TradeCurrency", Session["TradeCurrency"].ToString().Split('~')[0]);

                if (ChkActiveCurrency.Checked)
                {
                    Derivative_cmd.Parameters.AddWithValue("@ChkActiveCurrency", "CHK");
                }
                else
                {
                    Derivative_cmd.Parameters.AddWithValue("@ChkActiveCurrency", "UNCHK");
                }

                if (chkChargeBrkUp.Checked)
                {
                    Derivative_cmd.Parameters.AddWithValue("@ChkChargeBrkUp", "CHK");
                }
                else
                {
                    Derivative_cmd.Parameters.AddWithValue("@ChkChargeBrkUp", "UNCHK");
                }

                if (chkDoNotShowAssetWiseTot.Checked)
                {
                    Derivative_cmd.Parameters.AddWithValue("@DoNotShowAssetWiseTot", "CHK");
                }
                else
                {
                    Derivative_cmd.Parameters.AddWithValue("@DoNotShowAssetWiseTot", "UNCHK");
                }

                SqlDataAdapter Derivative_sqldap = new SqlDataAdapter();
                Derivative_sqldap.SelectCommand = Derivative_cmd;
                // A CommandTimeout of 0 makes the command wait with no time limit.
                Derivative_cmd.CommandTimeout = 0;
                // Reset drops the tables of an earlier run, so Tables[0] below is this result.
                ds.Reset();
                Derivative_sqldap.Fill(ds);
                Derivative_sqldap.Dispose();
               
                // The whole result goes into ViewState. Later postbacks for paging, combo changes
                // and export read it from here instead of calling the procedure again.
                ViewState["dataset"] = ds;
                // An empty result shows the no-record message. With rows, the table is only
                // rendered when Screen is chosen; with Print nothing is rendered here.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    htmlbind("NO");
                }
                else
                {
                    if (rbScreen.Checked)
                        htmlbind("YES");
                }
            }

        }
        else
        {
            htmlbind("SEECTION");
        }

    }
    #endregion
    #region Bind DropDown Report Type Group wise
    /// <summary>
    /// Binds cmbgroup to the distinct (GRPID, GRPNAME) pairs of all result rows. With no rows the
    /// combo keeps its earlier items.
    /// </summary>
    private void ddlbandforgroup()
    {
        ds = (DataSet)ViewState["dataset"];
        DataView dview = new DataView(ds.Tables[0]);
        dtgroupcontactid = dview.ToTable(true, new string[2] { "GRPID", "GRPNAME" });
        if (dtgroupcontactid.Rows.Count > 0)
        {
            cmbgroup.DataSource = dtgroupcontactid;
            cmbgroup.DataValueField = "GRPID";
            cmbgroup.DataTextField = "GRPNAME";
            cmbgroup.DataBind();
        }
    }
    /// <summary>
    /// Same as ddlbandforgroup, for the scrip-wise view: distinct (MASTERPRODUCTID, ASSETNAME)
    /// pairs.
    /// </summary>
    private void ddlbandforasset()
    {
        ds = (DataSet)ViewState["dataset"];
        DataView dview = new DataView(ds.Tables[0]);
        dtgroupcontactid = dview.ToTable(true, new string[2] { "MASTERPRODUCTID", "ASSETNAME" });
        if (dtgroupcontactid.Rows.Count > 0)
        {
            cmbgroup.DataSource = dtgroupcontactid;
            cmbgroup.DataValueField = "MASTERPRODUCTID";
            cmbgroup.DataTextField = "ASSETNAME";
            cmbgroup.DataBind();
        }
    }
    #endregion
    #region Bind DropDown Client
    /// <summary>
    /// Binds cmbclient to the distinct clients of the chosen group, resets paging to the first of
    /// them and renders it.
    /// </summary>
    private void ddlbandforClient()
    {
        ds =(DataSet)ViewState["dataset"];
        DataView tmpview = ds.Tables[0].DefaultView;
        // Single quotes in the id are doubled because it is placed in a quoted RowFilter literal.
        tmpview.RowFilter = "GRPID='" + cmbgroup.SelectedItem.Value.Replace("'", "''") + "'";
        DataTable dtgroup = tmpview.ToTable();
        DataView dview = new DataView(dtgroup);
        Distinctclient = dview.ToTable(true, new string[2] { "CUSTOMERID", "CLIENTNAME" });
        if (Distinctclient.Rows.Count > 0)
        {
            cmbclient.DataSource = Distinctclient;
            cmbclient.DataValueField = "CUSTOMERID";
            cmbclient.DataTextField = "CLIENTNAME";
            cmbclient.DataBind();
        }
        // The list is saved for later postbacks. For example 3 clients give LastPage 2, so pages
        // run from 0 to 2.
        ViewState["clients"] = Distinctclient;
        LastPage = Distinctclient.Rows.Count - 1;
        CurrentPage = 0;
        bind_Details();
    }
    #endregion
    #region Bind DropDown Contract
    /// <summary>
    /// Same as ddlbandforClient for the scrip-wise view: the distinct contracts (PRODUCTID,
    /// SCRIPNAME) of the chosen asset.
    /// </summary>
    private void ddlbandforScrip()
    {
        ds =(DataSet)ViewState["dataset"];
        DataView tmpview = ds.Tables[0].DefaultView;
        tmpview.RowFilter = "MASTERPRODUCTID='" + cmbgroup.SelectedItem.Value.Replace("'", "''") + "'";
        DataTable dtMasterProd = tmpview.ToTable();
        DataView dview = new DataView(dtMasterProd);
        Distinctclient = dview.ToTable(true, new string[2] { "PRODUCTID", "SCRIPNAME" });
        if (Distinctclient.Rows.Count > 0)
        {
            cmbclient.DataSource = Distinctclient;
            cmbclient.DataValueField = "PRODUCTID";
            cmbclient.DataTextField = "SCRIPNAME";
            cmbclient.DataBind();
        }
        ViewState["clients"] = Distinctclient;
        LastPage = Distinctclient.Rows.Count - 1;
        CurrentPage = 0;
        bind_Details();
    }
    #endregion
    #region Bind Details
    /// <summary>
    /// Renders the client or contract at CurrentPage and updates the pager. It needs
    /// ViewState["clients"], so ddlbandforClient or ddlbandforScrip must have run first.
    /// </summary>
    private void bind_Details()
    {
        Distinctclient = (DataTable)ViewState["clients"];
        // The combo follows the page index, so pager buttons and combo stay in step. This works
        // because cmbclient was bound from the same rows in the same order.
        cmbclient.SelectedIndex = CurrentPage;
        // The "n of m" label is set only when there is at least one row. For example CurrentPage 0
        // of 3 rows shows "1 of 3 Record.".
        if (LastPage > -1)
        {
            listRecord.Text = (CurrentPage + 1) + " of " + Distinctclient.Rows.Count.ToString() + " Record.";
        }
        if (ddlrptview.SelectedItem.Value.ToString().Trim() == "0")
        {
            htmltable_rpttypeclientwise_detail();
        }
        else
        {
            htmltable_rpttypescripwise_detail();
        }
        // The client Display script runs after the table has been placed in DivReport.
        ScriptManager.RegisterStartupScript(this, GetType(), "Display", "Display();", true);             
        ShowHidePreviousNext_of_Clients();
    }
    #endregion
    #region Paging
    private void ShowHidePreviousNext_of_Clients()
    {
        // With at most one record there is nothing to page through.
        btnPrevious.Visible = LastPage > 0;
        btnNext.Visible = LastPage > 0;
        // For example with LastPage 2: at page 0 only Next is enabled, and at page 2 only Previous
        // is enabled.
        btnPrevious.Enabled = CurrentPage > 0;
        btnNext.Enabled = CurrentPage < LastPage;
    }
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        // Stops at the first row, but still re-renders.
        if (CurrentPage > 0)
            CurrentPage = CurrentPage - 1;
        bind_Details();
    }
    protected void btnNext_Click(object sender, EventArgs e)
    {
        // Stops at LastPage, but still re-renders.
        if (CurrentPage < LastPage)
            CurrentPage = CurrentPage + 1;
        bind_Details();
    }
    protected void cmbclient_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The combo index is the page index, because cmbclient is bound from Distinctclient rows
        // in order.
        CurrentPage = cmbclient.SelectedIndex;
        bind_Details();
    }
    protected void cmbgroup_SelectedIndexChanged(object sender, EventArgs e)
    {
        // In detail mode the client or contract list is rebuilt for the new group or asset and
        // starts again at its first entry. In summary mode the summary is rendered directly.
        if (ddlrpttype.SelectedItem.Value.ToString().Trim() == "0")
        {
            if (ddlrptview.SelectedItem.Value.ToString() == "0")
                ddlbandforClient();
            else
                ddlbandforScrip();
        }
        else
        {
            if (ddlrptview.SelectedItem.Value.ToString() == "0")
                htmltable_rpttypeclientwise_summary();
            else
                htmltable_rpttypescripwise_summary();
        }
    }
    #endregion
    #region Screen Report
    /// <summary>
    /// The dataset column behind each report column. Total rows read the same column with the
    /// MASTERPRODUCTID_, CUSTOMERID_ or GROUP_ prefix; a column the dataset does not carry stays
    /// empty, as in the export builders.
    /// </summary>
    static readonly string[,] FigureColumns = {
        { "B/F", "BFQTY" }, { "B/F Avg", "Avg_BF" }, { "Buy", "BUYQTY" }, { "Buy Value", "BUYVALUE" }, { "Buy Avg", "Avg_BuyAvg" },
        { "Sell", "SELLQTY" }, { "Sell Value", "SELLVALUE" }, { "Sell Avg", "Avg_SellAvg" }, { "Booked P/L", "BOOKEDPL" },
        { "Premium", "Premium" }, { "C/F", "CFQTY" }, { "Res.Avg", "AVGCOSTRESEDUAL" }, { "Res.Avrg", "AVGCOSTRESEDUAL" },
        { "Instr.Close", "CLOSEPRICEINSTRU" }, { "Asset.Close", "CLOSEPRICEASSET" },
        { "MTM (Instr.Close)", "MTMINSTRUCLOSE" }, { "MTM (Asset.Close)", "MTMASSETCLOSE" },
        { "Total P/L (Instr.Close)", "TOTALPLINSTRUCLOSE" }, { "Total P/L (Asset.Close)", "TOTALPLASSETCLOSE" },
        { "CloseValue", "EXPOSURE" }, { "TrunOver", "TRUNOVER" } };
    /// <summary>
    /// The close bases ddlmtmcalbasis shows: "1" instrument close, "2" asset close, any other
    /// value both.
    /// </summary>
    private string[] mtmbases()
    {
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
            return new string[] { "Instr." };
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
            return new string[] { "Asset." };
        // Instrument close comes before asset close, so paired columns always appear in that
        // order.
        return new string[] { "Instr.", "Asset." };
    }
    /// <summary>
    /// Adds the named string columns, skipping nulls. A name with {0} is added once for each close
    /// basis shown.
    /// </summary>
    private void addcolumns(DataTable table, params string[] names)
    {
        // For example "MTM ({0}Close)" with both bases adds "MTM (Instr.Close)" and "MTM
        // (Asset.Close)". A name without {0} is formatted with "" and added once as it stands.
        foreach (string name in names)
            if (name != null)
                foreach (string basis in (name.Contains("{0}") ? mtmbases() : new string[] { "" }))
                    table.Columns.Add(string.Format(name, basis), typeof(string));
    }
    /// <summary>
    /// A figure for arithmetic: 0 when the column is absent or null, otherwise the value parsed as
    /// decimal.
    /// </summary>
    private decimal htmlfigure(DataRow source, string column)
    {
        if (!source.Table.Columns.Contains(column) || source[column] == System.DBNull.Value)
            return 0;
        return Convert.ToDecimal(source[column].ToString());
    }
    /// <summary>
    /// Writes the figures of source, read with the prefix, into the report columns of row.
    /// Averages are written as plain decimals, the rest through formatmoneyinUs.
    /// </summary>
    private void htmlfigures(DataRow row, DataRow source, string prefix)
    {
        // A figure is written only when the report table has the report column and the source has
        // a non-null prefixed column. Columns left out by addcolumns, such as Premium when
        // unchecked, are skipped. For example prefix "CUSTOMERID_" fills "Booked P/L" from
        // CUSTOMERID_BOOKEDPL.
        for (int i = 0; i < FigureColumns.GetLength(0); i++)
        {
            string column = prefix + FigureColumns[i, 1];
            if (row.Table.Columns.Contains(FigureColumns[i, 0]) && source.Table.Columns.Contains(column) && source[column] != System.DBNull.Value)
            {
                // Columns whose dataset name starts with "Avg", plus AVGCOSTRESEDUAL, are stored
                // as plain decimals. All others go through formatmoneyinUs.
                if (FigureColumns[i, 1].StartsWith("Avg") || FigureColumns[i, 1] == "AVGCOSTRESEDUAL")
                    row[FigureColumns[i, 0]] = Convert.ToDecimal(source[column].ToString());
                else
                    row[FigureColumns[i, 0]] = oconverter.formatmoneyinUs(Convert.ToDecimal(source[column].ToString()));
            }
        }
    }
    /// <summary>
    /// A total row is not summed here. It copies the figures that the dataset already holds under
    /// the prefix, taken from a single source row.
    /// </summary>
    private void htmltotal(DataTable table, string label, DataRow source, string prefix)
    {
        DataRow row = table.NewRow();
        row[0] = label;
        htmlfigures(row, source, prefix);
        table.Rows.Add(row);
    }
    /// <summary>
    /// A heading row: the name, and "Test" in the second column, as the export builders mark them.
    /// </summary>
    private void htmlheading(DataTable table, string name)
    {
        DataRow row = table.NewRow();
        row[0] = name;
        // htmltable spots a heading by this marker in the second column, so the table needs at
        // least two columns.
        row[1] = "Test";
        table.Rows.Add(row);
    }
    /// <summary>
    /// A charge, interest or net row: the amount in each Total P/L column shown.
    /// </summary>
    private void htmlamount(DataTable table, string label, object amount)
    {
        // With a null amount the row carries only its label.
        DataRow row = table.NewRow();
        row[0] = label;
        if (amount != System.DBNull.Value)
            foreach (string basis in mtmbases())
                row["Total P/L (" + basis + "Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(amount.ToString()));
        table.Rows.Add(row);
    }
    /// <summary>
    /// The rows of the stored result whose column equals value, with quotes doubled for the Select
    /// literal.
    /// </summary>
    private DataRow[] htmlrows(string column, string value)
    {
        ds = (DataSet)ViewState["dataset"];
        return ds.Tables[0].Select(column + "='" + value.Replace("'", "''") + "'");
    }
    /// <summary>
    /// Writes a report table as HTML: the non-empty header lines, a row of column names, the rows
    /// and the non-empty footer lines. A heading row is written as its first cell only.
    /// </summary>
    private string htmltable(DataTable table, DataTable header, DataTable footer)
    {
        // Header and footer lines, and heading rows, span every column. Every text is
        // HTML-encoded, and null cells are written as empty strings.
        StringBuilder html = new StringBuilder("<table border=\"1\">");
        if (header != null)
            foreach (DataRow line in header.Rows)
                if (line[0].ToString() != "")
                    html.Append("<tr><td colspan=\"" + table.Columns.Count + "\">" + HttpUtility.HtmlEncode(line[0].ToString()) + "</td></tr>");
        html.Append("<tr>");
        foreach (DataColumn column in table.Columns)
            html.Append("<th>" + HttpUtility.HtmlEncode(column.ColumnName) + "</th>");
        html.Append("</tr>");
        foreach (DataRow row in table.Rows)
        {
            html.Append("<tr>");
            // A row marked "Test" in its second column is a heading and is written as its first
            // cell spanning the row.
            if (row[1].ToString() == "Test")
                html.Append("<td colspan=\"" + table.Columns.Count + "\">" + HttpUtility.HtmlEncode(row[0].ToString()) + "</td>");
            else
                foreach (object cell in row.ItemArray)
                    html.Append("<td>" + HttpUtility.HtmlEncode(cell.ToString()) + "</td>");
            html.Append("</tr>");
        }
        if (footer != null)
            foreach (DataRow line in footer.Rows)
                if (line[0].ToString() != "")
                    html.Append("<tr><td colspan=\"" + table.Columns.Count + "\">" + HttpUtility.HtmlEncode(line[0].ToString()) + "</td></tr>");
        return html.Append("</table>").ToString();
    }
    /// <summary>
    /// The client chosen in cmbclient, as export_rpttypeclientwise_detail writes one client.
    /// </summary>
    private void htmltable_rpttypeclientwise_detail()
    {
        // B/F columns appear only in date mode "1" when the B/F quantity is not ignored.
        bool bf = (ddldate.SelectedItem.Value.ToString() == "1") && !(ChkBFQty.Checked);
        DataTable table = new DataTable();
        addcolumns(table, "Asset", "Instr. Type", "Expiry", "Strike", bf ? "B/F" : null, bf ? "B/F Avg" : null, "Buy", "Buy Value", "Buy Avg", "Sell", "Sell Value", "Sell Avg", "Booked P/L", chknetpremium.Checked ? "Premium" : null, "C/F", "Res.Avg", "{0}Close", "MTM ({0}Close)", "Total P/L ({0}Close)", "CloseValue", "TrunOver");
        htmlheading(table, "Client Name:" + cmbclient.SelectedItem.Text.ToString().Trim());
        DataRow[] rows = htmlrows("CUSTOMERID", cmbclient.SelectedItem.Value);
        string masterasset = null;
        // A client's rows are taken in order, grouped by MASTERPRODUCTID. When the asset changes,
        // the previous row's asset total comes first, and the asset name shows only on the first
        // row of each asset. For example assets A, A, B give A (named), A, Asset Total, B (named),
        // then the final Asset Total after the loop.
        for (int i = 0; i < rows.Length; i++)
        {
            if (masterasset != null && masterasset != rows[i]["MASTERPRODUCTID"].ToString() && !(chkDoNotShowAssetWiseTot.Checked))
                htmltotal(table, "Asset Total", rows[i - 1], "MASTERPRODUCTID_");
            DataRow row = table.NewRow();
            if (masterasset != rows[i]["MASTERPRODUCTID"].ToString())
                row["Asset"] = rows[i]["TICKERSYMBOL"].ToString();
            masterasset = rows[i]["MASTERPRODUCTID"].ToString();
            row["Instr. Type"] = rows[i]["SERIES"].ToString();
            row["Expiry"] = rows[i]["EXPIRY"].ToString();
            row["Strike"] = rows[i]["STRIKEPRICE"].ToString();
            htmlfigures(row, rows[i], "");
            table.Rows.Add(row);
        }
        // Client totals and charges are read from the client's last row. cmbclient is bound from
        // the result, so the chosen client has at least one row.
        DataRow last = rows[rows.Length - 1];
        if (!(chkDoNotShowAssetWiseTot.Checked))
            htmltotal(table, "Asset Total", last, "MASTERPRODUCTID_");
        htmltotal(table, "Client Total", last, "CUSTOMERID_");
        if (chkChargeBrkUp.Checked)
        {
            // The brokerage line appears only when market value is checked. The other charge lines
            // always appear in the breakup.
            if (ChkMarketValue.Checked)
                htmlamount(table, "Brokerage", last["Brokerage"]);
            htmlamount(table, "CTT", last["CTT"]);
            htmlamount(table, "Stamp Duty", last["Stamp"]);
            htmlamount(table, "SEBI Fee", last["Sebi"]);
            htmlamount(table, "Transaction Charges", last["TrnCharges"]);
            htmlamount(table, "Clearing. Charges", last["ClrngCharges"]);
            htmlamount(table, "GST", last["GST"]);
        }
        // The label depends on whether brokerage is included. The amount appears only when charges
        // are checked.
        htmlamount(table, ChkMarketValue.Checked ? "Total Charges [Including Brokerage]" : "Total Charges [Excluding Brokerage]", chkCharge.Checked ? last["Charge"] : System.DBNull.Value);
        htmlamount(table, "Interest", chkInterest.Checked ? last["Interest"] : System.DBNull.Value);
        // Client Net is the client's Total P/L less the interest and charges shown.
        decimal deduction = (chkInterest.Checked ? htmlfigure(last, "Interest") : 0) + (chkCharge.Checked ? htmlfigure(last, "Charge") : 0);
        DataRow net = table.NewRow();
        net[0] = "Client Net";
        // For example a Total P/L of 1000 with interest 50 and charges 30, both checked, gives a
        // Client Net of 920 in each basis shown.
        foreach (string basis in mtmbases())
            net["Total P/L (" + basis + "Close)"] = oconverter.formatmoneyinUs(htmlfigure(last, basis == "Instr." ? "CUSTOMERID_TOTALPLINSTRUCLOSE" : "CUSTOMERID_TOTALPLASSETCLOSE") - deduction);
        table.Rows.Add(net);
        DataRow margin = table.NewRow();
        margin[0] = "App. Margin";
        // The applied margin is placed under the "Instr. Type" column, and only when interest is
        // checked.
        if (chkInterest.Checked && last["AppMargin"] != System.DBNull.Value)
            margin["Instr. Type"] = oconverter.formatmoneyinUs(Convert.ToDecimal(last["AppMargin"].ToString()));
        table.Rows.Add(margin);
        DivReport.InnerHtml = htmltable(table, null, null);
    }
    /// <summary>
    /// The scrip columns of export_rpttypescripwise_detail.
    /// </summary>
    private DataTable htmlscripcolumns()
    {
        // Shared by the scrip-wise detail and summary tables, so both show the same columns.
        bool bf = (ddldate.SelectedItem.Value.ToString() == "1") && !(ChkBFQty.Checked);
        DataTable table = new DataTable();
        addcolumns(table, "Scrip Name", "UCC", bf ? "B/F" : null, "Buy", "Sell", "Booked P/L", chknetpremium.Checked ? "Premium" : null, "C/F", "Res.Avrg", "{0}Avrg", "{0}Close", "MTM ({0}Close)", "Total P/L ({0}Close)", "CloseValue");
        return table;
    }
    /// <summary>
    /// The contract chosen in cmbclient, as export_rpttypescripwise_detail writes one contract,
    /// then the total of the asset chosen in cmbgroup.
    /// </summary>
    private void htmltable_rpttypescripwise_detail()
    {
        // One row per client holding the chosen contract, then a blank spacer row, the scrip total
        // and the asset total.
        DataTable table = htmlscripcolumns();
        htmlheading(table, "Scrip Name:" + cmbclient.SelectedItem.Text.ToString().Trim());
        DataRow[] rows = htmlrows("PRODUCTID", cmbclient.SelectedItem.Value);
        foreach (DataRow source in rows)
        {
            DataRow row = table.NewRow();
            row[0] = source["CLIENTNAME"].ToString();
            row[1] = source["UCC"].ToString();
            htmlfigures(row, source, "");
            table.Rows.Add(row);
        }
        table.Rows.Add(table.NewRow());
        // The scrip total is read from the MASTERPRODUCTID_ columns of the last client row.
        htmltotal(table, "Scrip Total", rows[rows.Length - 1], "MASTERPRODUCTID_");
        // The asset total is read from the GROUP_ columns of the first result row of the asset
        // chosen in cmbgroup.
        htmltotal(table, "Asset Total :", htmlrows("MASTERPRODUCTID", cmbgroup.SelectedItem.Value)[0], "GROUP_");
        DivReport.InnerHtml = htmltable(table, null, null);
    }
    /// <summary>
    /// The asset chosen in cmbgroup: one row per contract with its scrip totals, then the asset
    /// total.
    /// </summary>
    private void htmltable_rpttypescripwise_summary()
    {
        DataTable table = htmlscripcolumns();
        htmlheading(table, "Asset Name:" + cmbgroup.SelectedItem.Text.ToString().Trim());
        // Each result row of the asset becomes one table row, filled from its MASTERPRODUCTID_
        // figures.
        DataRow[] rows = htmlrows("MASTERPRODUCTID", cmbgroup.SelectedItem.Value);
        foreach (DataRow source in rows)
        {
            DataRow row = table.NewRow();
            row[0] = source["SCRIPNAME"].ToString();
            htmlfigures(row, source, "MASTERPRODUCTID_");
            table.Rows.Add(row);
        }
        // The asset total is read from the GROUP_ columns of the first row.
        htmltotal(table, "Asset Total :", rows[0], "GROUP_");
        DivReport.InnerHtml = htmltable(table, null, null);
        ScriptManager.RegisterStartupScript(this, GetType(), "Display", "Display();", true);
    }
    /// <summary>
    /// The group chosen in cmbgroup, as export_rpttypeclientwise_summary writes one group.
    /// </summary>
    private void htmltable_rpttypeclientwise_summary()
    {
        // One row per client of the chosen group, filled from CUSTOMERID_ figures, followed by a
        // group total.
        string[] bases = mtmbases();
        DataTable table = new DataTable();
        addcolumns(table, "Client Name", "UCC", "Booked P/L", chknetpremium.Checked ? "Premium" : null, "MTM ({0}Close)", "Total P/L ({0}Close)", chkCharge.Checked ? "Charge" : null, chkInterest.Checked ? "Interest" : null, (chkInterest.Checked || chkCharge.Checked) ? "ClientNet({0}Close)" : null, "CloseValue", "AppMargin");
        htmlheading(table, ddlGroup.SelectedItem.Text.ToString().Trim() + " Name:" + cmbgroup.SelectedItem.Text.ToString().Trim());
        DataRow[] rows = htmlrows("GRPID", cmbgroup.SelectedItem.Value);
        // A running ClientNet sum for each close basis, indexed like bases.
        decimal[] groupnet = new decimal[bases.Length];
        foreach (DataRow source in rows)
        {
            DataRow row = table.NewRow();
            row["Client Name"] = source["CLIENTNAME"].ToString().Trim();
            row["UCC"] = source["UCC"].ToString().Trim();
            htmlfigures(row, source, "CUSTOMERID_");
            // Charge and interest cells are filled only when their option is checked and the value
            // is not null.
            if (chkCharge.Checked && source["Charge"] != System.DBNull.Value)
                row["Charge"] = oconverter.formatmoneyinUs(Convert.ToDecimal(source["Charge"].ToString()));
            if (chkInterest.Checked && source["Interest"] != System.DBNull.Value)
                row["Interest"] = oconverter.formatmoneyinUs(Convert.ToDecimal(source["Interest"].ToString()));
            if (chkInterest.Checked || chkCharge.Checked)
            {
                // ClientNet is Total P/L less the charge and interest shown, summed for the group total.
                decimal deduction = (chkCharge.Checked ? htmlfigure(source, "Charge") : 0) + (chkInterest.Checked ? htmlfigure(source, "Interest") : 0);
                for (int i = 0; i < bases.Length; i++)
                {
                    // For example with both bases and Total P/L values 500 and 480, charge 20 and
                    // interest 10 give 470 and 450, and each is added to groupnet.
                    decimal clientnet = htmlfigure(source, bases[i] == "Instr." ? "CUSTOMERID_TOTALPLINSTRUCLOSE" : "CUSTOMERID_TOTALPLASSETCLOSE") - deduction;
                    row["ClientNet(" + bases[i] + "Close)"] = oconverter.formatmoneyinUs(clientnet);
                    groupnet[i] += clientnet;
                }
            }
            if (source["AppMargin"] != System.DBNull.Value)
                row["AppMargin"] = oconverter.formatmoneyinUs(Convert.ToDecimal(source["AppMargin"].ToString()));
            table.Rows.Add(row);
        }
        DataRow total = table.NewRow();
        total[0] = "Branch/Group Total :";
        // The group total takes the GROUP_ figures from the first client row. Its ClientNet cells
        // come from the sums built in the loop.
        htmlfigures(total, rows[0], "GROUP_");
        if (chkInterest.Checked || chkCharge.Checked)
            for (int i = 0; i < bases.Length; i++)
                total["ClientNet(" + bases[i] + "Close)"] = oconverter.formatmoneyinUs(groupnet[i]);
        table.Rows.Add(total);
        DivReport.InnerHtml = htmltable(table, null, null);
        ScriptManager.RegisterStartupScript(this, GetType(), "Display", "Display();", true);
    }
    #endregion
    #region Export
    protected void ddlExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The export is chosen by view and type. "S" exists only for client-wise detail. "E"
        // covers client-wise detail, client-wise summary and scrip-wise detail. Scrip-wise
        // summary, and any other value, returns without writing.
        bool clientwise = ddlrptview.SelectedItem.Value.ToString() == "0";
        bool detail = ddlrpttype.SelectedItem.Value.ToString().Trim() == "0";
        if (ddlExport.SelectedItem.Value == "S" && clientwise && detail)
            export_rpttypeclientwise_clientassetsummary();
        else if (ddlExport.SelectedItem.Value == "E" && clientwise && detail)
            export_rpttypeclientwise_detail();
        else if (ddlExport.SelectedItem.Value == "E" && clientwise)
            export_rpttypeclientwise_summary();
        else if (ddlExport.SelectedItem.Value == "E" && detail)
            export_rpttypescripwise_detail();
        else
            return;
        // The export step: the tables the builder left in ViewState, as one Excel-readable file.
        Response.Clear();
        // The Excel content type and the attachment header make the browser save the HTML table as
        // an .xls file that Excel opens.
        Response.ContentType = "application/vnd.ms-excel";
        Response.AddHeader("Content-Disposition", "attachment; filename=PortfolioPerformanceReport.xls");
        // The chosen builder leaves its table, header and footer in ViewState. A null header or
        // footer is skipped by htmltable.
        Response.Write(htmltable((DataTable)ViewState["dtExport"], (DataTable)ViewState["dtReportHeader"], (DataTable)ViewState["dtReportFooter"]));
        // Ending the response stops the page markup from being added after the exported table.
        Response.End();
    }
    #endregion
}
