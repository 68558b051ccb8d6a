/*
 * Builds a text-only copy of a portfolio performance summary held in the page's view state. It
 * stores that copy, with a header table and a footer table, back in view state for a later export
 * step. Client rows are grouped by the items of cmbgroup. Each group gets a heading row, then one
 * row per client whose GRPID matches the item value, then a total row. The check boxes and the MTM
 * basis list decide which columns are created, and the same controls later decide which cells are
 * filled, so both decisions read the same postback's selections. Client net figures are worked out
 * per client while rows are built and summed into each group's total row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BusinessLogicLayer;
using DevExpress.Web.ASPxEditors;
using System.Web.Services;

public partial class Reports_PortfolioPerformanceCommCurrency : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{ 
    /// <summary>
    /// Reads ds from ViewState["dataset"] and writes the view state keys "dtExport",
    /// "dtReportHeader" and "dtReportFooter"; it renders nothing itself. It throws unless
    /// ViewState["dataset"] holds at least one table, every list it reads has a selected item and
    /// Session["LastCompany"] is set.
    /// </summary>
    void export_rpttypeclientwise_summary()
    {
        // Per-client figures reused across the loop. They are cleared after each client row, so a
        // client whose value is null does not carry over the previous client's amount into its net
        // figure.
        decimal _charge = new decimal();
        decimal _interest = new decimal();
        decimal _totalPL = new decimal();
        decimal _clientnetInstr = new decimal();
        // Running net sums for the current group. They are added to per client, written into the
        // group total row and cleared after each group.
        decimal _clientnetAsset = new decimal();
        decimal _totalPLAsset = new decimal();
        ds = (DataSet)ViewState["dataset"];
        DataTable reportExport = new DataTable();
        reportExport.Clear();
        // Every column is a string because each amount is stored already formatted, so the
        // exported table holds text rather than numbers.
        reportExport.Columns.Add("Client Name", System.Type.GetType("System.String"));
        reportExport.Columns.Add("UCC", System.Type.GetType("System.String"));
        reportExport.Columns.Add("Booked P/L", System.Type.GetType("System.String"));
        if (chknetpremium.Checked)
        {
            reportExport.Columns.Add("Premium", System.Type.GetType("System.String"));
        }
        // MTM basis "1" gives instrument-close columns only, "2" asset-close only, and any other
        // value gives both. The same three-way test is repeated for total P/L, client net, the
        // client rows and the total rows, so a new basis value has to be handled in every one of
        // them.
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            reportExport.Columns.Add("MTM (Instr.Close)", System.Type.GetType("System.String"));
        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            reportExport.Columns.Add("MTM (Asset.Close)", System.Type.GetType("System.String"));
        }
        else
        {
            reportExport.Columns.Add("MTM (Instr.Close)", System.Type.GetType("System.String"));
            reportExport.Columns.Add("MTM (Asset.Close)", System.Type.GetType("System.String"));
        }
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            reportExport.Columns.Add("Total P/L (Instr.Close)", System.Type.GetType("System.String"));
        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            reportExport.Columns.Add("Total P/L (Asset.Close)", System.Type.GetType("System.String"));
        }
        else
        {
            reportExport.Columns.Add("Total P/L (Instr.Close)", System.Type.GetType("System.String"));
            reportExport.Columns.Add("Total P/L (Asset.Close)", System.Type.GetType("System.String"));
        }
        if (chkCharge.Checked)
        {
            reportExport.Columns.Add("Charge", System.Type.GetType("System.String"));
        }
        if (chkInterest.Checked)
        {
            reportExport.Columns.Add("Interest", System.Type.GetType("System.String"));
        }
        // Client net columns exist only when charge or interest is shown, since a net figure is
        // total P/L minus those two.
        if (chkInterest.Checked || chkCharge.Checked)
        {
            if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
            {
                reportExport.Columns.Add("ClientNet(Instr.Close)", System.Type.GetType("System.String"));
            }
            else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
            {
                reportExport.Columns.Add("ClientNet(Asset.Close)", System.Type.GetType("System.String"));
            }
            else
            {
                reportExport.Columns.Add("ClientNet(Instr.Close)", System.Type.GetType("System.String"));
                reportExport.Columns.Add("ClientNet(Asset.Close)", System.Type.GetType("System.String"));
            }
        }

        // CloseValue and AppMargin are always added and always come last.
        reportExport.Columns.Add("CloseValue", System.Type.GetType("System.String"));
        reportExport.Columns.Add("AppMargin", System.Type.GetType("System.String"));

        int i;

        for (i = 0; i < cmbgroup.Items.Count; i++)
        {
            int j;
            DataRow dr = reportExport.NewRow();
            // Heading row for the group: the selected grouping text, then " Name:" and the item
            // text. The UCC cell is the only other cell set on this row.
            dr["Client Name"] = ddlGroup.SelectedItem.Text.ToString().Trim() + " Name:" + cmbgroup.Items[i].Text.ToString().Trim();
            dr["UCC"] = "Test";
            reportExport.Rows.Add(dr);

            // Setting RowFilter changes the default view of ds.Tables[0] itself, so the last
            // group's filter is still set on that view when the method ends. ToTable copies the
            // matching rows into the separate table dtgroup. The item value is placed between
            // single quotes in the filter expression.
            var view = ds.Tables[0].DefaultView;
            view.RowFilter = "GRPID='" + cmbgroup.Items[i].Value + "'";
            DataTable dtgroup = view.ToTable();

            for (j = 0; j < dtgroup.Rows.Count; j++)
            {
                dr = reportExport.NewRow();
                dr["Client Name"] = dtgroup.Rows[j]["CLIENTNAME"].ToString().Trim(); 
                dr["UCC"] = dtgroup.Rows[j]["UCC"].ToString().Trim();
                // A null source cell is skipped and leaves the export cell empty rather than
                // showing zero; the same pattern holds for every amount below.
                if (dtgroup.Rows[j]["CUSTOMERID_BOOKEDPL"] != System.DBNull.Value)
                {
                    dr["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_BOOKEDPL"].ToString()));
                }
                if (chknetpremium.Checked)
                {
                    if (dtgroup.Rows[j]["CUSTOMERID_Premium"] != System.DBNull.Value)
                    {
                        dr["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_Premium"].ToString()));
                    }
                }
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (dtgroup.Rows[j]["CUSTOMERID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                    {
                        dr["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_MTMINSTRUCLOSE"].ToString()));
                    }
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (dtgroup.Rows[j]["CUSTOMERID_MTMASSETCLOSE"] != System.DBNull.Value)
                    {
                        dr["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_MTMASSETCLOSE"].ToString()));
                    }
                }
                else
                {
                    if (dtgroup.Rows[j]["CUSTOMERID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                    {
                        dr["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_MTMINSTRUCLOSE"].ToString()));
                    }

                    if (dtgroup.Rows[j]["CUSTOMERID_MTMASSETCLOSE"] != System.DBNull.Value)
                    {
                        dr["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_MTMASSETCLOSE"].ToString()));
                    }
                }
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (dtgroup.Rows[j]["CUSTOMERID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                    {
                        dr["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_TOTALPLINSTRUCLOSE"].ToString()));
                        // The amount is read back from the formatted cell text rather than the
                        // source value. The text produced by formatmoneyinUs must therefore parse
                        // with Convert.ToDecimal under the current culture, or this line throws.
                        _totalPL = Convert.ToDecimal(dr["Total P/L (Instr.Close)"].ToString());
                    }
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (dtgroup.Rows[j]["CUSTOMERID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                    {
                        dr["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_TOTALPLASSETCLOSE"].ToString()));
                        _totalPLAsset = Convert.ToDecimal(dr["Total P/L (Asset.Close)"].ToString());
                    }
                }

                else
                {
                    if (dtgroup.Rows[j]["CUSTOMERID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                    {
                        dr["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_TOTALPLINSTRUCLOSE"].ToString()));
                        _totalPL = Convert.ToDecimal(dr["Total P/L (Instr.Close)"].ToString());
                    }
                    if (dtgroup.Rows[j]["CUSTOMERID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                    {
                        dr["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_TOTALPLASSETCLOSE"].ToString()));
                        _totalPLAsset = Convert.ToDecimal(dr["Total P/L (Asset.Close)"].ToString());
                    }
                }
                // A charge is read only when its check box is on. When it is off, _charge stays
                // zero and has no effect on the net below.
                if (chkCharge.Checked)
                {
                    if (dtgroup.Rows[j]["Charge"] != System.DBNull.Value)
                    {
                        dr["Charge"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["Charge"]));
                        _charge = Convert.ToDecimal(dr["Charge"].ToString());
                    }
                }
                if (chkInterest.Checked)
                {
                    if (dtgroup.Rows[j]["Interest"] != System.DBNull.Value)
                    {
                        dr["Interest"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["Interest"]));
                        _interest = Convert.ToDecimal(dr["Interest"]);
                    }
                }
                // Example: total P/L 1000, charge 50 and interest 20 give a client net of 930.
                // With charge unchecked, or a null charge, the same client nets 980. When both
                // bases are shown, the two nets subtract the same charge and interest.
                if (chkInterest.Checked || chkCharge.Checked)
                {
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                    {
                        dr["ClientNet(Instr.Close)"] = oconverter.formatmoneyinUs(_totalPL - _charge - _interest);
                        _clientnetInstr = _clientnetInstr + (_totalPL - _charge - _interest);
                    }
                    else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                    {
                        dr["ClientNet(Asset.Close)"] = oconverter.formatmoneyinUs(_totalPLAsset - _charge - _interest);
                        _clientnetAsset = _clientnetAsset + (_totalPLAsset - _charge - _interest);
                    }
                    else
                    {
                        dr["ClientNet(Instr.Close)"] = oconverter.formatmoneyinUs(_totalPL - _charge - _interest);
                        _clientnetInstr = _clientnetInstr + (_totalPL - _charge - _interest);
                        dr["ClientNet(Asset.Close)"] = oconverter.formatmoneyinUs(_totalPLAsset - _charge - _interest);
                        _clientnetAsset = _clientnetAsset + (_totalPLAsset - _charge - _interest);
                    }
                }
                // CloseValue is filled from the exposure column.
                if (dtgroup.Rows[j]["CUSTOMERID_Exposure"] != System.DBNull.Value)
                {
                    dr["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["CUSTOMERID_Exposure"].ToString()));
                }
                if (dtgroup.Rows[j]["AppMargin"] != System.DBNull.Value)
                {
                    dr["AppMargin"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[j]["AppMargin"].ToString()));
                }
                // The row is added before the per-client figures are cleared, so its net cells
                // already hold this client's values.
                reportExport.Rows.Add(dr);
                _charge = new decimal();
                _interest = new decimal();
                _totalPLAsset = new decimal();
                _totalPL = new decimal();
            }

            // Group-level figures are read from the first client row of the filtered group, so a
            // group with no rows has no total.
            if (dtgroup.Rows.Count == 0)
                continue;
            // Booked P/L, premium, MTM, total P/L and close value on this row are read from the
            // GROUP_ columns of the first matched row, so whatever those columns hold on that row
            // becomes the group total. Only the client net cells are sums built in this method.
            // AppMargin and UCC are left empty on this row.
            DataRow dr1 = reportExport.NewRow();
            dr1["Client Name"] = "Branch/Group Total :";
            if (dtgroup.Rows[0]["GROUP_BOOKEDPL"] != System.DBNull.Value)
            {
                dr1["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_BOOKEDPL"].ToString()));
            }
            if (chknetpremium.Checked)
            {
                if (dtgroup.Rows[0]["GROUP_Premium"] != System.DBNull.Value)
                {
                    dr1["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_Premium"].ToString()));
                }
            }
            if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
            {
                if (dtgroup.Rows[0]["GROUP_MTMINSTRUCLOSE"] != System.DBNull.Value)
                {
                    dr1["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_MTMINSTRUCLOSE"].ToString()));
                }
            }
            else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
            {
                if (dtgroup.Rows[0]["GROUP_MTMASSETCLOSE"] != System.DBNull.Value)
                {
                    dr1["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_MTMASSETCLOSE"].ToString()));
                }
            }
            else
            {
                if (dtgroup.Rows[0]["GROUP_MTMINSTRUCLOSE"] != System.DBNull.Value)
                {
                    dr1["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_MTMINSTRUCLOSE"].ToString()));
                }

                if (dtgroup.Rows[0]["GROUP_MTMASSETCLOSE"] != System.DBNull.Value)
                {
                    dr1["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_MTMASSETCLOSE"].ToString()));
                }
            }
            if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
            {
                if (dtgroup.Rows[0]["GROUP_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                {
                    dr1["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_TOTALPLINSTRUCLOSE"].ToString()));
                }
            }
            else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
            {
                if (dtgroup.Rows[0]["GROUP_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                {
                    dr1["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_TOTALPLASSETCLOSE"].ToString()));
                }
            }
            else
            {
                if (dtgroup.Rows[0]["GROUP_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                {
                    dr1["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_TOTALPLINSTRUCLOSE"].ToString()));
                }
                if (dtgroup.Rows[0]["GROUP_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                {
                    dr1["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_TOTALPLASSETCLOSE"].ToString()));
                }
            }
            if (chkInterest.Checked || chkCharge.Checked)
            {
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    // Example: two clients netting 930 and -100 give a group net of 830.
                    dr1["ClientNet(Instr.Close)"] = oconverter.formatmoneyinUs(_clientnetInstr);
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    dr1["ClientNet(Asset.Close)"] = oconverter.formatmoneyinUs(_clientnetAsset);
                }
                else
                {
                    dr1["ClientNet(Instr.Close)"] = oconverter.formatmoneyinUs(_clientnetInstr);
                    dr1["ClientNet(Asset.Close)"] = oconverter.formatmoneyinUs(_clientnetAsset);
                }
            }
            if (dtgroup.Rows[0]["GROUP_Exposure"] != System.DBNull.Value)
            {
                dr1["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtgroup.Rows[0]["GROUP_Exposure"].ToString()));
            }
            reportExport.Rows.Add(dr1);
            // Clearing the sums after the total row keeps each group's net separate. An empty
            // group skipped above added nothing, so the sums are still zero when the next group
            // starts.
            _clientnetAsset = new decimal();
            _clientnetInstr = new decimal();   
        }


        DataTable dtHeader = new DataTable();
        DataTable dtFooter = new DataTable();
        // Looks up the company name for the header. Single quotes in the session value are doubled
        // before it goes into the condition. Rows[0] below needs a matching company row, or it
        // throws.
        DataTable dt_Company = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString().Replace("'", "''") + "'");
        dtHeader.Columns.Add(new DataColumn("Header", typeof(string)));

        // Header layout: company name, then report title, then three empty spacer rows.
        DataRow row1 = dtHeader.NewRow();
        row1[0] = dt_Company.Rows[0][0].ToString();
        dtHeader.Rows.Add(row1);

        DataRow row2 = dtHeader.NewRow();
        // The bracketed group type is added only when ddlGroup has value "1". Otherwise the null
        // reportTitle adds nothing when it is concatenated.
        string reportTitle = null;
        if (ddlGroup.SelectedItem.Value.ToString() == "1")
        {
            reportTitle = '[' + ddlgrouptype.SelectedItem.Text.ToString().Trim() + "] ";
        }
       
        // Date type "0" means a single date taken from dtfor. Any other value means a range from
        // dtfrom to dtto. Each date passes through ArrangeDate2. Example: grouping text "Branch"
        // with value "1" and type text "X" gives "Branch Wise [X] Report For " followed by the
        // arranged date.
        if (ddldate.SelectedItem.Value.ToString() == "0")
        {
            reportTitle = ddlGroup.SelectedItem.Text.ToString().Trim() + " Wise " + reportTitle + "Report For " + oconverter.ArrangeDate2(dtfor.Value.ToString());
        }
        else
        {
            reportTitle = ddlGroup.SelectedItem.Text.ToString().Trim() + " Wise " + reportTitle + "Report Period " + oconverter.ArrangeDate2(dtfrom.Value.ToString()) + " - " + oconverter.ArrangeDate2(dtto.Value.ToString());
          
        }
        // No space follows the colon, so the title starts right after it.
        row2[0] ="Portfolio Performance Report:" + reportTitle;
        dtHeader.Rows.Add(row2);

        DataRow row3 = dtHeader.NewRow();
        dtHeader.Rows.Add(row3);

        DataRow row4 = dtHeader.NewRow();
        dtHeader.Rows.Add(row4);

        DataRow row5 = dtHeader.NewRow();
        dtHeader.Rows.Add(row5);

        // Footer layout: two empty rows, then the end-of-report marker.
        dtFooter.Columns.Add(new DataColumn("Footer", typeof(string)));

        DataRow row6 = dtFooter.NewRow();
        dtFooter.Rows.Add(row6);

        DataRow row7 = dtFooter.NewRow();
        dtFooter.Rows.Add(row7);

        DataRow row8 = dtFooter.NewRow();
        row8[0] = "* * *  End Of Report * * *   ";
        dtFooter.Rows.Add(row8);

        // DataTables kept in view state are serialized into the page, so the export, header and
        // footer travel with every later postback until they are replaced.
        ViewState["dtExport"] = reportExport;
        ViewState["dtReportHeader"] = dtHeader;
        ViewState["dtReportFooter"] = dtFooter;



    }
}
