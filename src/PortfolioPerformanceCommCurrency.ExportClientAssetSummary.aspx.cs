/*
 * Builds the client-wise asset summary export for the portfolio performance report from the
 * DataSet cached in ViewState. It first lays out a table of string columns, some of which appear
 * only for certain settings of the date list, the B/F and net premium checkboxes and the MTM basis
 * list. It then walks each group in cmbgroup, each client found in that group, and each run of
 * rows sharing a MASTERPRODUCTID, emitting a group heading, a client heading, one row per product
 * run and a client total. A one-column header table (company name and report title) and a footer
 * table are built last, and all three tables are stored in ViewState for later postbacks.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using BusinessLogicLayer;

public partial class Reports_PortfolioPerformanceCommCurrency : System.Web.UI.Page, ICallbackEventHandler
{
    //********Exports 
    private void export_rpttypeclientwise_clientassetsummary()
    {
        // ds is the page's DataSet field, taken from ViewState; its first table must carry GRPID,
        // CUSTOMERID, CLIENTNAME, MASTERPRODUCTID, TICKERSYMBOL1 and the MASTERPRODUCTID_* and
        // CUSTOMERID_* columns read below, since indexing a DataRow by a missing column name
        // throws.
        ds = (DataSet)ViewState["dataset"];
        DataTable dt = new DataTable();
        dt.Clear();
        // Every column is typed as string because each cell holds display text: numbers are stored
        // only after formatmoneyinUs has turned them into strings, and heading rows hold labels.
        dt.Columns.Add("Asset", Type.GetType("System.String"));
        // B/F exists only when ddldate is "1" and ChkBFQty is unchecked. Every later write to
        // "B/F" repeats this same test, because writing to a column that was never added throws an
        // ArgumentException.
        if (ddldate.SelectedItem.Value.ToString() == "1" && !ChkBFQty.Checked)
        {
            dt.Columns.Add("B/F", Type.GetType("System.String"));
        }
        dt.Columns.Add("Buy", Type.GetType("System.String"));
        dt.Columns.Add("Sell", Type.GetType("System.String"));
        dt.Columns.Add("Booked P/L", Type.GetType("System.String"));
        // Premium exists only while chknetpremium is checked; the fill code guards each Premium
        // write with the same checkbox.
        if (chknetpremium.Checked)
        {
            dt.Columns.Add("Premium", Type.GetType("System.String"));
        }
        dt.Columns.Add("C/F", Type.GetType("System.String"));
        // ddlmtmcalbasis picks the MTM columns: "1" adds the instrument-close column, "2" the
        // asset-close column, and any other value adds both. The fill code below branches on the
        // same three cases, so the two must change together.
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            dt.Columns.Add("MTM (Instr.Close)", Type.GetType("System.String"));
        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            dt.Columns.Add("MTM (Asset.Close)", Type.GetType("System.String"));
        }
        else
        {
            dt.Columns.Add("MTM (Instr.Close)", Type.GetType("System.String"));
            dt.Columns.Add("MTM (Asset.Close)", Type.GetType("System.String"));
        }
        // Total P/L follows the same three-way rule as MTM, so with any value other than "1" or
        // "2" the table carries both MTM columns and both Total P/L columns.
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            dt.Columns.Add("Total P/L (Instr.Close)", Type.GetType("System.String"));
        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            dt.Columns.Add("Total P/L (Asset.Close)", Type.GetType("System.String"));
        }
        else
        {
            dt.Columns.Add("Total P/L (Instr.Close)", Type.GetType("System.String"));
            dt.Columns.Add("Total P/L (Asset.Close)", Type.GetType("System.String"));
        }
        // CloseValue is filled from the *_EXPOSURE source columns, both for product rows and for
        // client totals.
        dt.Columns.Add("CloseValue", Type.GetType("System.String"));
        // This holds the MASTERPRODUCTID of the row before, so the loop can tell when one
        // product's run of rows ends.
        string masterasset = null;
        // k is declared outside the product loop so that it survives the loop. When the loop ends,
        // k equals the row count, and k - 1 indexes the client's last row, which supplies the
        // final product row and the client total.
        int k;
        // Each item in cmbgroup yields one group heading row, followed by every client found in
        // that group's rows.
        for (int j = 0; j < cmbgroup.Items.Count; j++)
        {

            DataRow dr1 = dt.NewRow();
            // The heading label joins the group list's text with the item text, e.g. "<group text>
            // Name:<item text>".
            dr1["Asset"] = ddlGroup.SelectedItem.Text.ToString().Trim() + " Name:" + cmbgroup.Items[j].Text.ToString().Trim();
            // The marker "Test" goes into B/F when that column exists and into Buy otherwise. This
            // mirrors the column setup, so a heading row never writes to a missing column.
            if (ddldate.SelectedItem.Value.ToString() == "1")
            {
                if (!ChkBFQty.Checked)
                {
                    dr1["B/F"] = "Test";
                }
                else
                {
                    dr1["Buy"] = "Test";
                }
            }
            else
            {
                dr1["Buy"] = "Test";
            }
            dt.Rows.Add(dr1);

            // DefaultView is the table's one shared view, so this RowFilter is replaced later by
            // the client filter. ToTable copies the matching rows at once, so secTable and
            // Distinctclient keep the group's rows after the filter changes.
            DataView dview = ds.Tables[0].DefaultView;
            dview.RowFilter = "GRPID='" + cmbgroup.Items[j].Value + "'";
            DataTable secTable = dview.ToTable();
            DataView view3 = new DataView(secTable);
            // ToTable(true, ...) keeps one row per distinct CUSTOMERID and CLIENTNAME pair, giving
            // one entry per client in the group.
            Distinctclient = view3.ToTable(true, "CUSTOMERID", "CLIENTNAME");
            // cmbclient serves as the working list of clients and is cleared and rebound for each
            // group, so after the method ends it holds only the last group's clients. A group with
            // no rows leaves the list empty, and its client loop is skipped.
            cmbclient.Items.Clear();
            if (Distinctclient.Rows.Count > 0)
            {
                cmbclient.DataSource = Distinctclient;
                cmbclient.DataValueField = "CUSTOMERID";
                cmbclient.DataTextField = "CLIENTNAME";
                cmbclient.DataBind();
            }



            // Each client gets a heading row, one row per product run, and a total row, in that
            // order.
            for (int i = 0; i < cmbclient.Items.Count; i++)
            {
                DataRow drclient = dt.NewRow();
                drclient["Asset"] = "Client Name:" + cmbclient.Items[i].Text.ToString().Trim();
                if (ddldate.SelectedItem.Value.ToString() == "1")
                {
                    if (!ChkBFQty.Checked)
                    {
                        drclient["B/F"] = "Test";
                    }
                    else
                    {
                        drclient["Buy"] = "Test";
                    }
                }
                else
                {
                    drclient["Buy"] = "Test";
                }
                dt.Rows.Add(drclient);

                DataView dview1 = ds.Tables[0].DefaultView;
                // This filter tests CUSTOMERID alone and replaces the GRPID filter set above, so
                // secTable1 holds every row of ds.Tables[0] for that customer.
                dview1.RowFilter = "CUSTOMERID='" + cmbclient.Items[i].Value + "'";
                DataTable secTable1 = dview1.ToTable();
                // Resetting masterasset for each client keeps a product run from carrying over
                // from one client's rows into the next client's.
                masterasset = null;
                // A product row is written only when MASTERPRODUCTID changes, and it uses the
                // previous row, the last row of the finished run. Rows with the same
                // MASTERPRODUCTID must therefore be adjacent, or one product yields several rows.
                // Example: IDs A, A, B write the A row at k = 2 from row 1, and the B row is
                // written after the loop from row 2.
                for (k = 0; k < secTable1.Rows.Count; k++)
                {
                    if (masterasset != null && masterasset != secTable1.Rows[k]["MASTERPRODUCTID"].ToString())
                    {
                        DataRow drr = dt.NewRow();
                        // Each cell is set only when its source value isn't DBNull; otherwise the
                        // cell stays empty in the export.
                        if (secTable1.Rows[k - 1]["TICKERSYMBOL1"] != DBNull.Value)
                        {
                            drr["Asset"] = secTable1.Rows[k - 1]["TICKERSYMBOL1"].ToString();
                        }
                        if (ddldate.SelectedItem.Value.ToString() == "1" && !ChkBFQty.Checked)
                        {
                            if (secTable1.Rows[k - 1]["MASTERPRODUCTID_BFQTY"] != DBNull.Value)
                            {
                                // The value passes through ToString and Convert.ToDecimal before
                                // formatting, so source text that doesn't parse as a decimal in
                                // the current culture throws a FormatException here.
                                drr["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_BFQTY"].ToString()));
                            }
                        }
                        if (secTable1.Rows[k - 1]["MASTERPRODUCTID_BUYQTY"] != DBNull.Value)
                        {
                            drr["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_BUYQTY"].ToString()));
                        }
                        if (secTable1.Rows[k - 1]["MASTERPRODUCTID_SELLQTY"] != DBNull.Value)
                        {
                            drr["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_SELLQTY"].ToString()));
                        }
                        if (secTable1.Rows[k - 1]["MASTERPRODUCTID_BOOKEDPL"] != DBNull.Value)
                        {
                            drr["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_BOOKEDPL"].ToString()));
                        }
                        // Premium is written only when chknetpremium is checked, which is the same
                        // guard that added the column.
                        if (chknetpremium.Checked && secTable1.Rows[k - 1]["MASTERPRODUCTID_Premium"] != DBNull.Value)
                        {
                            drr["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_Premium"].ToString()));
                        }
                        if (secTable1.Rows[k - 1]["MASTERPRODUCTID_CFQTY"] != DBNull.Value)
                        {
                            drr["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_CFQTY"].ToString()));
                        }
                        // These branches repeat the three-way ddlmtmcalbasis test from the column
                        // setup, so each MTM value lands in a column that exists.
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            if (secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != DBNull.Value)
                            {
                                drr["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                            }
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            if (secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != DBNull.Value)
                            {
                                drr["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                            }
                        }
                        else
                        {
                            if (secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != DBNull.Value)
                            {
                                drr["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                            }
                            if (secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != DBNull.Value)
                            {
                                drr["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                            }
                        }

                        // Total P/L uses the same three-way test, so "1" fills only the
                        // instrument-close column, "2" only the asset-close column, and any other
                        // value fills both.
                        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                        {
                            if (secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != DBNull.Value)
                            {
                                drr["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                            }
                        }
                        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                        {
                            if (secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != DBNull.Value)
                            {
                                drr["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                            }
                        }
                        else
                        {
                            if (secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != DBNull.Value)
                            {
                                drr["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                            }
                            if (secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != DBNull.Value)
                            {
                                drr["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                            }
                        }

                        if (secTable1.Rows[k - 1]["MASTERPRODUCTID_EXPOSURE"] != DBNull.Value)
                        {
                            drr["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_EXPOSURE"].ToString()));
                        }
                        dt.Rows.Add(drr);
                        
                    }
                    // masterasset is updated only after the comparison, so the next row is checked
                    // against this one.
                    masterasset = secTable1.Rows[k]["MASTERPRODUCTID"].ToString();
                }

                // The last run never meets a change of MASTERPRODUCTID inside the loop, so its row
                // is written here from row k - 1. Reading k - 1 depends on secTable1 having at
                // least one row, and each client in cmbclient was taken from rows of this same
                // table.
                DataRow drrr = dt.NewRow();
                if (secTable1.Rows[k - 1]["TICKERSYMBOL1"] != DBNull.Value)
                {
                    drrr["Asset"] = secTable1.Rows[k - 1]["TICKERSYMBOL1"].ToString();
                }
                if (ddldate.SelectedItem.Value.ToString() == "1" && !ChkBFQty.Checked)
                {
                    if (secTable1.Rows[k - 1]["MASTERPRODUCTID_BFQTY"] != DBNull.Value)
                    {
                        drrr["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_BFQTY"].ToString()));
                    }
                }
                if (secTable1.Rows[k - 1]["MASTERPRODUCTID_BUYQTY"] != DBNull.Value)
                {
                    drrr["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_BUYQTY"].ToString()));
                }
                if (secTable1.Rows[k - 1]["MASTERPRODUCTID_SELLQTY"] != DBNull.Value)
                {
                    drrr["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_SELLQTY"].ToString()));
                }
                if (secTable1.Rows[k - 1]["MASTERPRODUCTID_BOOKEDPL"] != DBNull.Value)
                {
                    drrr["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_BOOKEDPL"].ToString()));
                }
                if (chknetpremium.Checked && secTable1.Rows[k - 1]["MASTERPRODUCTID_Premium"] != DBNull.Value)
                {
                    drrr["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_Premium"].ToString()));
                }
                if (secTable1.Rows[k - 1]["MASTERPRODUCTID_CFQTY"] != DBNull.Value)
                {
                    drrr["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_CFQTY"].ToString()));
                }
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != DBNull.Value)
                    {
                        drrr["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                    }
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != DBNull.Value)
                    {
                        drrr["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                    }
                }
                else
                {
                    if (secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != DBNull.Value)
                    {
                        drrr["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                    }
                    if (secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != DBNull.Value)
                    {
                        drrr["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                    }
                }

                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != DBNull.Value)
                    {
                        drrr["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                    }
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != DBNull.Value)
                    {
                        drrr["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                    }
                }
                else
                {
                    if (secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != DBNull.Value)
                    {
                        drrr["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                    }
                    if (secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != DBNull.Value)
                    {
                        drrr["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                    }
                }

                if (secTable1.Rows[k - 1]["MASTERPRODUCTID_EXPOSURE"] != DBNull.Value)
                {
                    drrr["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["MASTERPRODUCTID_EXPOSURE"].ToString()));
                }
                dt.Rows.Add(drrr);

                // The client total row takes the CUSTOMERID_* columns from the client's last row,
                // so the totals are read from that single row and not summed here.
                DataRow drt = dt.NewRow();
                drt["Asset"] = "Client Total";

                // Same B/F guard as the column setup, so this write only happens when the column
                // was added.
                if (ddldate.SelectedItem.Value.ToString() == "1" && !ChkBFQty.Checked)
                {
                    if (secTable1.Rows[k - 1]["CUSTOMERID_BFQTY"] != DBNull.Value)
                    {
                        drt["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_BFQTY"].ToString()));
                    }
                }

                if (secTable1.Rows[k - 1]["CUSTOMERID_BUYQTY"] != DBNull.Value)
                {
                    drt["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_BUYQTY"].ToString()));
                }
                if (secTable1.Rows[k - 1]["CUSTOMERID_SELLQTY"] != DBNull.Value)
                {
                    drt["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_SELLQTY"].ToString()));
                }
                if (secTable1.Rows[k - 1]["CUSTOMERID_CFQTY"] != DBNull.Value)
                {
                    drt["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_CFQTY"].ToString()));
                }
                if (secTable1.Rows[k - 1]["CUSTOMERID_BOOKEDPL"] != DBNull.Value)
                {
                    drt["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_BOOKEDPL"].ToString()));
                }
                if (chknetpremium.Checked && secTable1.Rows[k - 1]["CUSTOMERID_Premium"] != DBNull.Value)
                {
                    drt["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_Premium"].ToString()));
                }
                // The MTM and Total P/L cells of the total row follow the same ddlmtmcalbasis
                // branches as the product rows, now reading the CUSTOMERID_* values.
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (secTable1.Rows[k - 1]["CUSTOMERID_MTMINSTRUCLOSE"] != DBNull.Value)
                    {
                        drt["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_MTMINSTRUCLOSE"].ToString()));
                    }
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (secTable1.Rows[k - 1]["CUSTOMERID_MTMASSETCLOSE"] != DBNull.Value)
                    {
                        drt["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_MTMASSETCLOSE"].ToString()));
                    }
                }
                else
                {
                    if (secTable1.Rows[k - 1]["CUSTOMERID_MTMINSTRUCLOSE"] != DBNull.Value)
                    {
                        drt["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_MTMINSTRUCLOSE"].ToString()));
                    }
                    if (secTable1.Rows[k - 1]["CUSTOMERID_MTMASSETCLOSE"] != DBNull.Value)
                    {
                        drt["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_MTMASSETCLOSE"].ToString()));
                    }
                }
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (secTable1.Rows[k - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"] != DBNull.Value)
                    {
                        drt["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"].ToString()));
                    }
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (secTable1.Rows[k - 1]["CUSTOMERID_TOTALPLASSETCLOSE"] != DBNull.Value)
                    {
                        drt["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_TOTALPLASSETCLOSE"].ToString()));
                    }
                }
                else
                {
                    if (secTable1.Rows[k - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"] != DBNull.Value)
                    {
                        drt["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_TOTALPLINSTRUCLOSE"].ToString()));
                    }
                    if (secTable1.Rows[k - 1]["CUSTOMERID_TOTALPLASSETCLOSE"] != DBNull.Value)
                    {
                        drt["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_TOTALPLASSETCLOSE"].ToString()));
                    }
                }
                // The name is spelled CUSTOMERID_Exposure here. DataTable column lookup falls back
                // to a case-insensitive match when no exact match exists and only one column
                // qualifies.
                if (secTable1.Rows[k - 1]["CUSTOMERID_Exposure"] != DBNull.Value)
                {
                    drt["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(secTable1.Rows[k - 1]["CUSTOMERID_Exposure"].ToString()));
                }
                dt.Rows.Add(drt);
            }
        }


        // The header and footer tables each have a single string column and are built after the
        // body, so the body's row layout doesn't depend on them.
        DataTable dtHeader = new DataTable();
        DataTable dtFooter = new DataTable();

        // The company is looked up by Session["LastCompany"], with each single quote doubled so
        // the value fits inside the quoted filter text. Its first cell becomes the first header
        // line, so the lookup must return at least one row.
        DataTable dt_Company = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString().Replace("'", "''") + "'");

        dtHeader.Columns.Add(new DataColumn("Header", typeof(string)));
        DataRow hr0 = dtHeader.NewRow();
        hr0[0] = dt_Company.Rows[0][0].ToString();
        dtHeader.Rows.Add(hr0);


        DataRow hr1 = dtHeader.NewRow();
        string reportTitle = null;
        // The bracketed group type is added only when ddlGroup is "1". Otherwise reportTitle is
        // still null here, and concatenation treats it as empty.
        if (ddlGroup.SelectedItem.Value.ToString() == "1")
        {
            reportTitle = "[" + ddlgrouptype.SelectedItem.Text.ToString().Trim() + "] ";
        }
        if (ddldate.SelectedItem.Value.ToString() == "0")
        {
            // Example: "<group text> Wise [<type>] Report For <date>".
            reportTitle = ddlGroup.SelectedItem.Text.ToString().Trim() + " Wise " + reportTitle + "Report For " + oconverter.ArrangeDate2(dtfor.Value.ToString());
        }
        else
        {
            // Any ddldate value other than "0" gives a period title built from dtfrom and dtto,
            // e.g. "<group text> Wise Report Period <from> - <to>" when ddlGroup isn't "1".
            reportTitle = ddlGroup.SelectedItem.Text.ToString().Trim() + " Wise " + reportTitle + "Report Period " + oconverter.ArrangeDate2(dtfrom.Value.ToString()) + " - " + oconverter.ArrangeDate2 (dtto.Value.ToString());
        }
        // No space follows the colon, so the line reads "Portfolio Performance Report:<group text>
        // Wise ...".
        hr1[0] = "Portfolio Performance Report:" + reportTitle;
        dtHeader.Rows.Add(hr1);
        // Three empty rows follow the title, leaving blank lines between the header and the body.
        DataRow hr2 = dtHeader.NewRow();
        dtHeader.Rows.Add(hr2);
        DataRow hr3 = dtHeader.NewRow();
        dtHeader.Rows.Add(hr3);
        DataRow hr4 = dtHeader.NewRow();

        dtHeader.Rows.Add(hr4);

        // The footer is two empty rows followed by the end-of-report marker line.
        dtFooter.Columns.Add(new DataColumn("Footer", typeof(string)));
        DataRow hr5 = dtFooter.NewRow();
        dtFooter.Rows.Add(hr5);
        DataRow hr6 = dtFooter.NewRow();
        dtFooter.Rows.Add(hr6);
        DataRow hr8 = dtFooter.NewRow();
        hr8[0] = "* * *  End Of Report * * *   ";
        dtFooter.Rows.Add(hr8);

        // The three tables are kept in ViewState under these keys so a later postback of this page
        // can read them; nothing is written out to the response here.
        ViewState["dtExport"] = dt;
        ViewState["dtReportHeader"] = dtHeader;
        ViewState["dtReportFooter"] = dtFooter;
    }
    //********End Exports
}
