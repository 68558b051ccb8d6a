/*
 * Signs in through the login stub for each test, sets form fields with Show or Post, and checks
 * the rendered report, its paging, the exported spreadsheet or a callback reply. Each test drives
 * one PageClient in order, so later posts carry the state the page sent back after the earlier
 * ones. Amounts are compared as the page formats them, with thousands separators and two decimals.
 */
using System;
using System.Linq;
using Xunit;

// The page's jobs over HTTP against the page that start.sh serves, on the seed data of
// stubs/SqlServer/seed.sql; the default period is the 2nd to the 10th of this month.
public class PageTests
{
    /// <summary>
    /// Computed once when the class loads, from the machine's date: Expiry10 is the 10th of this
    /// month and Expiry25 the 25th of next month, both in the page's dd-MM-yyyy form.
    /// </summary>
    static readonly DateTime Month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
    static readonly string Expiry10 = Month.AddDays(9).ToString("dd-MM-yyyy");
    static readonly string Expiry25 = Month.AddMonths(1).AddDays(24).ToString("dd-MM-yyyy");

    static string Cell(string html, string label, string column)
    {
        return PageClient.Cell(html, label, column);
    }

    /// <summary>
    /// Takes the first cell of every table row, which holds both row labels and one-cell headings.
    /// </summary>
    static string[] FirstCells(string html)
    {
        return PageClient.Rows(html).Select(r => r[0]).ToArray();
    }

    [Fact]
    public void PageLoad_SignedIn_ShowsTheDefaultDates()
    {
        var page = PageClient.SignedIn();
        // dtfor and dtExpiry default to today, and dtfrom to the 2nd of the month, one day after
        // Month.
        Assert.Contains("name=\"dtfor\" value=\"" + DateTime.Today.ToString("dd-MM-yyyy") + "\"", page.Html);
        Assert.Contains("name=\"dtExpiry\" value=\"" + DateTime.Today.ToString("dd-MM-yyyy") + "\"", page.Html);
        Assert.Contains("name=\"dtfrom\" value=\"" + Month.AddDays(1).ToString("dd-MM-yyyy") + "\"", page.Html);
        Assert.Contains("name=\"dtto\" value=\"" + Expiry10 + "\"", page.Html);
        Assert.DoesNotContain("<script>SignOff();</script>", page.Html);
    }

    [Fact]
    public void PageLoad_WithoutSession_RegistersSignOff()
    {
        // A fresh client never visited the login stub, so it sends no cookies.
        var page = new PageClient();
        page.Get("/src/PortfolioPerformanceCommCurrency.aspx");
        Assert.Contains("<script>SignOff();</script>", page.Html);
    }

    [Fact]
    public void ClientWiseDetail_ShowsOneClient_AndPagesThroughTheGroup()
    {
        var page = PageClient.SignedIn();
        page.Show("ddldate", "1");
        Assert.Contains("Client Name:Anil Sharma", page.Report);
        Assert.Equal("10.00", Cell(page.Report, "GOLD", "B/F"));
        Assert.Equal("12,500.00", Cell(page.Report, "GOLD", "Total P/L (Instr.Close)"));
        Assert.Equal("15,000.00", Cell(page.Report, "Asset Total", "Total P/L (Instr.Close)"));
        Assert.Equal("23,000.00", Cell(page.Report, "Client Total", "Total P/L (Instr.Close)"));
        Assert.Contains("1 of 3 Record.", page.Html);
        // Previous is disabled on the first record here, and Next on the last record below.
        Assert.Matches("<input[^>]*name=\"btnPrevious\"[^>]*disabled", page.Html);

        // Each Next posts the state read from the page just shown, so the counter moves one record
        // at a time: 1, 2, then 3 of 3.
        page.Post("btnNext", "Next");
        Assert.Contains("Client Name:Chetan Mehta", page.Report);
        Assert.Contains("2 of 3 Record.", page.Html);
        page.Post("btnNext", "Next");
        Assert.Contains("Client Name:Esha Rao", page.Report);
        Assert.Contains("3 of 3 Record.", page.Html);
        Assert.Matches("<input[^>]*name=\"btnNext\"[^>]*disabled", page.Html);

        // Choosing a client in cmbclient jumps straight to that client's record, here the second.
        page.Post("cmbclient", "C03");
        Assert.Contains("Client Name:Chetan Mehta", page.Report);
        Assert.Contains("2 of 3 Record.", page.Html);

        // Changing the group restarts paging at that group's first client, with the group's own
        // count.
        page.Post("cmbgroup", "2");
        Assert.Contains("Client Name:Bina Sharma", page.Report);
        Assert.Contains("1 of 2 Record.", page.Html);
    }

    [Fact]
    public void ClientWiseDetail_WithChargesAndInterest_NetsThemFromTheClientTotal()
    {
        var page = PageClient.SignedIn();
        // Show adds btnshow after these pairs, so all three boxes are checked in the same post
        // that builds the report.
        page.Show("ddldate", "1", "chkCharge", "on", "chkInterest", "on", "chkChargeBrkUp", "on");
        Assert.Equal("20.00", Cell(page.Report, "CTT", "Total P/L (Instr.Close)"));
        Assert.Equal("60.00", Cell(page.Report, "Total Charges [Excluding Brokerage]", "Total P/L (Instr.Close)"));
        // The check matches whole first cells, so the Total Charges row, whose label mentions
        // brokerage, does not count.
        Assert.DoesNotContain("Brokerage", FirstCells(page.Report));
        Assert.Equal("150.00", Cell(page.Report, "Interest", "Total P/L (Instr.Close)"));
        // Client Total 23,000.00 less 60.00 of charges and 150.00 of interest gives 22,790.00.
        Assert.Equal("22,790.00", Cell(page.Report, "Client Net", "Total P/L (Instr.Close)"));
        Assert.Equal("55,000.00", Cell(page.Report, "App. Margin", "Instr. Type"));
    }

    [Fact]
    public void ClientWiseSummary_ShowsTheGroupsClients_AndItsTotal()
    {
        var page = PageClient.SignedIn();
        page.Show("ddldate", "1", "ddlrpttype", "1");
        // The summary lists each client of the group once under a branch heading, after the
        // one-cell Client Name heading.
        Assert.Equal(new[] { "Client Name", "Branch Name:Mumbai", "Anil Sharma", "Chetan Mehta", "Esha Rao", "Branch/Group Total :" }, FirstCells(page.Report));
        Assert.Equal("23,000.00", Cell(page.Report, "Anil Sharma", "Total P/L (Instr.Close)"));
        Assert.Equal("37,400.00", Cell(page.Report, "Branch/Group Total :", "Total P/L (Instr.Close)"));
        Assert.Contains("Display();", page.Html);

        // Summary mode carries over to this post through the ddlrpttype option that the reply
        // renders as selected.
        page.Post("cmbgroup", "2");
        Assert.Equal("4,600.00", Cell(page.Report, "Branch/Group Total :", "Total P/L (Instr.Close)"));
    }

    [Fact]
    public void ClientWiseSummary_AcrossExchange_CountsTheCompanysOtherExchanges()
    {
        var page = PageClient.SignedIn();
        // The ACROSS value of chkinstrutype$3 reaches the next post only because the reply renders
        // the box checked and FormState reads it back.
        page.Show("ddldate", "1", "ddlrpttype", "1", "chkinstrutype$3", "ACROSS");
        page.Post("cmbgroup", "2");
        // With ACROSS, group 2 totals 4,200.00, against 4,600.00 without it in the summary test.
        Assert.Equal("1,100.00", Cell(page.Report, "Deepa Mehta", "Total P/L (Instr.Close)"));
        Assert.Equal("4,200.00", Cell(page.Report, "Branch/Group Total :", "Total P/L (Instr.Close)"));
    }

    [Fact]
    public void InstrumentWiseDetail_ShowsOneContract_AndItsAssetTotal()
    {
        var page = PageClient.SignedIn();
        // ddlrptview 1 turns the report instrument-wise: one contract per page, with each client's
        // line under it.
        page.Show("ddldate", "1", "ddlrptview", "1");
        Assert.Contains("Scrip Name:GOLD FUT " + Expiry10, page.Report);
        Assert.Equal("12,500.00", Cell(page.Report, "Anil Sharma", "Total P/L (Instr.Close)"));
        Assert.Equal("12,500.00", Cell(page.Report, "Scrip Total", "Total P/L (Instr.Close)"));
        Assert.Equal("18,000.00", Cell(page.Report, "Asset Total :", "Total P/L (Instr.Close)"));

        page.Post("btnNext", "Next");
        Assert.Contains("Scrip Name:GOLD FUT " + Expiry25, page.Report);
        Assert.Equal("3,000.00", Cell(page.Report, "Chetan Mehta", "Booked P/L"));
    }

    [Fact]
    public void InstrumentWiseSummary_ShowsTheAssetsContracts_AndItsTotal()
    {
        var page = PageClient.SignedIn();
        page.Show("ddldate", "1", "ddlrptview", "1", "ddlrpttype", "1");
        Assert.Equal("12,500.00", Cell(page.Report, "GOLD FUT " + Expiry10, "Total P/L (Instr.Close)"));
        Assert.Equal("2,500.00", Cell(page.Report, "GOLD CE 62000 " + Expiry25, "Total P/L (Instr.Close)"));
        Assert.Equal("18,000.00", Cell(page.Report, "Asset Total :", "Total P/L (Instr.Close)"));

        page.Post("cmbgroup", "18");
        Assert.Equal("17,400.00", Cell(page.Report, "CRUDEOIL FUT " + Expiry10, "Total P/L (Instr.Close)"));
    }

    [Fact]
    public void Show_WithoutInstrumentType_AsksForOne()
    {
        var page = PageClient.SignedIn();
        // Null values drop the first three instrument-type boxes, so none of them is posted.
        page.Show("chkinstrutype$0", null, "chkinstrutype$1", null, "chkinstrutype$2", null);
        Assert.Contains("NORECORD(2);", page.Html);
    }

    [Fact]
    public void Show_OverAPeriodWithoutTrades_SaysNoRecord()
    {
        var page = PageClient.SignedIn();
        page.Show("ddldate", "1", "dtfrom", "01-01-2000", "dtto", "31-01-2000");
        Assert.Contains("NORECORD(1);", page.Html);
        Assert.DoesNotContain("Display();", page.Html);
    }

    [Theory]
    [InlineData("1", "Instr.", "Asset.", "12,500.00")]
    [InlineData("2", "Asset.", "Instr.", "13,000.00")]
    public void MtmBasis_ShowsOnlyItsCloseColumns(string basis, string shown, string hidden, string goldTotal)
    {
        var page = PageClient.SignedIn();
        // Basis 1 keeps only the Instr. columns and basis 2 only the Asset. columns; the same GOLD
        // line totals 12,500.00 on one and 13,000.00 on the other.
        page.Show("ddldate", "1", "ddlmtmcalbasis", basis);
        Assert.Contains("<th>MTM (" + shown + "Close)</th>", page.Report);
        // The hidden basis must not appear anywhere in the report, headings included.
        Assert.DoesNotContain(hidden + "Close", page.Report);
        Assert.Equal(goldTotal, Cell(page.Report, "GOLD", "Total P/L (" + shown + "Close)"));
    }

    [Fact]
    public void PrintMode_DrawsNoTable()
    {
        var page = PageClient.SignedIn();
        // Output is a radio group; giving it the value rbPrint picks print mode.
        page.Show("ddldate", "1", "Output", "rbPrint");
        Assert.DoesNotContain("<table", page.Report);
    }

    [Theory]
    [InlineData("0", "0", "E", "Client Name:Anil Sharma", "GOLD", "12,500.00")]
    [InlineData("0", "1", "E", "Branch Name:Mumbai", "Anil Sharma", "23,000.00")]
    [InlineData("1", "0", "E", "Asset Name:Gold", "Anil Sharma", "12,500.00")]
    [InlineData("0", "0", "S", "Client Name:Anil Sharma", "Gold", "15,000.00")]
    public void Export_SendsTheReportAsAnExcelTable(string view, string type, string export, string heading, string label, string total)
    {
        var page = PageClient.SignedIn();
        // The report is shown first; the export post then returns the spreadsheet while Html keeps
        // that report.
        page.Show("ddldate", "1", "ddlrptview", view, "ddlrpttype", type);
        string file = page.Post("ddlExport", export);
        Assert.Equal("application/vnd.ms-excel", page.Response.Content.Headers.ContentType.MediaType);
        var rows = PageClient.Rows(file);
        // The sheet's first row carries the company name, its second the report title with the
        // period, and its last row closes the report.
        Assert.Equal("Sunrise Commodities Ltd", rows[0][0]);
        Assert.StartsWith("Portfolio Performance Report:Branch Wise Report Period ", rows[1][0]);
        Assert.Contains(rows, r => r.Length == 1 && r[0] == heading);
        Assert.DoesNotContain("Test", file);
        Assert.Equal(total, Cell(file, label, "Total P/L (Instr.Close)"));
        Assert.Contains("End Of Report", rows.Last()[0]);
    }

    [Fact]
    public void Export_ClientWiseDetailWithInterestOnOneBasis_WritesTheInterest()
    {
        var page = PageClient.SignedIn();
        page.Show("ddldate", "1", "chkInterest", "on", "ddlmtmcalbasis", "1");
        // The export is requested after Show, and the interest line comes through with the same
        // 150.00 as on the page.
        string file = page.Post("ddlExport", "E");
        Assert.Equal("150.00", Cell(file, "Interest", "Total P/L (Instr.Close)"));
    }

    [Fact]
    public void Export_InstrumentWiseDetailOnBothBases_TakesTheAssetsMtm()
    {
        var page = PageClient.SignedIn();
        // Basis 0 keeps both close columns, so the exported Asset Total row has an MTM under each.
        page.Show("ddldate", "1", "ddlrptview", "1", "ddlmtmcalbasis", "0");
        string file = page.Post("ddlExport", "E");
        Assert.Equal("9,000.00", Cell(file, "Asset Total :", "MTM (Instr.Close)"));
        Assert.Equal("3,000.00", Cell(file, "Asset Total :", "MTM (Asset.Close)"));
    }

    // The view is changed without Show, so no group of the export matches a row of the report:
    // each group is written as its heading alone.
    [Theory]
    [InlineData("1", "0", "0", "E")]
    [InlineData("1", "0", "0", "S")]
    [InlineData("1", "1", "0", "E")]
    [InlineData("0", "0", "1", "E")]
    public void Export_OfGroupsWithoutRows_WritesOnlyTheirHeadings(string shown, string type, string view, string export)
    {
        var page = PageClient.SignedIn();
        page.Show("ddldate", "1", "ddlrptview", shown, "ddlrpttype", type);
        string file = page.Post("ddlrptview", view, "ddlExport", export);
        Assert.Equal("application/vnd.ms-excel", page.Response.Content.Headers.ContentType.MediaType);
        var rows = PageClient.Rows(file);
        // Skips the three leading rows and the closing row; every row between them must hold
        // exactly one cell, a heading. With 10 rows, rows 3 to 8 are checked.
        Assert.All(rows.Skip(3).Take(rows.Count - 4), r => Assert.Single(r));
    }

    [Fact]
    public void Export_OfTheInstrumentWiseSummary_SendsNothing()
    {
        var page = PageClient.SignedIn();
        page.Show("ddldate", "1", "ddlrptview", "1", "ddlrpttype", "1");
        page.Post("ddlExport", "E");
        // No spreadsheet comes back: the reply is an HTML page, which Post stores in Html, so
        // Report still finds the summary.
        Assert.Equal("text/html", page.Response.Content.Headers.ContentType.MediaType);
        Assert.Contains("Asset Total :", page.Report);
    }

    [Theory]
    [InlineData("Clients~C01-x;A,C02-y;B", "0|Clients~'C01','C02'")]
    [InlineData("Product~12;Gold,15;Silver", "0|Product~12,15")]
    [InlineData("Unknown~1;a", "0|")]
    public void Callback_TurnsAPickListIntoAnIdList(string pickList, string reply)
    {
        var page = PageClient.SignedIn();
        // A __CALLBACKID field makes Post return the raw reply and leave Html unchanged. Client
        // ids before each hyphen come back quoted, product ids before each semicolon come back
        // bare, and an unknown list name gives just 0|.
        Assert.Equal(reply, page.Post("__CALLBACKID", "__Page", "__CALLBACKPARAM", pickList));
    }

    [Fact]
    public void GroupTypes_LoadOnChoosingGroup_AndAChosenGroupLimitsTheReport()
    {
        var page = PageClient.SignedIn();
        // Posting ddlGroup 1 with btnhide loads ddlgrouptype, and the expected list holds a single
        // group type, Family, after the prompt.
        page.Post("ddlGroup", "1", "btnhide", "x");
        Assert.Matches("<option[^>]*value=\"0\">Select GroupType</option>\\s*<option value=\"Family\">Family</option>\\s*</select>", page.Html);

        // GroupType picks the selected-group-type radio, and HiddenField_Group carries the chosen
        // group's id, 2.
        page.Show("ddldate", "1", "ddlrpttype", "1", "ddlgrouptype", "Family", "GroupType", "rdddlgrouptypeSelected", "HiddenField_Group", "2");
        Assert.Equal(new[] { "Client Name", "Group Name:Mehta Family", "Chetan Mehta", "Deepa Mehta", "Branch/Group Total :" }, FirstCells(page.Report));
        string file = page.Post("ddlExport", "E");
        // The export title names the chosen group type in brackets.
        Assert.StartsWith("Portfolio Performance Report:Group Wise [Family] Report Period ", PageClient.Rows(file)[1][0]);
    }

    [Fact]
    public void ChosenClients_LimitTheReportToThem()
    {
        var page = PageClient.SignedIn();
        // HiddenField_Client takes quoted ids joined by commas, the same form as the callback's
        // Clients reply; only those two clients are listed.
        page.Show("ddldate", "1", "ddlrpttype", "1", "Client", "rdbClientSelected", "HiddenField_Client", "'C01','C05'");
        Assert.Equal(new[] { "Client Name", "Branch Name:Mumbai", "Anil Sharma", "Esha Rao", "Branch/Group Total :" }, FirstCells(page.Report));
    }
}
