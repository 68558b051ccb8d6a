-- Tables of the SQL Server stand-in: the ones the page names, and the ones its procedure
-- PerformanceReportCommCurrency reads (Procedure.cs). Dates are text, yyyy-MM-dd.
CREATE TABLE tbl_master_company (cmp_internalId TEXT PRIMARY KEY, cmp_Name TEXT);
CREATE TABLE tbl_master_companyexchange (EXCH_INTERNALID INTEGER PRIMARY KEY, exch_compid TEXT, exch_segmentid TEXT);
CREATE TABLE tbl_master_branch (branch_id INTEGER PRIMARY KEY, branch_description TEXT);
CREATE TABLE tbl_master_contact (cnt_internalId TEXT PRIMARY KEY, cnt_firstName TEXT, cnt_UCC TEXT, cnt_branchid INTEGER);
CREATE TABLE tbl_master_groupmaster (gpm_id INTEGER PRIMARY KEY, gpm_Description TEXT, gpm_Type TEXT);
CREATE TABLE tbl_trans_group (grp_contactId TEXT, grp_groupMaster INTEGER);
CREATE TABLE tbl_master_products (prds_internalId INTEGER PRIMARY KEY, prds_Description TEXT, prds_TickerSymbol TEXT);
CREATE TABLE master_equity (equity_seriesid INTEGER PRIMARY KEY, equity_productid INTEGER, equity_tickersymbol TEXT,
    equity_series TEXT, equity_strikeprice REAL, equity_effectuntil TEXT, Commodity_Identifier TEXT, Commodity_tickerSeries TEXT);
CREATE TABLE trans_comcurrencytrades (ct_id INTEGER PRIMARY KEY, ct_companyid TEXT, ct_segmentid INTEGER, ct_customerid TEXT,
    ct_seriesid INTEGER, ct_tradedate TEXT, ct_buysell TEXT, ct_quantity REAL, ct_price REAL, ct_terminalid TEXT,
    ct_brokerage REAL, ct_ctt REAL, ct_stampduty REAL, ct_sebifee REAL, ct_trancharges REAL, ct_clearingcharges REAL, ct_gst REAL);
CREATE TABLE trans_seriesclose (sc_seriesid INTEGER, sc_date TEXT, sc_close REAL);
CREATE TABLE trans_productclose (pc_productid INTEGER, pc_date TEXT, pc_close REAL);
CREATE TABLE trans_clientinterest (ci_customerid TEXT, ci_date TEXT, ci_amount REAL);
CREATE TABLE trans_clientmargin (cm_customerid TEXT, cm_date TEXT, cm_amount REAL);
