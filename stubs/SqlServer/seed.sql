-- Seed data of the SQL Server stand-in, dated relative to the day it is loaded. Expiries fall on
-- the 1st and 10th of this month (so the page's default period is the 2nd to the 10th) and the
-- 25th of next month; trades fall before that period (B/F) and on its 3rd, 5th and 8th.
CREATE TEMP VIEW d AS SELECT
    date('now', 'localtime', 'start of month') AS e1,
    date('now', 'localtime', 'start of month', '+9 days') AS e2,
    date('now', 'localtime', 'start of month', '+1 month', '+24 days') AS e3,
    date('now', 'localtime', 'start of month', '-10 days') AS bf,
    date('now', 'localtime', 'start of month', '+2 days') AS d3,
    date('now', 'localtime', 'start of month', '+4 days') AS d5,
    date('now', 'localtime', 'start of month', '+7 days') AS d8;

INSERT INTO tbl_master_company VALUES ('COR0000001', 'Sunrise Commodities Ltd');
INSERT INTO tbl_master_companyexchange VALUES (5, 'COR0000001', 'COMM'), (7, 'COR0000001', 'COMM'), (6, 'COR0000001', 'CDX');
INSERT INTO tbl_master_branch VALUES (1, 'Mumbai'), (2, 'Pune');
INSERT INTO tbl_master_groupmaster VALUES (1, 'Sharma Family', 'Family'), (2, 'Mehta Family', 'Family');
INSERT INTO tbl_master_contact VALUES ('C01', 'Anil Sharma', 'U001', 1), ('C02', 'Bina Sharma', 'U002', 2),
    ('C03', 'Chetan Mehta', 'U003', 1), ('C04', 'Deepa Mehta', 'U004', 2), ('C05', 'Esha Rao', 'U005', 1);
INSERT INTO tbl_trans_group VALUES ('C01', 1), ('C02', 1), ('C03', 2), ('C04', 2);
INSERT INTO tbl_master_products VALUES (12, 'Gold', 'GOLD'), (15, 'Silver', 'SILVER'), (18, 'Crude Oil', 'CRUDEOIL');

INSERT INTO master_equity SELECT 101, 12, 'GOLD', 'FUT', 0, e2, 'FUTCOM', 'FUT' FROM d;
INSERT INTO master_equity SELECT 102, 12, 'GOLD', 'FUT', 0, e3, 'FUTCOM', 'FUT' FROM d;
INSERT INTO master_equity SELECT 103, 12, 'GOLD', 'CE', 62000, e3, 'OPTFUT', 'CE' FROM d;
INSERT INTO master_equity SELECT 104, 12, 'GOLD', 'PE', 60000, e3, 'OPTFUT', 'PE' FROM d;
INSERT INTO master_equity SELECT 201, 15, 'SILVER', 'FUT', 0, e1, 'FUTCOM', 'FUT' FROM d;
INSERT INTO master_equity SELECT 202, 15, 'SILVER', 'FUT', 0, e3, 'FUTCOM', 'FUT' FROM d;
INSERT INTO master_equity SELECT 203, 15, 'SILVER', 'CE', 75000, e3, 'OPTFUT', 'CE' FROM d;
INSERT INTO master_equity SELECT 301, 18, 'CRUDEOIL', 'FUT', 0, e2, 'FUTCOM', 'FUT' FROM d;
INSERT INTO master_equity SELECT 302, 18, 'CRUDEOIL', 'PE', 5000, e3, 'OPTFUT', 'PE' FROM d;

-- Every trade pays brokerage 20, CTT 5, stamp duty 1.5, SEBI fee 0.5, transaction charges 2.5,
-- clearing charges 1 and GST 4.5.
INSERT INTO trans_comcurrencytrades (ct_companyid, ct_segmentid, ct_customerid, ct_seriesid, ct_tradedate, ct_buysell, ct_quantity, ct_price, ct_terminalid,
    ct_brokerage, ct_ctt, ct_stampduty, ct_sebifee, ct_trancharges, ct_clearingcharges, ct_gst)
SELECT 'COR0000001', t.segment, t.client, t.series, t.day, t.side, t.qty, t.price, t.terminal, 20, 5, 1.5, 0.5, 2.5, 1, 4.5
FROM d JOIN (
    SELECT 5 AS segment, 'C01' AS client, 101 AS series, (SELECT bf FROM d) AS day, 'B' AS side, 10 AS qty, 60000 AS price, 'T1' AS terminal
    UNION ALL SELECT 5, 'C01', 101, (SELECT d3 FROM d), 'S', 5, 61000, 'T1'
    UNION ALL SELECT 5, 'C01', 103, (SELECT d5 FROM d), 'B', 20, 500, 'T1'
    UNION ALL SELECT 5, 'C01', 103, (SELECT d8 FROM d), 'S', 10, 600, 'T1'
    UNION ALL SELECT 5, 'C01', 301, (SELECT d5 FROM d), 'B', 100, 5000, 'T2'
    UNION ALL SELECT 5, 'C02', 202, (SELECT bf FROM d), 'S', 5, 72000, 'T1'
    UNION ALL SELECT 5, 'C02', 202, (SELECT d3 FROM d), 'B', 2, 71000, 'T1'
    UNION ALL SELECT 5, 'C02', 302, (SELECT d8 FROM d), 'S', 50, 100, 'T2'
    UNION ALL SELECT 5, 'C03', 102, (SELECT d3 FROM d), 'B', 3, 60500, 'T1'
    UNION ALL SELECT 5, 'C03', 102, (SELECT d5 FROM d), 'S', 3, 61500, 'T1'
    UNION ALL SELECT 5, 'C03', 201, (SELECT bf FROM d), 'B', 4, 70000, 'T1'
    UNION ALL SELECT 7, 'C04', 104, (SELECT d5 FROM d), 'B', 10, 300, 'T2'
    UNION ALL SELECT 5, 'C04', 203, (SELECT d8 FROM d), 'B', 15, 800, 'T2'
    UNION ALL SELECT 5, 'C05', 301, (SELECT d3 FROM d), 'B', 50, 4900, 'T1'
    UNION ALL SELECT 5, 'C05', 301, (SELECT d8 FROM d), 'S', 20, 5100, 'T1'
) t;

INSERT INTO trans_seriesclose SELECT s, day, c FROM d JOIN (
    SELECT 101 AS s, (SELECT bf FROM d) AS day, 60000 AS c UNION ALL SELECT 101, (SELECT d5 FROM d), 61200 UNION ALL SELECT 101, (SELECT e2 FROM d), 61500
    UNION ALL SELECT 102, (SELECT d5 FROM d), 61400 UNION ALL SELECT 102, (SELECT e2 FROM d), 61800
    UNION ALL SELECT 103, (SELECT d5 FROM d), 550 UNION ALL SELECT 103, (SELECT e2 FROM d), 650
    UNION ALL SELECT 104, (SELECT d5 FROM d), 280 UNION ALL SELECT 104, (SELECT e2 FROM d), 260
    UNION ALL SELECT 201, (SELECT bf FROM d), 70500
    UNION ALL SELECT 202, (SELECT bf FROM d), 72000 UNION ALL SELECT 202, (SELECT d5 FROM d), 71500 UNION ALL SELECT 202, (SELECT e2 FROM d), 71800
    UNION ALL SELECT 203, (SELECT d5 FROM d), 820 UNION ALL SELECT 203, (SELECT e2 FROM d), 900
    UNION ALL SELECT 301, (SELECT d5 FROM d), 5050 UNION ALL SELECT 301, (SELECT e2 FROM d), 5080
    UNION ALL SELECT 302, (SELECT d5 FROM d), 95 UNION ALL SELECT 302, (SELECT e2 FROM d), 90
) x;
INSERT INTO trans_productclose SELECT p, day, c FROM d JOIN (
    SELECT 12 AS p, (SELECT bf FROM d) AS day, 60100 AS c UNION ALL SELECT 12, (SELECT d5 FROM d), 61300 UNION ALL SELECT 12, (SELECT e2 FROM d), 61600
    UNION ALL SELECT 15, (SELECT bf FROM d), 70800 UNION ALL SELECT 15, (SELECT d5 FROM d), 71600 UNION ALL SELECT 15, (SELECT e2 FROM d), 71900
    UNION ALL SELECT 18, (SELECT d5 FROM d), 5060 UNION ALL SELECT 18, (SELECT e2 FROM d), 5090
) x;

INSERT INTO trans_clientinterest SELECT 'C01', d5, 120 FROM d UNION ALL SELECT 'C01', d8, 30 FROM d
    UNION ALL SELECT 'C02', d8, 45.5 FROM d UNION ALL SELECT 'C03', bf, 10 FROM d;
INSERT INTO trans_clientmargin SELECT 'C01', bf, 50000 FROM d UNION ALL SELECT 'C01', d5, 55000 FROM d
    UNION ALL SELECT 'C02', d3, 20000 FROM d UNION ALL SELECT 'C04', d5, 15000 FROM d;
DROP VIEW d;
