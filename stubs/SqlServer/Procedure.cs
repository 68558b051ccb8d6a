// The stand-in's PerformanceReportCommCurrency: one row per client and contract (one per client or
// contract in the summary), computed from the seed's trades, closes, interest and margins.
// Honoured: @companyid, @segment, @fromdate, @todate, @clients, @Seriesid, @Expiry, @grptype,
// @GrpId, @BranchHierchy, @instrutype, @chkterminal, @ignorebfqty, @chkopen, @chkclosepricezero,
// @rptview, @rpttype, @CalculateCharges, @CalculateInterest, @ChkMarketValue. Accepted and not
// used: @mtmcalbasis (the page picks the columns), @PRINTCHK, @CHKDISTRIBUTION, @chkopenbfpositive,
// @valuebfposition, @ChkPremium, @chknetclients, @AcrossExchange (the page already widens
// @segment), @ConsolidateExchSegment, @ActiveCurrency, @TradeCurrency, @ChkActiveCurrency,
// @ChkChargeBrkUp, @DoNotShowAssetWiseTot.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Data.Sqlite;

static class Procedure
{
    static readonly string[] Text = { "GRPID", "GRPNAME", "CUSTOMERID", "CLIENTNAME", "UCC", "MASTERPRODUCTID", "ASSETNAME", "PRODUCTID",
        "SCRIPNAME", "TICKERSYMBOL", "TICKERSYMBOL1", "SERIES", "EXPIRY", "STRIKEPRICE" };
    // The figures that are also totalled under the MASTERPRODUCTID_, CUSTOMERID_ and GROUP_ prefixes.
    static readonly string[] Totalled = { "BFQTY", "BUYQTY", "BUYVALUE", "SELLQTY", "SELLVALUE", "BOOKEDPL", "Premium", "CFQTY",
        "MTMINSTRUCLOSE", "MTMASSETCLOSE", "TOTALPLINSTRUCLOSE", "TOTALPLASSETCLOSE", "EXPOSURE", "TRUNOVER" };
    static readonly string[] Prices = { "Avg_BF", "Avg_BuyAvg", "Avg_SellAvg", "AVGCOSTRESEDUAL", "CLOSEPRICEINSTRU", "CLOSEPRICEASSET" };
    static readonly string[] Prefixes = { "MASTERPRODUCTID_", "CUSTOMERID_", "GROUP_" };
    static readonly string[] Charges = { "Brokerage", "CTT", "Stamp", "Sebi", "TrnCharges", "ClrngCharges", "GST" };

    class Row
    {
        public Dictionary<string, string> Text = new Dictionary<string, string>();
        public Dictionary<string, decimal> Figure = new Dictionary<string, decimal>();
        public string Asset, Contract, Client, Group;
    }

    public static List<string[]> Run(SqliteConnection db, Dictionary<string, object> p, out List<string> columns)
    {
        bool asOn = p["@fromdate"] as string == "NA";
        string from = null, to, expiry = null;
        if (asOn)
        {
            string[] dates = ((string)p["@todate"]).Split('~');
            to = dates[0];
            expiry = dates[1];
        }
        else
        {
            from = Day(p["@fromdate"]);
            to = Day(p["@todate"]);
        }
        bool branchWise = ((string)p["@grptype"]).Equals("BRANCH", StringComparison.OrdinalIgnoreCase);
        bool assetWise = (string)p["@rptview"] == "1";

        // The page's lists and its @instrutype fragment are SQL as it sends them.
        string sql = "SELECT t.ct_customerid, c.cnt_firstName, c.cnt_UCC, "
            + (branchWise ? "b.branch_id, b.branch_description" : "gm.gpm_id, gm.gpm_Description")
            + ", e.equity_productid, pr.prds_Description, e.equity_seriesid, e.equity_tickersymbol, e.equity_series, e.equity_strikeprice, e.equity_effectuntil,"
            + " e.Commodity_Identifier, t.ct_tradedate, t.ct_buysell, t.ct_quantity, t.ct_price,"
            + " t.ct_brokerage, t.ct_ctt, t.ct_stampduty, t.ct_sebifee, t.ct_trancharges, t.ct_clearingcharges, t.ct_gst"
            + " FROM trans_comcurrencytrades t JOIN master_equity e ON e.equity_seriesid = t.ct_seriesid"
            + " JOIN tbl_master_products pr ON pr.prds_internalId = e.equity_productid"
            + " JOIN tbl_master_contact c ON c.cnt_internalId = t.ct_customerid JOIN tbl_master_branch b ON b.branch_id = c.cnt_branchid"
            + (branchWise ? "" : " JOIN tbl_trans_group g ON g.grp_contactId = c.cnt_internalId JOIN tbl_master_groupmaster gm ON gm.gpm_id = g.grp_groupMaster AND gm.gpm_Type = $grptype")
            + " WHERE t.ct_companyid = $company AND t.ct_segmentid IN (" + p["@segment"] + ") AND c.cnt_branchid IN (" + p["@BranchHierchy"] + ")"
            + " AND " + p["@instrutype"] + " AND t.ct_tradedate <= $to"
            + (IsAll(p["@clients"]) ? "" : " AND t.ct_customerid IN (" + p["@clients"] + ")")
            + (IsAll(p["@Seriesid"]) ? "" : " AND e.equity_productid IN (" + p["@Seriesid"] + ")")
            + (IsAll(p["@Expiry"]) ? "" : " AND strftime('%m/%d/%Y', e.equity_effectuntil) IN (" + p["@Expiry"] + ")")
            + (IsAll(p["@GrpId"]) ? "" : (branchWise ? " AND b.branch_id IN (" : " AND gm.gpm_id IN (") + p["@GrpId"] + ")")
            + (IsAll(p["@chkterminal"]) ? "" : " AND t.ct_terminalid = $terminal")
            + (asOn ? " AND e.equity_effectuntil >= $expiry" : "")
            + (asOn || (string)p["@ignorebfqty"] != "CHK" ? "" : " AND t.ct_tradedate >= $from")
            + " ORDER BY t.ct_tradedate, t.ct_id";
        var rows = new Dictionary<string, Row>();
        var trades = new Dictionary<string, List<object[]>>();
        using (var cmd = new SqliteCommand(sql, db))
        {
            cmd.Parameters.AddWithValue("$company", p["@companyid"]);
            cmd.Parameters.AddWithValue("$to", to);
            cmd.Parameters.AddWithValue("$grptype", p["@grptype"]);
            cmd.Parameters.AddWithValue("$terminal", p["@chkterminal"]);
            cmd.Parameters.AddWithValue("$expiry", (object)expiry ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$from", (object)from ?? DBNull.Value);
            using (SqliteDataReader reader = cmd.ExecuteReader())
                while (reader.Read())
                {
                    object[] v = new object[reader.FieldCount];
                    reader.GetValues(v);
                    string key = v[0] + "|" + v[7];
                    if (!rows.ContainsKey(key))
                    {
                        Row row = new Row { Client = (string)v[0], Group = Convert.ToString(v[3], CultureInfo.InvariantCulture), Asset = Convert.ToString(v[5], CultureInfo.InvariantCulture), Contract = Convert.ToString(v[7], CultureInfo.InvariantCulture) };
                        string strike = Convert.ToString(v[10], CultureInfo.InvariantCulture);
                        string expiryText = DateTime.Parse((string)v[11], CultureInfo.InvariantCulture).ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
                        string[] text = { row.Group, (string)v[4], row.Client, (string)v[1], (string)v[2], row.Asset, (string)v[6], row.Contract,
                            v[8] + " " + v[9] + (strike == "0" ? "" : " " + strike) + " " + expiryText, (string)v[8], (string)v[6], (string)v[9], expiryText, strike };
                        for (int i = 0; i < Text.Length; i++)
                            row.Text[Text[i]] = text[i];
                        row.Text["Option"] = ((string)v[12]).StartsWith("OPT") ? "Y" : "N";
                        rows[key] = row;
                        trades[key] = new List<object[]>();
                    }
                    trades[key].Add(v);
                }
        }

        foreach (KeyValuePair<string, Row> entry in rows)
            Compute(db, entry.Value, trades[entry.Key], from, to, (string)p["@chkclosepricezero"] == "true");
        List<Row> report = rows.Values.Where(r => (string)p["@chkopen"] != "CHK" || r.Figure["CFQTY"] != 0).ToList();
        report = (assetWise
            ? report.OrderBy(r => r.Asset).ThenBy(r => r.Contract).ThenBy(r => r.Client)
            : report.OrderBy(r => r.Group).ThenBy(r => r.Client).ThenBy(r => r.Asset).ThenBy(r => r.Contract)).ToList();

        // Totals: view 0 client's asset / client / group; view 1 contract / client / asset.
        Func<Row, string>[] keys = assetWise
            ? new Func<Row, string>[] { r => r.Contract, r => r.Client, r => r.Asset }
            : new Func<Row, string>[] { r => r.Client + "|" + r.Asset, r => r.Client, r => r.Group };
        for (int k = 0; k < Prefixes.Length; k++)
            foreach (IGrouping<string, Row> group in report.GroupBy(keys[k]))
                foreach (string figure in Totalled)
                {
                    decimal total = group.Sum(r => r.Figure[figure]);
                    foreach (Row r in group)
                        r.Figure[Prefixes[k] + figure] = total;
                }

        // Charges, interest and margin per client, over the trades and days of the report.
        foreach (IGrouping<string, KeyValuePair<string, Row>> client in rows.Where(e => report.Contains(e.Value)).GroupBy(e => e.Value.Client))
        {
            var charges = new Dictionary<string, decimal>();
            for (int c = 0; c < Charges.Length; c++)
                charges[Charges[c]] = client.SelectMany(e => trades[e.Key]).Where(t => from == null || string.CompareOrdinal((string)t[13], from) >= 0).Sum(t => Convert.ToDecimal(t[17 + c]));
            charges["Charge"] = charges.Where(c => c.Key != "Brokerage" || (string)p["@ChkMarketValue"] == "CHK").Sum(c => c.Value);
            decimal interest = Scalar(db, "SELECT sum(ci_amount) FROM trans_clientinterest WHERE ci_customerid = $client AND ci_date <= $to AND ($from IS NULL OR ci_date >= $from)", client.Key, from, to);
            decimal margin = Scalar(db, "SELECT cm_amount FROM trans_clientmargin WHERE cm_customerid = $client AND cm_date <= $to ORDER BY cm_date DESC LIMIT 1", client.Key, from, to);
            foreach (KeyValuePair<string, Row> e in client)
            {
                if ((string)p["@CalculateCharges"] != "N")
                    foreach (KeyValuePair<string, decimal> charge in charges)
                        e.Value.Figure[charge.Key] = charge.Value;
                if ((string)p["@CalculateInterest"] != "N")
                {
                    e.Value.Figure["Interest"] = interest;
                    e.Value.Figure["AppMargin"] = margin;
                }
            }
        }

        if ((string)p["@rpttype"] == "1")
            report = report.GroupBy(keys[assetWise ? 0 : 1]).Select(group => Summary(group.First(), assetWise ? "MASTERPRODUCTID_" : "CUSTOMERID_")).ToList();

        columns = Text.Concat(Totalled).Concat(Prices).Concat(Prefixes.SelectMany(x => Totalled.Select(f => x + f)))
            .Concat(Charges).Concat(new[] { "Charge", "Interest", "AppMargin" }).ToList();
        var result = new List<string[]>();
        foreach (Row r in report)
            result.Add(columns.Select(c => r.Text.ContainsKey(c) ? r.Text[c] : r.Figure.ContainsKey(c) ? Math.Round(r.Figure[c], 2).ToString(CultureInfo.InvariantCulture) : null).ToArray());
        return result;
    }

    // Weighted average cost; quantities signed buy +, sell -. The B/F position joins the buy side
    // when long and the sell side when short.
    static void Compute(SqliteConnection db, Row row, List<object[]> trades, string from, string to, bool closeZero)
    {
        decimal bfBuyQty = 0, bfBuyValue = 0, bfSellQty = 0, bfSellValue = 0, buyQty = 0, buyValue = 0, sellQty = 0, sellValue = 0;
        foreach (object[] t in trades)
        {
            bool bf = from != null && string.CompareOrdinal((string)t[13], from) < 0;
            decimal qty = Convert.ToDecimal(t[15]), value = qty * Convert.ToDecimal(t[16]);
            if ((string)t[14] == "B")
            {
                if (bf) { bfBuyQty += qty; bfBuyValue += value; } else { buyQty += qty; buyValue += value; }
            }
            else
            {
                if (bf) { bfSellQty += qty; bfSellValue += value; } else { sellQty += qty; sellValue += value; }
            }
        }
        decimal bfQty = bfBuyQty - bfSellQty;
        decimal avgBf = bfQty > 0 ? bfBuyValue / bfBuyQty : bfQty < 0 ? bfSellValue / bfSellQty : 0;
        decimal sideBuyQty = buyQty + Math.Max(bfQty, 0), sideBuyValue = buyValue + Math.Max(bfQty, 0) * avgBf;
        decimal sideSellQty = sellQty + Math.Max(-bfQty, 0), sideSellValue = sellValue + Math.Max(-bfQty, 0) * avgBf;
        decimal buyAvg = sideBuyQty == 0 ? 0 : sideBuyValue / sideBuyQty, sellAvg = sideSellQty == 0 ? 0 : sideSellValue / sideSellQty;
        decimal cfQty = bfQty + buyQty - sellQty;
        decimal booked = sideBuyQty == 0 || sideSellQty == 0 ? 0 : Math.Min(sideBuyQty, sideSellQty) * (sellAvg - buyAvg);
        decimal residual = cfQty > 0 ? buyAvg : cfQty < 0 ? sellAvg : 0;
        decimal closeInstrument = closeZero ? 0 : Scalar(db, "SELECT sc_close FROM trans_seriesclose WHERE sc_seriesid = $client AND sc_date <= $to ORDER BY sc_date DESC LIMIT 1", row.Contract, from, to);
        decimal closeAsset = closeZero ? 0 : Scalar(db, "SELECT pc_close FROM trans_productclose WHERE pc_productid = $client AND pc_date <= $to ORDER BY pc_date DESC LIMIT 1", row.Asset, from, to);
        var f = row.Figure;
        f["BFQTY"] = bfQty;
        f["Avg_BF"] = avgBf;
        f["BUYQTY"] = buyQty;
        f["BUYVALUE"] = buyValue;
        f["Avg_BuyAvg"] = buyQty == 0 ? 0 : buyValue / buyQty;
        f["SELLQTY"] = sellQty;
        f["SELLVALUE"] = sellValue;
        f["Avg_SellAvg"] = sellQty == 0 ? 0 : sellValue / sellQty;
        f["BOOKEDPL"] = booked;
        f["Premium"] = row.Text["Option"] == "Y" ? sellValue - buyValue : 0;
        f["CFQTY"] = cfQty;
        f["AVGCOSTRESEDUAL"] = residual;
        f["CLOSEPRICEINSTRU"] = closeInstrument;
        f["CLOSEPRICEASSET"] = closeAsset;
        f["MTMINSTRUCLOSE"] = cfQty * (closeInstrument - residual);
        // An option's value at the asset's close is its intrinsic value.
        decimal strike = decimal.Parse(row.Text["STRIKEPRICE"], CultureInfo.InvariantCulture);
        decimal assetValue = row.Text["SERIES"] == "CE" ? Math.Max(0, closeAsset - strike) : row.Text["SERIES"] == "PE" ? Math.Max(0, strike - closeAsset) : closeAsset;
        f["MTMASSETCLOSE"] = cfQty * (assetValue - residual);
        f["TOTALPLINSTRUCLOSE"] = booked + f["MTMINSTRUCLOSE"];
        f["TOTALPLASSETCLOSE"] = booked + f["MTMASSETCLOSE"];
        f["EXPOSURE"] = Math.Abs(cfQty) * closeInstrument;
        f["TRUNOVER"] = buyValue + sellValue;
    }

    // A summary row: the first row of the client or contract, carrying its totals as its figures.
    static Row Summary(Row first, string prefix)
    {
        foreach (string figure in Totalled)
            first.Figure[figure] = first.Figure[prefix + figure];
        foreach (string price in Prices)
            first.Figure.Remove(price);
        return first;
    }

    static decimal Scalar(SqliteConnection db, string sql, string key, string from, string to)
    {
        using (var cmd = new SqliteCommand(sql, db))
        {
            cmd.Parameters.AddWithValue("$client", key);
            cmd.Parameters.AddWithValue("$from", (object)from ?? DBNull.Value);
            cmd.Parameters.AddWithValue("$to", to);
            object value = cmd.ExecuteScalar();
            return value == null || value == DBNull.Value ? 0 : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }
    }

    static bool IsAll(object value)
    {
        return ((string)value).Trim().Equals("ALL", StringComparison.OrdinalIgnoreCase);
    }

    static string Day(object value)
    {
        return (value is DateTime ? (DateTime)value : DateTime.Parse((string)value, CultureInfo.InvariantCulture)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
