/*
 * Turns the saved report data into three tables for export and stores them in ViewState: a flat
 * string table of the scrip-wise detail, a one-column header table and a one-column footer table.
 * The detail columns depend on the date, B/F, premium and MTM-basis controls, and every row write
 * below repeats the same tests so it only names columns that exist. Rows are grouped by asset from
 * cmbgroup, then by scrip from cmbclient, which is rebound for each asset. Client rows come first,
 * then a scrip total, then an asset total. Nothing is returned; the results are read back from
 * ViewState under "dtExport", "dtReportHeader" and "dtReportFooter".
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxEditors;

public partial class Reports_PortfolioPerformanceCommCurrency : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Needs ViewState["dataset"] to hold a DataSet whose first table has the detail columns, the
    /// MASTERPRODUCTID_ total columns and the GROUP_ total columns, and needs
    /// Session["LastCompany"] to match a row in tbl_master_company. If the key is missing, the cast
    /// gives null and the first use of ds.Tables throws.
    /// </summary>
    private void export_rpttypescripwise_detail()
    {
        ds = (DataSet)ViewState["dataset"];
        DataTable dt_Create = new DataTable();
        dt_Create.Clear();
        // Every column is typed string, so numbers go into the export as display text from
        // oconverter.formatmoneyinUs. Scrip Name and UCC must stay first, because heading and
        // client rows write them by position 0 and 1 and not by name.
        dt_Create.Columns.Add("Scrip Name", System.Type.GetType("System.String"));
        dt_Create.Columns.Add("UCC", System.Type.GetType("System.String"));

        // B/F exists only when ddldate is "1" and ChkBFQty is unchecked. Every B/F write below
        // repeats both tests, because setting a DataRow value by a column name the table lacks
        // throws. Any change to this condition must also be made at each write.
        if (ddldate.SelectedItem.Value.ToString() == "1")
        {
            if (ChkBFQty.Checked == false)
            {
                dt_Create.Columns.Add("B/F", System.Type.GetType("System.String"));
            }
        }

        dt_Create.Columns.Add("Buy", System.Type.GetType("System.String"));
        dt_Create.Columns.Add("Sell", System.Type.GetType("System.String"));
        dt_Create.Columns.Add("Booked P/L", System.Type.GetType("System.String"));
        // Premium follows the same rule as B/F: the column and every write to it both depend on
        // chknetpremium being checked.
        if (chknetpremium.Checked == true)
        {
            dt_Create.Columns.Add("Premium", System.Type.GetType("System.String"));
        }
        dt_Create.Columns.Add("C/F", System.Type.GetType("System.String"));
        dt_Create.Columns.Add("Res.Avrg", System.Type.GetType("System.String"));

        // In ddlmtmcalbasis, "1" means instrument figures only, "2" means asset figures only, and
        // any other value means both. For example, with ddldate "1", B/F unchecked, premium
        // checked and basis "1", the table has 14 columns. With any basis other than "1" or "2",
        // the same choices give 18 columns, because the average, close, MTM and total P/L columns
        // each come in pairs.
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            dt_Create.Columns.Add("Instr.Avrg", System.Type.GetType("System.String"));

        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            dt_Create.Columns.Add("Asset.Avrg", System.Type.GetType("System.String"));
        }
        else
        {
            dt_Create.Columns.Add("Instr.Avrg", System.Type.GetType("System.String"));
            dt_Create.Columns.Add("Asset.Avrg", System.Type.GetType("System.String"));
        }

        // This is the same three-way split on ddlmtmcalbasis as above. The close and MTM writes in
        // the row loops use the same split, so the branches have to stay in step.
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            dt_Create.Columns.Add("Instr.Close", System.Type.GetType("System.String"));
            dt_Create.Columns.Add("MTM (Instr.Close)", System.Type.GetType("System.String"));
        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            dt_Create.Columns.Add("Asset.Close", System.Type.GetType("System.String"));
            dt_Create.Columns.Add("MTM (Asset.Close)", System.Type.GetType("System.String"));
        }
        else
        {
            dt_Create.Columns.Add("Instr.Close", System.Type.GetType("System.String"));
            dt_Create.Columns.Add("Asset.Close", System.Type.GetType("System.String"));
            dt_Create.Columns.Add("MTM (Instr.Close)", System.Type.GetType("System.String"));
            dt_Create.Columns.Add("MTM (Asset.Close)", System.Type.GetType("System.String"));

        }
        if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
        {
            dt_Create.Columns.Add("Total P/L (Instr.Close)", System.Type.GetType("System.String"));
        }
        else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
        {
            dt_Create.Columns.Add("Total P/L (Asset.Close)", System.Type.GetType("System.String"));
        }
        else
        {
            dt_Create.Columns.Add("Total P/L (Instr.Close)", System.Type.GetType("System.String"));
            dt_Create.Columns.Add("Total P/L (Asset.Close)", System.Type.GetType("System.String"));
        }
        // CloseValue is the last column and is filled from the Exposure figures.
        dt_Create.Columns.Add("CloseValue", System.Type.GetType("System.String"));
        // Each asset produces a heading row, then for each scrip a heading, its client rows, a
        // blank row and a scrip total, and finally an asset total. For example, an asset with
        // scrips of 3 and 1 client rows adds 1 + (1+3+1+1) + (1+1+1+1) + 1 = 12 rows.
        for (int i = 0; i < cmbgroup.Items.Count; i++)
        {
            DataRow workR = dt_Create.NewRow();
            // Heading rows put their label in the first column and the literal "Test" in the
            // second, and leave every figure column empty.
            workR[0] = "Asset Name:" + cmbgroup.Items[i].Text.ToString().Trim();
            workR[1] = "Test";
            dt_Create.Rows.Add(workR);

            // This is the table's shared DefaultView, not a new view. ToTable is called right
            // after the filter is set, which copies the asset's rows into dtMasterProd before the
            // same view is refiltered per scrip. The filter last set on the view stays on it after
            // the method returns.
            DataView dtvMasterProd = ds.Tables[0].DefaultView;
            dtvMasterProd.RowFilter = "MASTERPRODUCTID='" + cmbgroup.Items[i].Value + "'";
            DataTable dtMasterProd = dtvMasterProd.ToTable();
            DataView dvMasterProdDistAllClient = new DataView(dtMasterProd);
            // The distinct PRODUCTID and SCRIPNAME pairs become the scrip list. A PRODUCTID that
            // appears with two scrip names gives two items, and because rows are filtered by
            // PRODUCTID alone, its client rows are written under both headings.
            Distinctclient = dvMasterProdDistAllClient.ToTable(true, "PRODUCTID", "SCRIPNAME");
            // The list is cleared first, so an asset with no rows lists no scrips and only its
            // heading is written.
            cmbclient.Items.Clear();
            if (Distinctclient.Rows.Count > 0)
            {
                // cmbclient serves as a working list here. It is rebound for each asset, so when
                // the method ends it holds the scrips of the last asset in cmbgroup.
                cmbclient.DataSource = Distinctclient;
                cmbclient.DataValueField = "PRODUCTID";
                cmbclient.DataTextField = "SCRIPNAME";
                cmbclient.DataBind();

            }

            // One block per scrip of the current asset, in the order DataBind placed the items in
            // cmbclient.
            for (int j = 0; j < cmbclient.Items.Count; j++)
            {

                DataRow workR1 = dt_Create.NewRow();
                workR1[0] = "Scrip Name:" + cmbclient.Items[j].Text.ToString().Trim();
                workR1[1] = "Test";
                dt_Create.Rows.Add(workR1);

                // This reuses the same DefaultView as the asset filter. The new filter replaces
                // the asset filter and runs over all of Tables[0], so it matches every row with
                // this PRODUCTID, whatever its MASTERPRODUCTID.
                DataView dtvclient = ds.Tables[0].DefaultView;
                dtvclient.RowFilter = "PRODUCTID='" + cmbclient.Items[j].Value + "'";
                DataTable dtScrip = dtvclient.ToTable();

                // k is declared outside the loop so that it still holds dtScrip.Rows.Count after
                // the loop ends. The scrip total then reads row k - 1, the last row; with 3 rows,
                // k ends at 3 and the totals come from row 2.
                int k = 0;
                for (k = 0; k < dtScrip.Rows.Count; k++)
                {
                    DataRow workR3 = dt_Create.NewRow();
                    // A client row carries the client name under Scrip Name and the real UCC in
                    // the second column.
                    workR3[0] = dtScrip.Rows[k]["CLIENTNAME"].ToString();
                    workR3[1] = dtScrip.Rows[k]["UCC"].ToString();

                    if (ddldate.SelectedItem.Value.ToString() == "1")
                    {
                        if (ChkBFQty.Checked == false)
                        {
                            // Each null check comes before Convert.ToDecimal because
                            // DBNull.ToString() gives an empty string, and Convert.ToDecimal of an
                            // empty string throws a FormatException. A null source value leaves
                            // that cell empty.
                            if (dtScrip.Rows[k]["BFQTY"] != System.DBNull.Value)
                            {
                                workR3["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["BFQTY"].ToString()));
                            }
                        }
                    }
                    if (dtScrip.Rows[k]["BUYQTY"] != System.DBNull.Value)
                    {
                        workR3["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["BUYQTY"].ToString()));
                    }
                    if (dtScrip.Rows[k]["SELLQTY"] != System.DBNull.Value)
                    {
                        workR3["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["SELLQTY"].ToString()));
                    }

                    if (dtScrip.Rows[k]["BOOKEDPL"] != System.DBNull.Value)
                    {
                        workR3["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["BOOKEDPL"].ToString()));
                    }
                    if (chknetpremium.Checked == true)
                    {
                        if (dtScrip.Rows[k]["Premium"] != System.DBNull.Value)
                        {
                            workR3["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["Premium"].ToString()));
                        }
                    }
                    if (dtScrip.Rows[k]["CFQTY"] != System.DBNull.Value)
                    {
                        workR3["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["CFQTY"].ToString()));
                    }
                    if (dtScrip.Rows[k]["AVGCOSTRESEDUAL"] != System.DBNull.Value)
                    {
                        // Unlike the other figures, the residual average does not pass through
                        // formatmoneyinUs. The decimal goes into the string column in its own text
                        // form.
                        workR3["Res.Avrg"] = Convert.ToDecimal(dtScrip.Rows[k]["AVGCOSTRESEDUAL"].ToString());
                    }
                    // The close price, MTM and total P/L blocks use the same three-way basis split
                    // as the columns, so each one writes only the instrument column, only the
                    // asset column, or both.
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                    {
                        if (dtScrip.Rows[k]["CLOSEPRICEINSTRU"] != System.DBNull.Value)
                        {
                            workR3["Instr.Close"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["CLOSEPRICEINSTRU"].ToString()));
                        }
                    }
                    else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                    {
                        if (dtScrip.Rows[k]["CLOSEPRICEASSET"] != System.DBNull.Value)
                        {
                            workR3["Asset.Close"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["CLOSEPRICEASSET"].ToString()));
                        }
                    }
                    else
                    {
                        if (dtScrip.Rows[k]["CLOSEPRICEINSTRU"] != System.DBNull.Value)
                        {
                            workR3["Instr.Close"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["CLOSEPRICEINSTRU"].ToString()));
                        }
                        if (dtScrip.Rows[k]["CLOSEPRICEASSET"] != System.DBNull.Value)
                        {
                            workR3["Asset.Close"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["CLOSEPRICEASSET"].ToString()));
                        }
                    }
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                    {
                        if (dtScrip.Rows[k]["MTMINSTRUCLOSE"] != System.DBNull.Value)
                        {
                            workR3["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["MTMINSTRUCLOSE"].ToString()));
                        }
                    }
                    else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                    {
                        if (dtScrip.Rows[k]["MTMASSETCLOSE"] != System.DBNull.Value)
                        {
                            workR3["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["MTMASSETCLOSE"].ToString()));
                        }
                    }
                    else
                    {
                        if (dtScrip.Rows[k]["MTMINSTRUCLOSE"] != System.DBNull.Value)
                        {
                            workR3["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["MTMINSTRUCLOSE"].ToString()));
                        }
                        if (dtScrip.Rows[k]["MTMASSETCLOSE"] != System.DBNull.Value)
                        {
                            workR3["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["MTMASSETCLOSE"].ToString()));
                        }
                    }
                    if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                    {
                        if (dtScrip.Rows[k]["TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                        {
                            workR3["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["TOTALPLINSTRUCLOSE"].ToString()));
                        }
                    }
                    else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                    {
                        if (dtScrip.Rows[k]["TOTALPLASSETCLOSE"] != System.DBNull.Value)
                        {
                            workR3["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["TOTALPLASSETCLOSE"].ToString()));
                        }
                    }
                    else
                    {
                        if (dtScrip.Rows[k]["TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                        {
                            workR3["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["TOTALPLINSTRUCLOSE"].ToString()));
                        }
                        if (dtScrip.Rows[k]["TOTALPLASSETCLOSE"] != System.DBNull.Value)
                        {
                            workR3["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["TOTALPLASSETCLOSE"].ToString()));
                        }
                    }
                    // The test uses "Exposure" but the read uses "EXPOSURE". DataTable column
                    // lookup by name falls back to a case-insensitive match, so both reach the
                    // same column when only one spelling exists.
                    if (dtScrip.Rows[k]["Exposure"] != System.DBNull.Value)
                    {
                        workR3["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k]["EXPOSURE"].ToString()));
                    }

                    // The row is added only after all its cells are set, so a failed conversion
                    // leaves no partial client row in the table.
                    dt_Create.Rows.Add(workR3);


                }

                DataRow workR10;
                // This blank row separates a scrip's client rows from its total.
                workR10 = dt_Create.NewRow();
                dt_Create.Rows.Add(workR10);

                DataRow workR2;
                // The scrip total takes the MASTERPRODUCTID_ figures from the scrip's last row
                // only, so the result depends on that row carrying them. The total has no
                // Res.Avrg, average or close price cells.
                workR2 = dt_Create.NewRow();
                workR2[0] = "Scrip Total";
                if (ddldate.SelectedItem.Value.ToString() == "1")
                {
                    if (ChkBFQty.Checked == false)
                    {
                        if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_BFQTY"] != System.DBNull.Value)
                        {
                            workR2["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_BFQTY"].ToString()));
                        }
                    }
                }
                if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_BUYQTY"] != System.DBNull.Value)
                {
                    workR2["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_BUYQTY"].ToString()));
                }
                if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_SELLQTY"] != System.DBNull.Value)
                {
                    workR2["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_SELLQTY"].ToString()));
                }

                if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_BOOKEDPL"] != System.DBNull.Value)
                {
                    workR2["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_BOOKEDPL"].ToString()));
                }
                if (chknetpremium.Checked == true)
                {
                    if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_Premium"] != System.DBNull.Value)
                    {
                        workR2["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_Premium"].ToString()));
                    }
                }
                if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_CFQTY"] != System.DBNull.Value)
                {
                    workR2["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_CFQTY"].ToString()));
                }
                // The basis split here sets only MTM and total P/L cells, because no close price
                // is totalled.
                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                    {
                        workR2["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                    }
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != System.DBNull.Value)
                    {
                        workR2["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                    }
                }
                else
                {
                    if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"] != System.DBNull.Value)
                    {
                        workR2["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_MTMINSTRUCLOSE"].ToString()));
                    }
                    if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"] != System.DBNull.Value)
                    {
                        workR2["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_MTMASSETCLOSE"].ToString()));
                    }
                }

                if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
                {
                    if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                    {
                        workR2["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                    }
                }
                else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
                {
                    if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                    {
                        workR2["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                    }
                }
                else
                {
                    if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                    {
                        workR2["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_TOTALPLINSTRUCLOSE"].ToString()));
                    }
                    if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                    {
                        workR2["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_TOTALPLASSETCLOSE"].ToString()));
                    }
                }
                if (dtScrip.Rows[k - 1]["MASTERPRODUCTID_EXPOSURE"] != System.DBNull.Value)
                {
                    workR2["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtScrip.Rows[k - 1]["MASTERPRODUCTID_EXPOSURE"].ToString()));
                }
                dt_Create.Rows.Add(workR2);
            }

            // The asset total reads the GROUP_ figures from the first row of the asset, so an
            // asset with no rows has none.
            if (dtMasterProd.Rows.Count == 0)
                continue;
            DataRow workR4;
            // The asset total reads the GROUP_ figures from the first row of dtMasterProd, which
            // is the asset's copy taken before the per-scrip filtering began.
            workR4 = dt_Create.NewRow();
            workR4[0] = "Asset Total :";

            if (ddldate.SelectedItem.Value.ToString() == "1")
            {
                if (ChkBFQty.Checked == false)
                {
                    if (dtMasterProd.Rows[0]["GROUP_BFQTY"] != System.DBNull.Value)
                    {
                        workR4["B/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_BFQTY"].ToString()));
                    }
                }
            }
            if (dtMasterProd.Rows[0]["GROUP_BUYQTY"] != System.DBNull.Value)
            {
                workR4["Buy"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_BUYQTY"].ToString()));
            }
            if (dtMasterProd.Rows[0]["GROUP_SELLQTY"] != System.DBNull.Value)
            {
                workR4["Sell"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_SELLQTY"].ToString()));
            }
            if (dtMasterProd.Rows[0]["GROUP_BOOKEDPL"] != System.DBNull.Value)
            {
                workR4["Booked P/L"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_BOOKEDPL"].ToString()));
            }
            if (chknetpremium.Checked == true)
            {
                if (dtMasterProd.Rows[0]["GROUP_Premium"] != System.DBNull.Value)
                {
                    workR4["Premium"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_Premium"].ToString()));
                }
            }
            if (dtMasterProd.Rows[0]["GROUP_CFQTY"] != System.DBNull.Value)
            {
                workR4["C/F"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_CFQTY"].ToString()));
            }
            if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
            {
                if (dtMasterProd.Rows[0]["GROUP_MTMINSTRUCLOSE"] != System.DBNull.Value)
                {
                    workR4["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_MTMINSTRUCLOSE"].ToString()));
                }
            }
            else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
            {
                if (dtMasterProd.Rows[0]["GROUP_MTMASSETCLOSE"] != System.DBNull.Value)
                {
                    workR4["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_MTMASSETCLOSE"].ToString()));
                }
            }
            else
            {
                if (dtMasterProd.Rows[0]["GROUP_MTMINSTRUCLOSE"] != System.DBNull.Value)
                {
                    workR4["MTM (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_MTMINSTRUCLOSE"].ToString()));
                }
                if (dtMasterProd.Rows[0]["GROUP_MTMASSETCLOSE"] != System.DBNull.Value)
                {
                    workR4["MTM (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_MTMASSETCLOSE"].ToString()));
                }
            }
            if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "1")
            {
                if (dtMasterProd.Rows[0]["GROUP_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                {
                    workR4["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_TOTALPLINSTRUCLOSE"].ToString()));
                }
            }
            else if (ddlmtmcalbasis.SelectedItem.Value.ToString() == "2")
            {
                if (dtMasterProd.Rows[0]["GROUP_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                {
                    workR4["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_TOTALPLASSETCLOSE"].ToString()));
                }
            }
            else
            {

                if (dtMasterProd.Rows[0]["GROUP_TOTALPLINSTRUCLOSE"] != System.DBNull.Value)
                {
                    workR4["Total P/L (Instr.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_TOTALPLINSTRUCLOSE"].ToString()));
                }
                if (dtMasterProd.Rows[0]["GROUP_TOTALPLASSETCLOSE"] != System.DBNull.Value)
                {
                    workR4["Total P/L (Asset.Close)"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_TOTALPLASSETCLOSE"].ToString()));
                }
            }
            // GROUP_Exposure fills CloseValue, just as EXPOSURE does on client rows and
            // MASTERPRODUCTID_EXPOSURE does on scrip totals.
            if (dtMasterProd.Rows[0]["GROUP_Exposure"] != System.DBNull.Value)
            {
                workR4["CloseValue"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dtMasterProd.Rows[0]["GROUP_Exposure"].ToString()));
            }
            dt_Create.Rows.Add(workR4);
        }

        // Create Header and Footer DataTable

        DataTable dtReportHeader = new DataTable();
        // Header and footer are separate one-column tables, so they can be placed above and below
        // the detail table rather than mixed into it.
        DataTable dtReportFooter = new DataTable();

        // Apostrophes in the session value are doubled, so a quote in the company id stays inside
        // the quoted filter literal. The company name is the first column of the first returned
        // row; if no row comes back, indexing Rows[0] throws.
        DataTable dt_Company = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString().Replace("'", "''") + "'");

        dtReportHeader.Columns.Add(new DataColumn("Header", typeof(string)));

        DataRow headerRow1 = dtReportHeader.NewRow();
        headerRow1[0] = dt_Company.Rows[0][0].ToString();
        dtReportHeader.Rows.Add(headerRow1);

        DataRow headerRow2 = dtReportHeader.NewRow();

        // reportTitle stays null unless ddlGroup is "1". A null string concatenates as empty, so
        // the heading then runs straight from " Wise " into "Report For" or "Report Period".
        string reportTitle = null;
        // For example, with ddlGroup text "Client" and value "1", ddlgrouptype text "Zone" and
        // ddldate "0", the title becomes "Client Wise [Zone] Report For " followed by dtfor passed
        // through ArrangeDate2.
        if (ddlGroup.SelectedItem.Value == "1")
        {
            reportTitle = "[" + ddlgrouptype.SelectedItem.Text.ToString().Trim() + "] ";
        }

        // A ddldate of "0" means a single date from dtfor, and any other value means a range from
        // dtfrom to dtto. Only "1" also adds the B/F column, so some other non-zero value would
        // give a period title without B/F.
        if (ddldate.SelectedItem.Value == "0")
        {
            reportTitle = ddlGroup.SelectedItem.Text.ToString().Trim() + " Wise " + reportTitle + "Report For " + oconverter.ArrangeDate2(dtfor.Value.ToString());
        }
        else
        {
            reportTitle = ddlGroup.SelectedItem.Text.ToString().Trim() + " Wise " + reportTitle + "Report Period " + oconverter.ArrangeDate2(dtfrom.Value.ToString()) + " - " + oconverter.ArrangeDate2(dtto.Value.ToString());
        }

        // No space is placed after the colon, so the title text follows it directly.
        headerRow2[0] = "Portfolio Performance Report:" + reportTitle;

        dtReportHeader.Rows.Add(headerRow2);

        // The three header rows after the title are left empty and act as blank lines before the
        // detail.
        DataRow headerRow3 = dtReportHeader.NewRow();

        dtReportHeader.Rows.Add(headerRow3);

        DataRow headerRow4 = dtReportHeader.NewRow();

        dtReportHeader.Rows.Add(headerRow4);

        DataRow headerRow5 = dtReportHeader.NewRow();

        dtReportHeader.Rows.Add(headerRow5);

        dtReportFooter.Columns.Add(new DataColumn("Footer", typeof(string)));

        // The footer has two empty rows and then the end-of-report line.
        DataRow footerRow1 = dtReportFooter.NewRow();

        dtReportFooter.Rows.Add(footerRow1);

        DataRow footerRow2 = dtReportFooter.NewRow();

        dtReportFooter.Rows.Add(footerRow2);

        DataRow footerRow3 = dtReportFooter.NewRow();

        footerRow3[0] = "* * *  End Of Report * * *   ";

        dtReportFooter.Rows.Add(footerRow3);


        // The three tables are stored in ViewState, so they travel with the page state to a later
        // request. A later call to this method replaces them under the same keys.
        ViewState["dtExport"] = dt_Create;
        ViewState["dtReportHeader"] = dtReportHeader;
        ViewState["dtReportFooter"] = dtReportFooter;
    }
}
