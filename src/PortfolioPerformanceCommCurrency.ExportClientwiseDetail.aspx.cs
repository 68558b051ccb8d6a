/*
 * Builds the client-wise detail export of a portfolio performance report from the DataSet kept in
 * ViewState, then stores it in ViewState together with a header table and a footer table. The
 * method first shapes an output table of string columns. Which columns it gets depends on the date
 * mode, the B/F and premium options and the MTM basis. It then walks each group in cmbgroup, each
 * client of that group and each source row of that client. For each client it emits item rows,
 * per-asset totals, a client total, charge rows, interest, a client net and an applied-margin row.
 * Totals are not summed here: they are read from precomputed MASTERPRODUCTID_ and CUSTOMERID_
 * columns on the source rows, taken from the row just before an asset change or from the client's
 * last row. The method rebinds cmbclient as a working list and overwrites the ds and
 * Distinctclient fields, so after it returns they hold the state of the last group processed.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BusinessLogicLayer;
using DevExpress.Web;

public partial class Reports_PortfolioPerformanceCommCurrency : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Expects ViewState["dataset"] to hold a DataSet whose first table has GRPID, CUSTOMERID,
    /// CLIENTNAME and MASTERPRODUCTID, plus every plain, MASTERPRODUCTID_ and CUSTOMERID_ column
    /// read below. Every dropdown used here must have a selected item, because SelectedItem is
    /// dereferenced without checks. Most numbers pass through oconverter.formatmoneyinUs before
    /// they are stored, which is why each output column is declared as string.
    /// </summary>
    private void export_rpttypeclientwise_detail()
    {
        // The ds field is replaced on every call, so any other code that reads ds afterwards sees
        // this ViewState copy.
        ds = (DataSet)ViewState["dataset"];
        DataTable Finaltable = new DataTable();
        Finaltable.Clear();
        // Columns are added in display order, and the export shows them in exactly this sequence.
        // Inserting a column here moves every column to its right.
        Finaltable.Columns.Add("Asset", Type.GetType("System.String"));
        Finaltable.Columns.Add("Instr. Type", Type.GetType("System.String"));
        Finaltable.Columns.Add("Expiry", Type.GetType("System.String"));
        Finaltable.Columns.Add("Strike", Type.GetType("System.String"));
        // B/F and B/F Avg exist only when ddldate is "1" and ChkBFQty is unchecked. Every later
        // write to these columns repeats this exact condition. If the condition changes here, it
        // must change at each write too, or the DataRow indexer throws ArgumentException for a
        // missing column.
        if ((ddldate.SelectedItem.Value.ToString() == "1") && !(ChkBFQty.Checked))
        {
            Finaltable.Columns.Add("B/F", Type.GetType("System.String"));
            Finaltable.Columns.Add("B/F Avg", Type.GetType("System.String"));
        }
        // Buy, Sell, Booked P/L, C/F and Res.Avg are always present, so writes to them need no
        // option check.
        Finaltable.Columns.Add("Buy", Type.GetType("System.String"));
        Finaltable.Columns.Add("Buy Value", Type.GetType("System.String"));
        Finaltable.Columns.Add("Buy Avg", Type.GetType("System.String"));
        Finaltable.Columns.Add("Sell", Type.GetType("System.String"));
        Finaltable.Columns.Add("Sell Value", Type.GetType("System.String"));
        Finaltable.Columns.Add("Sell Avg", Type.GetType("System.String"));
        Finaltable.Columns.Add("Booked P/L", Type.GetType("System.String"));
        // Premium exists only when chknetpremium is checked, and every Premium write below checks
        // the same box first.
        if (chknetpremium.Checked)
        {
            Finaltable.Columns.Add("Premium", Type.GetType("System.String"));
        }
        Finaltable.Columns.Add("C/F", Type.GetType("System.String"));
        Finaltable.Columns.Add("Res.Avg", Type.GetType("System.String"));

        // MTM basis: "1" keeps only the instrument-close columns, "2" keeps only the asset-close
        // columns, and any other value keeps both. The same three-way split repeats for the MTM
        // and Total P/L columns and for every write below, which keeps each written column name in
        // step with the columns that exist.
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            Finaltable.Columns.Add("Instr.Close", Type.GetType("System.String"));
        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            Finaltable.Columns.Add("Asset.Close", Type.GetType("System.String"));
        }
        else
        {
            Finaltable.Columns.Add("Instr.Close", Type.GetType("System.String"));
            Finaltable.Columns.Add("Asset.Close", Type.GetType("System.String"));
        }

        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            Finaltable.Columns.Add("MTM (Instr.Close)", Type.GetType("System.String"));
        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            Finaltable.Columns.Add("MTM (Asset.Close)", Type.GetType("System.String"));
        }
        else
        {
            Finaltable.Columns.Add("MTM (Instr.Close)", Type.GetType("System.String"));
            Finaltable.Columns.Add("MTM (Asset.Close)", Type.GetType("System.String"));
        }
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            Finaltable.Columns.Add("Total P/L (Instr.Close)", Type.GetType("System.String"));
        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            Finaltable.Columns.Add("Total P/L (Asset.Close)", Type.GetType("System.String"));
        }
        else
        {
            Finaltable.Columns.Add("Total P/L (Instr.Close)", Type.GetType("System.String"));
            Finaltable.Columns.Add("Total P/L (Asset.Close)", Type.GetType("System.String"));
        }

        // Writes below name this column "Trunover". The DataRow string indexer still finds
        // TrunOver because column lookup falls back to a case-insensitive match when exactly one
        // column matches. Adding another column that differs only in case would make that lookup
        // ambiguous.
        Finaltable.Columns.Add("CloseValue", Type.GetType("System.String"));
        Finaltable.Columns.Add("TrunOver", Type.GetType("System.String"));

        // Holds the MASTERPRODUCTID of the previous item row within the current client. Null means
        // no row has been seen yet, which stops an asset total from appearing before the first
        // item.
        string masterasset = null;
        // One pass per group in cmbgroup: the item Text labels the header row, and the item Value
        // is matched against GRPID.
        for (int j = 0; j < cmbgroup.Items.Count; j++)
        {
            // Group header row. With ddlGroup text "G" and group text "X", Asset reads "G Name:X".
            // Only Asset and Instr. Type are set, and the other columns stay DBNull.
            DataRow dr1 = Finaltable.NewRow();
            dr1["Asset"] = ddlGroup.SelectedItem.Text.ToString().Trim() + " Name:" + cmbgroup.Items[j].Text.ToString().Trim();
            dr1["Instr. Type"] = "Test";
            Finaltable.Rows.Add(dr1);

            // DefaultView is a single view shared per table, so dvgroup and the client view dv
            // below are the same object. ToTable copies the filtered rows before the next
            // RowFilter assignment replaces the filter; reading the view after that assignment
            // would show the other filter's rows. GRPID is compared as a quoted string literal.
            DataView dvgroup = ds.Tables[0].DefaultView;
            dvgroup.RowFilter = "GRPID='" + cmbgroup.Items[j].Value + "'";
            DataTable dtgroup = dvgroup.ToTable();

            // A separate view over the copied group table, so distinct-client extraction does not
            // disturb the shared DefaultView.
            DataView dv2 = new DataView(dtgroup);
            // ToTable(true, ...) returns one row for each distinct CUSTOMERID and CLIENTNAME pair
            // found in the group's rows.
            Distinctclient = dv2.ToTable(true, "CUSTOMERID", "CLIENTNAME");
            // cmbclient is cleared and rebound for each group and then acts as the client list for
            // the loop below. Its Value is the CUSTOMERID used in the filter.
            cmbclient.Items.Clear();
            // When the group has no rows, cmbclient stays empty after Clear. The client loop then
            // does not run, and the group contributes only its header row.
            if (Distinctclient.Rows.Count > 0)
            {
                cmbclient.DataSource = Distinctclient;
                cmbclient.DataValueField = "CUSTOMERID";
                cmbclient.DataTextField = "CLIENTNAME";
                cmbclient.DataBind();
            }
            // One pass per client bound from Distinctclient, in the order ToTable produced them.
            for (int i = 0; i < cmbclient.Items.Count; i++)
            {
                // Client header row labelled "Client Name:" plus the client text. As with the
                // group row, only Asset and Instr. Type are filled.
                DataRow dr = Finaltable.NewRow();
                dr["Asset"] = "Client Name:" + cmbclient.Items[i].Text.ToString().Trim();
                dr["Instr. Type"] = "Test";
                Finaltable.Rows.Add(dr);
                // The filter uses only CUSTOMERID, not GRPID, so dt holds all of the client's rows
                // in the whole first table, including rows under other groups. The client was
                // taken from this same table, so dt has at least one row, and the Cnt - 1 reads
                // after the loop depend on that.
                DataView dv = ds.Tables[0].DefaultView;
                dv.RowFilter = "CUSTOMERID='" + cmbclient.Items[i].Value + "'";
                DataTable dt = dv.ToTable();
                // Reset for each client, so a client's first row never closes an asset from the
                // previous client and always shows its ticker.
                masterasset = null;
                // Declared outside the for statement because after the loop it equals
                // dt.Rows.Count. Cnt - 1 then addresses the client's last row for the closing
                // asset, client, charge, interest, net and margin rows.
                int Cnt;
                for (Cnt = 0; Cnt < dt.Rows.Count; Cnt++)
                {
                    // Emits an asset total when MASTERPRODUCTID differs from the previous row,
                    // placed before the current item. Values come from row Cnt - 1, the last row
                    // of the finished asset, whose MASTERPRODUCTID_ columns hold that asset's
                    // totals. Example with ids A, A, B: at Cnt 2, "A" differs from "B", so the
                    // total comes from row 1, then B's item follows. Rows of one asset must be
                    // adjacent; A, B, A would give A two total rows. chkDoNotShowAssetWiseTot
                    // suppresses these rows.
                    if (((masterasset != null) && (masterasset != dt.Rows[Cnt]["MASTERPRODUCTID"].ToString()) && !(chkDoNotShowAssetWiseTot.Checked)))
                    {
                        // Total rows carry only the label and numeric columns; Instr. Type, Expiry
                        // and Strike stay empty.
                        DataRow custcgtot = Finaltable.NewRow();
                        custcgtot["Asset"] = "Asset Total";
                        // Uses the same B/F condition that added the column, plus a null check on
                        // the previous row's total.
                        if ((ddldate.SelectedItem.Value.ToString() == "1") && !(ChkBFQty.Checked) && dt.Rows[Cnt - 1]["MASTERPRODUCTID_BFQTY"] != System.DBNull.Value)
                            custcgtot["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_BFQTY"].ToString()));
                        // Each total is copied only when non-null, so a null total leaves a blank
                        // cell rather than zero.
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_BUYQTY"] != System.DBNull.Value)
                            custcgtot["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_BUYQTY"].ToString()));
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_BUYVALUE"] != System.DBNull.Value)
                            custcgtot["Buy Value"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_BUYVALUE"].ToString()));
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_SELLQTY"] != System.DBNull.Value)
                            custcgtot["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_SELLQTY"].ToString()));
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_SELLVALUE"] != System.DBNull.Value)
                            custcgtot["Sell Value"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_SELLVALUE"].ToString()));
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_BOOKEDPL"] != System.DBNull.Value)
                            custcgtot["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_BOOKEDPL"].ToString()));
                        // Premium needs both chknetpremium, which decides whether the column
                        // exists, and a non-null value.
                        if ((chknetpremium.Checked) && (dt.Rows[Cnt - 1]["MASTERPRODUCTID_Premium"] != System.DBNull.Value))
                            custcgtot["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_Premium"].ToString()));
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_CFQTY"] != System.DBNull.Value)
                            custcgtot["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_CFQTY"].ToString()));

                        // Writes only the MTM columns that exist for the chosen basis, mirroring
                        // the three-way split used when columns were added.
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                                custcgtot["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != System.DBNull.Value)
                                custcgtot["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                        }
                        else
                        {
                            if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                                custcgtot["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                            if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != System.DBNull.Value)
                                custcgtot["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                        }
                        // The same basis split applies to the asset's Total P/L.
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                                custcgtot["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                                custcgtot["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                        }
                        else
                        {
                            if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                                custcgtot["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                            if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                                custcgtot["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                        }
                        // The asset's exposure total fills CloseValue, the same mapping used for
                        // item rows.
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_EXPOSURE"] != System.DBNull.Value)
                            custcgtot["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_EXPOSURE"].ToString()));
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TRUNOVER"] != System.DBNull.Value)
                            custcgtot["Trunover"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TRUNOVER"].ToString()));
                        // Added before the current row's item, so the total sits directly under
                        // the asset it closes.
                        Finaltable.Rows.Add(custcgtot);
                    }
                    // One item row per source row, filled column by column from that row's plain
                    // columns.
                    DataRow drItem = Finaltable.NewRow();
                    // The ticker appears only on the first row of each run of one asset, and only
                    // when non-null; later rows of the same asset leave Asset blank. The test must
                    // run before masterasset is updated.
                    if ((masterasset != dt.Rows[Cnt]["MASTERPRODUCTID"].ToString()) && (dt.Rows[Cnt]["TICKERSYMBOL"] != System.DBNull.Value))
                        drItem["Asset"] = dt.Rows[Cnt]["TICKERSYMBOL"].ToString();

                    // Updated after the ticker test and after the total check. Moving this above
                    // the test would blank every ticker and stop any asset total from firing.
                    masterasset = dt.Rows[Cnt]["MASTERPRODUCTID"].ToString();
                    // Instrument descriptors are copied as plain text without money formatting.
                    if (dt.Rows[Cnt]["SERIES"] != System.DBNull.Value)
                        drItem["Instr. Type"] = dt.Rows[Cnt]["SERIES"].ToString();
                    if (dt.Rows[Cnt]["EXPIRY"] != System.DBNull.Value)
                        drItem["Expiry"] = dt.Rows[Cnt]["EXPIRY"].ToString();
                    if (dt.Rows[Cnt]["STRIKEPRICE"] != System.DBNull.Value)
                        drItem["Strike"] = dt.Rows[Cnt]["STRIKEPRICE"].ToString();
                    // B/F and its average share one guard on BFQTY. Avg_BF is read only once BFQTY
                    // is non-null, and the average is stored without formatmoneyinUs.
                    if ((ddldate.SelectedItem.Value.ToString() == "1") && !(ChkBFQty.Checked) && dt.Rows[Cnt]["BFQTY"] != System.DBNull.Value)
                    {
                        drItem["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["BFQTY"].ToString()));
                        drItem["B/F Avg"] = Convert.ToDecimal(dt.Rows[Cnt]["Avg_BF"].ToString());
                    }
                    // Quantities and values pass through formatmoneyinUs; the averages next to
                    // them do not.
                    if (dt.Rows[Cnt]["BUYQTY"] != System.DBNull.Value)
                        drItem["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["BUYQTY"].ToString()));
                    if (dt.Rows[Cnt]["BUYVALUE"] != System.DBNull.Value)
                        drItem["Buy Value"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["BUYVALUE"].ToString()));
                    // Buy Avg is guarded by BUYQTY, not by Avg_BuyAvg, so the average is read
                    // whenever a buy quantity exists.
                    if (dt.Rows[Cnt]["BUYQTY"] != System.DBNull.Value)
                        drItem["Buy Avg"] = Convert.ToDecimal(dt.Rows[Cnt]["Avg_BuyAvg"].ToString());
                    if (dt.Rows[Cnt]["SELLQTY"] != System.DBNull.Value)
                        drItem["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["SELLQTY"].ToString()));
                    if (dt.Rows[Cnt]["SELLVALUE"] != System.DBNull.Value)
                        drItem["Sell Value"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["SELLVALUE"].ToString()));
                    // Sell Avg follows the same pattern, keyed on SELLQTY.
                    if (dt.Rows[Cnt]["SELLQTY"] != System.DBNull.Value)
                        drItem["Sell Avg"] = Convert.ToDecimal(dt.Rows[Cnt]["Avg_SellAvg"].ToString());
                    // Booked P/L, Premium and C/F mirror the asset-total columns, each gated by a
                    // null check and, for Premium, by chknetpremium.
                    if (dt.Rows[Cnt]["BOOKEDPL"] != System.DBNull.Value)
                        drItem["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["BOOKEDPL"].ToString()));
                    if ((chknetpremium.Checked) && (dt.Rows[Cnt]["Premium"] != System.DBNull.Value))
                        drItem["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["Premium"].ToString()));
                    if (dt.Rows[Cnt]["CFQTY"] != System.DBNull.Value)
                        drItem["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["CFQTY"].ToString()));
                    // The residual average cost is stored without formatmoneyinUs, as the other
                    // averages are.
                    if (dt.Rows[Cnt]["AVGCOSTRESEDUAL"] != System.DBNull.Value)
                        drItem["Res.Avg"] = Convert.ToDecimal(dt.Rows[Cnt]["AVGCOSTRESEDUAL"].ToString());

                    // Close prices follow the basis split. In the both-basis branch, both prices
                    // are stored without formatmoneyinUs.
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                    {
                        if (dt.Rows[Cnt]["CLOSEPRICEINSTRU"] != System.DBNull.Value)
                            drItem["Instr.Close"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["CLOSEPRICEINSTRU"].ToString()));
                    }
                    else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                    {
                        if (dt.Rows[Cnt]["CLOSEPRICEASSET"] != System.DBNull.Value)
                            drItem["Asset.Close"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["CLOSEPRICEASSET"].ToString()));
                    }
                    else
                    {
                        if (dt.Rows[Cnt]["CLOSEPRICEINSTRU"] != System.DBNull.Value)
                            drItem["Instr.Close"] = Convert.ToDecimal(dt.Rows[Cnt]["CLOSEPRICEINSTRU"].ToString());
                        if (dt.Rows[Cnt]["CLOSEPRICEASSET"] != System.DBNull.Value)
                            drItem["Asset.Close"] = Convert.ToDecimal(dt.Rows[Cnt]["CLOSEPRICEASSET"].ToString());
                    }

                    // MTM per row, written only into the MTM columns that exist for the basis.
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                    {
                        if (dt.Rows[Cnt]["MTMINSTRUCLOSE"] != System.DBNull.Value)
                            drItem["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["MTMINSTRUCLOSE"].ToString()));
                    }
                    else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                    {
                        if (dt.Rows[Cnt]["MTMASSETCLOSE"] != System.DBNull.Value)
                            drItem["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["MTMASSETCLOSE"].ToString()));
                    }
                    else
                    {
                        if (dt.Rows[Cnt]["MTMINSTRUCLOSE"] != System.DBNull.Value)
                            drItem["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["MTMINSTRUCLOSE"].ToString()));
                        if (dt.Rows[Cnt]["MTMASSETCLOSE"] != System.DBNull.Value)
                            drItem["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["MTMASSETCLOSE"].ToString()));
                    }

                    // Total P/L per row, with the same basis split as MTM.
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                    {
                        if (dt.Rows[Cnt]["TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                            drItem["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["TOTALPLINSTRUCLOSE"].ToString()));
                    }
                    else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                    {
                        if (dt.Rows[Cnt]["TOTALPLASSETCLOSE"] != System.DBNull.Value)
                            drItem["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["TOTALPLASSETCLOSE"].ToString()));
                    }
                    else
                    {
                        if (dt.Rows[Cnt]["TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                            drItem["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["TOTALPLINSTRUCLOSE"].ToString()));
                        if (dt.Rows[Cnt]["TOTALPLASSETCLOSE"] != System.DBNull.Value)
                            drItem["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["TOTALPLASSETCLOSE"].ToString()));
                    }
                    // Exposure goes into CloseValue; the check and the read name the column in
                    // different case and resolve to the same column.
                    if (dt.Rows[Cnt]["Exposure"] != System.DBNull.Value)
                        drItem["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["EXPOSURE"].ToString()));
                    if (dt.Rows[Cnt]["TRUNOVER"] != System.DBNull.Value)
                        drItem["Trunover"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt]["TRUNOVER"].ToString()));
                    // The item row is added after any asset total for the previous asset.
                    Finaltable.Rows.Add(drItem);
                }
                // Closing asset total for the client's last asset. The in-loop check fires only on
                // a change of asset, so without this block the final asset would get no total. It
                // reads dt.Rows[Cnt - 1], the client's last row, and obeys the same suppress
                // checkbox.
                if (!(chkDoNotShowAssetWiseTot.Checked))
                {
                    #region Asset Total

                    // Same layout as the in-loop asset total, only sourced from the final row.
                    DataRow assettot = Finaltable.NewRow();
                    assettot["Asset"] = "Asset Total";
                    // B/F is guarded exactly as for the column and for the in-loop totals.
                    if ((ddldate.SelectedItem.Value.ToString() == "1") && !(ChkBFQty.Checked) && dt.Rows[Cnt - 1]["MASTERPRODUCTID_BFQTY"] != System.DBNull.Value)
                        assettot["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_BFQTY"].ToString()));
                    if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_BUYQTY"] != System.DBNull.Value)
                        assettot["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_BUYQTY"].ToString()));
                    if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_BUYVALUE"] != System.DBNull.Value)
                        assettot["Buy Value"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_BUYVALUE"].ToString()));
                    if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_SELLQTY"] != System.DBNull.Value)
                        assettot["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_SELLQTY"].ToString()));
                    if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_SELLVALUE"] != System.DBNull.Value)
                        assettot["Sell Value"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_SELLVALUE"].ToString()));
                    if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_BOOKEDPL"] != System.DBNull.Value)
                        assettot["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_BOOKEDPL"].ToString()));
                    if ((chknetpremium.Checked) && dt.Rows[Cnt - 1]["MASTERPRODUCTID_Premium"] != System.DBNull.Value)
                        assettot["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_Premium"].ToString()));
                    if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_CFQTY"] != System.DBNull.Value)
                        assettot["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_CFQTY"].ToString()));
                    // Basis split for MTM, as elsewhere.
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                    {
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                            assettot["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                    }
                    else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                    {
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != System.DBNull.Value)
                            assettot["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                    }
                    else
                    {
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                            assettot["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != System.DBNull.Value)
                            assettot["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                    }
                    // Basis split for the asset's Total P/L.
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                    {
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                            assettot["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                    }
                    else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                    {
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                            assettot["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                    }
                    else
                    {
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                            assettot["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                        if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                            assettot["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                    }
                    if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_EXPOSURE"] != System.DBNull.Value)
                        assettot["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_EXPOSURE"].ToString()));
                    if (dt.Rows[Cnt - 1]["MASTERPRODUCTID_TRUNOVER"] != System.DBNull.Value)
                        assettot["Trunover"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["MASTERPRODUCTID_TRUNOVER"].ToString()));
                    // The closing total is added after the last item row and before the client
                    // total.
                    Finaltable.Rows.Add(assettot);

                    #endregion
                }

                #region ClientTotal

                // Client total, read from the CUSTOMERID_ columns of the client's last row. It is
                // emitted for every client whatever chkDoNotShowAssetWiseTot says.
                DataRow custtot = Finaltable.NewRow();
                custtot["Asset"] = "Client Total";
                // B/F uses the same option check as the column; the other client totals only need
                // non-null values.
                if ((ddldate.SelectedItem.Value.ToString() == "1") && !(ChkBFQty.Checked) && dt.Rows[Cnt - 1]["CUSTOMERID_BFQTY"] != System.DBNull.Value)
                    custtot["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_BFQTY"].ToString()));
                if (dt.Rows[Cnt - 1]["CUSTOMERID_BUYQTY"] != System.DBNull.Value)
                    custtot["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_BUYQTY"].ToString()));
                if (dt.Rows[Cnt - 1]["CUSTOMERID_BUYVALUE"] != System.DBNull.Value)
                    custtot["Buy Value"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_BUYVALUE"].ToString()));
                if (dt.Rows[Cnt - 1]["CUSTOMERID_SELLQTY"] != System.DBNull.Value)
                    custtot["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_SELLQTY"].ToString()));
                if (dt.Rows[Cnt - 1]["CUSTOMERID_SELLVALUE"] != System.DBNull.Value)
                    custtot["Sell Value"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_SELLVALUE"].ToString()));
                if (dt.Rows[Cnt - 1]["CUSTOMERID_CFQTY"] != System.DBNull.Value)
                    custtot["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_CFQTY"].ToString()));
                // Booked P/L and Premium come after C/F here. This changes only the order of
                // writes, not where the values land.
                if (dt.Rows[Cnt - 1]["CUSTOMERID_BOOKEDPL"] != System.DBNull.Value)
                    custtot["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_BOOKEDPL"].ToString()));
                if ((chknetpremium.Checked) && dt.Rows[Cnt - 1]["CUSTOMERID_Premium"] != System.DBNull.Value)
                    custtot["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_Premium"].ToString()));
                // MTM and Total P/L client totals follow the same basis split.
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (dt.Rows[Cnt - 1]["CUSTOMERID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                        custtot["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_MTMINSTRUCLOSE"].ToString()));
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (dt.Rows[Cnt - 1]["CUSTOMERID_MTMASSETCLOSE"] != System.DBNull.Value)
                        custtot["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_MTMASSETCLOSE"].ToString()));
                }
                else
                {
                    if (dt.Rows[Cnt - 1]["CUSTOMERID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                        custtot["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_MTMINSTRUCLOSE"].ToString()));
                    if (dt.Rows[Cnt - 1]["CUSTOMERID_MTMASSETCLOSE"] != System.DBNull.Value)
                        custtot["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_MTMASSETCLOSE"].ToString()));
                }
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                        custtot["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"].ToString()));
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                        custtot["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLASSETCLOSE"].ToString()));
                }
                else
                {
                    if (dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                        custtot["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"].ToString()));
                    if (dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                        custtot["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLASSETCLOSE"].ToString()));
                }
                // The client exposure total fills CloseValue.
                if (dt.Rows[Cnt - 1]["CUSTOMERID_Exposure"] != System.DBNull.Value)
                    custtot["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_Exposure"].ToString()));
                if (dt.Rows[Cnt - 1]["CUSTOMERID_TRUNOVER"] != System.DBNull.Value)
                    custtot["Trunover"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_TRUNOVER"].ToString()));
                // Client total follows the asset totals and precedes the charge rows.
                Finaltable.Rows.Add(custtot);

                #endregion

                #region TotalCharge

                // chkChargeBrkUp unchecked gives one total-charges row. Checked gives itemised
                // rows followed by the same total row. Charge amounts go only into the Total P/L
                // columns of the chosen basis, and every other column stays blank.
                if (!(chkChargeBrkUp.Checked))
                {
                    DataRow drCharge = Finaltable.NewRow();
                    // The label follows ChkMarketValue. The amount always comes from the Charge
                    // column, whichever label is chosen.
                    if (ChkMarketValue.Checked)
                        drCharge["Asset"] = "Total Charges [Including Brokerage]";
                    else
                        drCharge["Asset"] = "Total Charges [Excluding Brokerage]";
                    // The amount is filled only when chkCharge is checked and Charge is non-null.
                    // Otherwise the row is still added with just its label.
                    if (chkCharge.Checked && dt.Rows[Cnt - 1]["Charge"] != System.DBNull.Value)
                    {
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            drCharge["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Charge"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            drCharge["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Charge"].ToString()));
                        }
                        else
                        {
                            drCharge["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Charge"].ToString()));
                            drCharge["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Charge"].ToString()));
                        }

                    }

                    // Added even when empty, so the row count per client does not depend on the
                    // charge value.
                    Finaltable.Rows.Add(drCharge);
                }
                else
                {
                    // A Brokerage row exists only when ChkMarketValue is checked, matching the
                    // "Including Brokerage" label of the total.
                    if (ChkMarketValue.Checked)
                    {
                        DataRow drBrokerage = Finaltable.NewRow();
                        drBrokerage["Asset"] = "Brokerage";
                        // Brokerage amount, split by basis like every charge row.
                        if (dt.Rows[Cnt - 1]["Brokerage"] != System.DBNull.Value)
                        {
                            if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                            {
                                drBrokerage["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Brokerage"].ToString()));
                            }
                            else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                            {
                                drBrokerage["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Brokerage"].ToString()));
                            }
                            else
                            {
                                drBrokerage["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Brokerage"].ToString()));
                                drBrokerage["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Brokerage"].ToString()));
                            }

                        }
                        // Brokerage comes first in the itemised block.
                        Finaltable.Rows.Add(drBrokerage);
                    }
                    // CTT, Stamp Duty, SEBI Fee, Transaction Charges, Clearing Charges and GST are
                    // always emitted in this order in breakdown mode. Each has a blank amount when
                    // its source value is null, and none depends on chkCharge.
                    DataRow drCTT = Finaltable.NewRow();
                    drCTT["Asset"] = "CTT";
                    if (dt.Rows[Cnt - 1]["CTT"] != System.DBNull.Value)
                    {
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            drCTT["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CTT"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            drCTT["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CTT"].ToString()));
                        }
                        else
                        {
                            drCTT["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CTT"].ToString()));
                            drCTT["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["CTT"].ToString()));
                        }
                    }
                    // CTT row added with or without an amount.
                    Finaltable.Rows.Add(drCTT);
                    DataRow drstamp = Finaltable.NewRow();
                    drstamp["Asset"] = "Stamp Duty";
                    // Stamp amount from the client's last row.
                    if (dt.Rows[Cnt - 1]["Stamp"] != System.DBNull.Value)
                    {
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            drstamp["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Stamp"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            drstamp["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Stamp"].ToString()));
                        }
                        else
                        {
                            drstamp["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Stamp"].ToString()));
                            drstamp["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Stamp"].ToString()));
                        }

                    }
                    // Stamp Duty row follows CTT.
                    Finaltable.Rows.Add(drstamp);
                    DataRow drsebi = Finaltable.NewRow();
                    drsebi["Asset"] = "SEBI Fee";
                    if (dt.Rows[Cnt - 1]["Sebi"] != System.DBNull.Value)
                    {
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            drsebi["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Sebi"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            drsebi["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Sebi"].ToString()));

                        }
                        else
                        {
                            drsebi["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Sebi"].ToString()));
                            drsebi["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Sebi"].ToString()));
                        }
                    }
                    // SEBI Fee row follows Stamp Duty.
                    Finaltable.Rows.Add(drsebi);
                    DataRow drtrnChrg = Finaltable.NewRow();
                    drtrnChrg["Asset"] = "Transaction Charges";
                    if (dt.Rows[Cnt - 1]["TrnCharges"] != System.DBNull.Value)
                    {
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            drtrnChrg["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["TrnCharges"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            drtrnChrg["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["TrnCharges"].ToString()));
                        }
                        else
                        {
                            drtrnChrg["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["TrnCharges"].ToString()));
                            drtrnChrg["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["TrnCharges"].ToString()));
                        }

                    }
                    // Transaction Charges row follows SEBI Fee.
                    Finaltable.Rows.Add(drtrnChrg);
                    DataRow drclrnchrg = Finaltable.NewRow();
                    drclrnchrg["Asset"] = "Clearing. Charges";
                    if (dt.Rows[Cnt - 1]["ClrngCharges"] != System.DBNull.Value)
                    {
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            drclrnchrg["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["ClrngCharges"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            drclrnchrg["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["ClrngCharges"].ToString()));
                        }
                        else
                        {
                            drclrnchrg["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["ClrngCharges"].ToString()));
                            drclrnchrg["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["ClrngCharges"].ToString()));
                        }

                    }
                    // Clearing Charges row follows Transaction Charges.
                    Finaltable.Rows.Add(drclrnchrg);
                    DataRow drGST = Finaltable.NewRow();
                    drGST["Asset"] = "GST";
                    if (dt.Rows[Cnt - 1]["GST"] != System.DBNull.Value)
                    {
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            drGST["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["GST"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            drGST["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["GST"].ToString()));
                        }
                        else
                        {
                            drGST["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["GST"].ToString()));
                            drGST["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["GST"].ToString()));
                        }

                    }
                    // GST closes the itemised charges.
                    Finaltable.Rows.Add(drGST);
                    // The breakdown ends with the same total-charges row as the non-breakdown
                    // path, with the same label rule and the same chkCharge gate.
                    DataRow dr1Item = Finaltable.NewRow();
                    if (ChkMarketValue.Checked)
                        dr1Item["Asset"] = "Total Charges [Including Brokerage]";
                    else
                        dr1Item["Asset"] = "Total Charges [Excluding Brokerage]";
                    if (chkCharge.Checked && dt.Rows[Cnt - 1]["Charge"] != System.DBNull.Value)
                    {
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            dr1Item["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Charge"].ToString()));
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            dr1Item["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Charge"].ToString()));
                        }
                        else
                        {
                            dr1Item["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Charge"].ToString()));
                            dr1Item["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Charge"].ToString()));
                        }

                    }
                    // The total row sits after all itemised rows.
                    Finaltable.Rows.Add(dr1Item);
                }

                #endregion

                // An Interest row is always added for every client.
                DataRow drInterest = Finaltable.NewRow();
                drInterest["Asset"] = "Interest";
                // The amount is filled only when chkInterest is checked and Interest is non-null.
                if (chkInterest.Checked && dt.Rows[Cnt - 1]["Interest"] != System.DBNull.Value)
                {
                    // The two "not equal" tests give the same mapping as the three-way split: "1"
                    // fills only Instr.Close, "2" fills only Asset.Close, and any other value
                    // fills both.
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() != "2")
                        drInterest["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Interest"].ToString()));
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() != "1")
                        drInterest["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["Interest"].ToString()));
                }
                // Interest sits between the charges and the client net.
                Finaltable.Rows.Add(drInterest);

                #region Client Net

                // Client Net is the client's Total P/L minus Interest minus Charge for each basis.
                // Interest and Charge stay 0 unless their checkbox is checked and the value is
                // non-null, so unchecking a box drops that deduction. Example: total 1000,
                // interest 50, charge 20 gives 930; with chkCharge unchecked it gives 950. A null
                // client total counts as 0.
                DataRow drClientNet = Finaltable.NewRow();
                decimal CustTotalPLAssetClose = 0;
                decimal CustTotalPLInstruClose = 0;
                decimal TotalCharge = 0;
                decimal Interest = 0;
                drClientNet["Asset"] = "Client Net";
                if (chkInterest.Checked && dt.Rows[Cnt - 1]["Interest"] != System.DBNull.Value)
                    Interest = Convert.ToDecimal(dt.Rows[Cnt - 1]["Interest"].ToString());
                if (chkCharge.Checked && dt.Rows[Cnt - 1]["Charge"] != System.DBNull.Value)
                    TotalCharge = Convert.ToDecimal(dt.Rows[Cnt - 1]["Charge"].ToString());
                // Both basis totals are read even when only one will be written.
                if (dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                    CustTotalPLInstruClose = Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"].ToString());
                if (dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                    CustTotalPLAssetClose = Convert.ToDecimal(dt.Rows[Cnt - 1]["CUSTOMERID_TOTALPLASSETCLOSE"].ToString());
                // The net value is formatted here, after the subtraction on raw decimals, so
                // formatting cannot affect the arithmetic.
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    drClientNet["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(CustTotalPLInstruClose - Interest - TotalCharge);
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    drClientNet["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(CustTotalPLAssetClose - Interest - TotalCharge);
                }
                else
                {
                    drClientNet["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(CustTotalPLInstruClose - Interest - TotalCharge);
                    drClientNet["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(CustTotalPLAssetClose - Interest - TotalCharge);
                }
                // Client Net always follows the Interest row.
                Finaltable.Rows.Add(drClientNet);

                #endregion

                // Applied-margin row, the last row for each client.
                DataRow drAppMargin = Finaltable.NewRow();
                drAppMargin["Asset"] = "App. Margin";
                // The margin value goes into the Instr. Type column, and it is gated by
                // chkInterest rather than by an option of its own.
                if (chkInterest.Checked && dt.Rows[Cnt - 1]["AppMargin"] != System.DBNull.Value)
                    drAppMargin["Instr. Type"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt.Rows[Cnt - 1]["AppMargin"].ToString()));
                // After this row, the loop moves to the next client, or to the next group once the
                // clients run out.
                Finaltable.Rows.Add(drAppMargin);

            }

        }
        //*************************************Reports header***********************//
        DataTable dtReportHeader = new DataTable();
        // The header and footer are one-column tables, built separately from the body.
        DataTable dtReportFooter = new DataTable();
        // Reads the company name for the company id in Session["LastCompany"]. That session value
        // must be set, and Rows[0] below needs at least one matching company row.
        DataTable custcomp = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", (" cmp_internalId='" + Session["LastCompany"].ToString() + "'"));
        dtReportHeader.Columns.Add(new DataColumn("Header", typeof(string)));
        DataRow drReportHeader1 = dtReportHeader.NewRow();
        // The first header row is the company name.
        drReportHeader1[0] = custcomp.Rows[0][0].ToString();
        dtReportHeader.Rows.Add(drReportHeader1);
        DataRow drReportHeader2 = dtReportHeader.NewRow();
        string reportTitle = null;
        // The bracketed group type is added only when ddlGroup's value is "1". Otherwise reportTitle
        // is still null here, and null concatenates as an empty string.
        if (ddlGroup.SelectedItem.Value.ToString() == "1")
        {
            // With ddlGroup at "1", the group type text in brackets becomes part of the title.
            reportTitle = "[" + ddlgrouptype.SelectedItem.Text.ToString().Trim() + "] ";
        }
        if (ddldate.SelectedItem.Value.ToString() == "0")
        {
            // With ddlGroup text "G" and group type "T", the header reads "Portfolio Performance
            // Report:G Wise [T] Report For" followed by the date.
            reportTitle = ddlGroup.SelectedItem.Text.ToString().Trim() + " Wise " + reportTitle + "Report For " + oconverter.ArrangeDate2(dtfor.Value.ToString());
        }
        else
        {
            // For any ddldate value other than "0", the title shows the from and to dates
            // separated by " - ", each arranged by ArrangeDate2.
            reportTitle = ddlGroup.SelectedItem.Text.ToString().Trim() + " Wise " + reportTitle + "Report Period " + oconverter.ArrangeDate2(dtfrom.Value.ToString()) + " - " + oconverter.ArrangeDate2(dtto.Value.ToString());
        }
        // The second header row is the full report title.
        drReportHeader2[0] = "Portfolio Performance Report:" + reportTitle;
        dtReportHeader.Rows.Add(drReportHeader2);
        // Three empty header rows follow the title.
        DataRow drReportHeader3 = dtReportHeader.NewRow();
        dtReportHeader.Rows.Add(drReportHeader3);
        DataRow drReportHeader4 = dtReportHeader.NewRow();
        dtReportHeader.Rows.Add(drReportHeader4);
        DataRow drReportHeader5 = dtReportHeader.NewRow();
        dtReportHeader.Rows.Add(drReportHeader5);

        //*************************************Reports Footer***********************//
        dtReportFooter.Columns.Add(new DataColumn("Footer", typeof(string)));
        // The footer is two blank rows followed by the end-of-report marker.
        DataRow footer1 = dtReportFooter.NewRow();
        dtReportFooter.Rows.Add(footer1);
        DataRow footer2 = dtReportFooter.NewRow();
        dtReportFooter.Rows.Add(footer2);
        DataRow footer3 = dtReportFooter.NewRow();
        footer3[0] = "* * *  End Of Report * * *   ";
        dtReportFooter.Rows.Add(footer3);
        // The body, header and footer are stored under separate ViewState keys. They are
        // serialised with the page's view state and are available on later postbacks of this page.
        ViewState["dtExport"] = Finaltable;
        // Header table for the export.
        ViewState["dtReportHeader"] = dtReportHeader;
        // Footer table for the export.
        ViewState["dtReportFooter"] = dtReportFooter;

    }
}
