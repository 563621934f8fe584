/*
 * Works out closing-stock values for the current year's products from tables read through
 * dbh.conManager. Each constructor first loads three tables into fields: RKACCT41 and RKACCT42
 * rows, plus RKACCT02 rows with FIELD04 'I'. It loads them either for the whole year or for a
 * single product code, and the valuation helpers then filter these tables in memory. CalcClStock
 * works from the product dictionary and writes ClAmt onto each ProductData. CalcClStock_V2 builds
 * a ProductData from each DataRow and writes the amount back into that row's Field99. So the
 * dictionary constructor must be paired with CalcClStock, and the row constructor with
 * CalcClStock_V2, because each leaves the other's source null. A per-product method code picks a
 * helper (running amount, standard, average, FIFO or fixed rate), and CalcCostRate adds extra cost
 * found through the RKACCT41 and RKACCT42 tables.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace JalneLia.Class
{
    public class Clstkhandler
    {
        SyncConfig sConfig;
        DbHandler dbh;
        /// <summary>
        /// Item rows of RKACCT02, sorted by FIELD03 then FIELD02 by the load queries. Every helper
        /// selects a product's rows by matching FIELD03 against the product's FIELD01, so later
        /// filters see them oldest first.
        /// </summary>
        DataTable dtMt02 = new DataTable();
        /// <summary>
        /// Header rows keyed by FIELD01. A transaction finds its row through its own FIELD01, and a
        /// non-empty FIELD13 there is what lets CalcCostRate add cost.
        /// </summary>
        DataTable dtMt41 = new DataTable();
        /// <summary>
        /// Rows keyed by T42FLD01. That key is the transaction's FIELD01 followed by its FIELD09,
        /// the same concatenation the one-product load query joins on.
        /// </summary>
        DataTable dtMt42 = new DataTable();
        /// <summary>
        /// Set only by the DataRow constructor, and read by CalcClStock_V2.
        /// </summary>
        DataRow[] _dtRows;
        /// <summary>
        /// Set only by the dictionary constructor, and read by CalcClStock.
        /// </summary>
        Dictionary<string, ProductData> _products;

        /// <summary>
        /// Loading happens inside the constructor, so building the object runs the database queries
        /// at once. The dictionary is kept by reference, and CalcClStock later writes results onto
        /// its ProductData values.
        /// </summary>
        public Clstkhandler(SyncConfig _sconfig, DbHandler _dbh, Dictionary<string, ProductData> _prods)
        {
            sConfig = _sconfig;
            dbh = _dbh;
            _products = _prods;
            OpenEnv(_prods);
        }

        /// <summary>
        /// Same loading as the dictionary constructor, but the product code is taken from the rows.
        /// The array is kept, and CalcClStock_V2 later writes into these rows.
        /// </summary>
        public Clstkhandler(SyncConfig _sconfig, DbHandler _dbh, DataRow[] _dtRows)
        {
            sConfig = _sconfig;
            dbh = _dbh;
            this._dtRows = _dtRows;
            OpenEnv_V2(_dtRows);
        }

        /// <summary>
        /// Null becomes an empty string, and every apostrophe is removed, so "AB'1" becomes "AB1".
        /// This stops the value from ending the quoted literal it is concatenated into. A code that
        /// itself contains an apostrophe is therefore matched without it.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "");
        }

        private void OpenEnv(Dictionary<string, ProductData> _prods)
        {
            // Unless exactly one product is given, all item movements for the year are loaded once,
            // so each product's calculation filters in memory instead of querying again.
            if (_prods.Count != 1)
            {
                // Whole-year load with no product filter, used when the dictionary holds zero or
                // several products.
                dbh.conManager.GetData("SELECT FIELD01,FIELD13 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT41')", ref dtMt41);
                dbh.conManager.GetData("SELECT T42FLD01,T42FLD04,T42FLD05 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT42')", ref dtMt42);
                // The _TextTile setting adds the FLDTX07 column. CalcStockfifo reads that column
                // for rows whose FIELD98 is TI or TB, so it exists in dtMt02 only when this flag
                // is set.
                if (sConfig._mSetup._TextTile)
                    dbh.conManager.GetData("SELECT FIELD98,FIELD99,FIELD01,FIELD02,FIELD03," + "FIELD04,FIELD05,FIELD06,FIELD08,FIELD09,FIELD13," + "FIELD15,T02F83,T02F85,T02F46,T02F96,FLDTX07 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT02') WHERE FIELD04=='I' ORDER BY FIELD03,FIELD02", ref dtMt02);
                else
                    dbh.conManager.GetData("SELECT FIELD98,FIELD99,FIELD01,FIELD02,FIELD03," + "FIELD04,FIELD05,FIELD06,FIELD08,FIELD09,FIELD13," + "FIELD15,T02F83,T02F85,T02F46,T02F96 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT02') WHERE FIELD04=='I' ORDER BY FIELD03,FIELD02", ref dtMt02);
            }
            else
            {
                // Only a dictionary with exactly one entry reaches this branch, so ElementAt(0)
                // always has an element. An empty dictionary takes the whole-year branch.
                string PCode = "";
                PCode = SqlText(_prods.ElementAt(0).Value.FIELD01);
                // Keeps only the header rows that have an RKACCT02 row for this product, matched
                // through field01. DISTINCT removes the repeats that arise when one header has
                // several item rows.
                dbh.conManager.GetData("SELECT DISTINCT T41.FIELD01,T41.FIELD13 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT41') AS T41 LEFT JOIN ('YR" + sConfig.CurrentYear + "\\RKACCT02') AS T02 ON T41.field01=T02.field01 WHERE T02.field03='" + PCode + "'", ref dtMt41);

                // The join matches T42FLD01 against field01 plus field09, which is the key
                // CalcCostRate later searches dtMt42 with.
                dbh.conManager.GetData("SELECT DISTINCT T42.T42FLD01,T42.T42FLD04,T42.T42FLD05 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT42') AS T42 LEFT JOIN ('YR" + sConfig.CurrentYear + "\\RKACCT02') AS T02 ON T42.T42FLD01=(T02.field01+T02.field09) WHERE T02.field03='" + PCode + "'", ref dtMt42);
                // Same column choice as the whole-year branch, with the product's code added as a
                // FIELD03 filter.
                if (sConfig._mSetup._TextTile)
                    dbh.conManager.GetData("SELECT FIELD98,FIELD99,FIELD01,FIELD02,FIELD03," + "FIELD04,FIELD05,FIELD06,FIELD08,FIELD09,FIELD13," + "FIELD15,T02F83,T02F85,T02F46,T02F96,FLDTX07 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT02') WHERE FIELD03='" + PCode + "' AND FIELD04=='I' ORDER BY FIELD03,FIELD02", ref dtMt02);
                else
                    dbh.conManager.GetData("SELECT FIELD98,FIELD99,FIELD01,FIELD02,FIELD03," + "FIELD04,FIELD05,FIELD06,FIELD08,FIELD09,FIELD13," + "FIELD15,T02F83,T02F85,T02F46,T02F96 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT02') WHERE FIELD03='" + PCode + "' AND FIELD04=='I' ORDER BY FIELD03,FIELD02", ref dtMt02);
            }

        }

        /// <summary>
        /// Mirrors OpenEnv but branches on the row count. More than one row loads the whole year.
        /// Otherwise the first row's Field01 is the product code, so the array must hold at least
        /// one row: an empty one fails at _dtRows[0].
        /// </summary>
        private void OpenEnv_V2(DataRow[] _dtRows)
        {
            if (_dtRows.Length > 1)
            {
                dbh.conManager.GetData("SELECT FIELD01,FIELD13 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT41')", ref dtMt41);
                dbh.conManager.GetData("SELECT T42FLD01,T42FLD04,T42FLD05 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT42')", ref dtMt42);
                if (sConfig._mSetup._TextTile)
                    dbh.conManager.GetData("SELECT FIELD98,FIELD99,FIELD01,FIELD02,FIELD03," + "FIELD04,FIELD05,FIELD06,FIELD08,FIELD09,FIELD13," + "FIELD15,T02F83,T02F85,T02F46,T02F96,FLDTX07 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT02') WHERE FIELD04=='I' ORDER BY FIELD03,FIELD02", ref dtMt02);
                else
                    dbh.conManager.GetData("SELECT FIELD98,FIELD99,FIELD01,FIELD02,FIELD03," + "FIELD04,FIELD05,FIELD06,FIELD08,FIELD09,FIELD13," + "FIELD15,T02F83,T02F85,T02F46,T02F96 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT02') WHERE FIELD04=='I' ORDER BY FIELD03,FIELD02", ref dtMt02);
            }
            else
            {
                string PCode = "";
                // The product code comes from the row's Field01 column and is stripped of
                // apostrophes like every other code placed in a query.
                PCode = SqlText(_dtRows[0]["Field01"].ToString());
                dbh.conManager.GetData("SELECT DISTINCT T41.FIELD01,T41.FIELD13 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT41') AS T41 LEFT JOIN ('YR" + sConfig.CurrentYear + "\\RKACCT02') AS T02 ON T41.field01=T02.field01 WHERE T02.field03='" + PCode + "'", ref dtMt41);

                dbh.conManager.GetData("SELECT DISTINCT T42.T42FLD01,T42.T42FLD04,T42.T42FLD05 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT42') AS T42 LEFT JOIN ('YR" + sConfig.CurrentYear + "\\RKACCT02') AS T02 ON T42.T42FLD01=(T02.field01+T02.field09) WHERE T02.field03='" + PCode + "'", ref dtMt42);
                if (sConfig._mSetup._TextTile)
                    dbh.conManager.GetData("SELECT FIELD98,FIELD99,FIELD01,FIELD02,FIELD03," + "FIELD04,FIELD05,FIELD06,FIELD08,FIELD09,FIELD13," + "FIELD15,T02F83,T02F85,T02F46,T02F96,FLDTX07 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT02') WHERE FIELD03='" + PCode + "' AND FIELD04=='I' ORDER BY FIELD03,FIELD02", ref dtMt02);
                else
                    dbh.conManager.GetData("SELECT FIELD98,FIELD99,FIELD01,FIELD02,FIELD03," + "FIELD04,FIELD05,FIELD06,FIELD08,FIELD09,FIELD13," + "FIELD15,T02F83,T02F85,T02F46,T02F96 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT02') WHERE FIELD03='" + PCode + "' AND FIELD04=='I' ORDER BY FIELD03,FIELD02", ref dtMt02);
            }
        }

        /// <summary>
        /// Null dates default to the current year's start and end. The method runs its own two
        /// queries and does not touch the tables loaded by the constructor. Opening figures come
        /// from the first RKACPMB2 row for the code, and movements come from RKACCT02 rows dated up
        /// to EDate.
        /// </summary>
        public void CalcOpClQty(string cPCode, DateTime? SDate, DateTime? EDate, bool lCalcAmt = false, bool lCostRate = false)
        {
            if (!SDate.HasValue)
                SDate = sConfig.CurrentYearObj._fStartDate;
            if (!EDate.HasValue)
                EDate = sConfig.CurrentYearObj._fEndDate;
            DataTable dtmb2 = new DataTable();
            DataTable dtStkTrns = new DataTable();
            // Only the first matching RKACPMB2 row is read. If none is found, the opening
            // quantities and amount stay at their ProductQty defaults.
            dbh.conManager.GetData("SELECT * FROM ('YR" + sConfig.CurrentYear + "\\RKACPMB2') WHERE MB2F01='" + SqlText(cPCode) + "'", ref dtmb2);
            // The upper bound is written with DATE(year, month, day) built from EDate. The query
            // has no lower bound, so earlier rows are dropped in the loop.
            dbh.conManager.GetData("SELECT FIELD02,FIELD05,FIELD06,FIELD21,T02F46,FIELD08 FROM ('YR" + sConfig.CurrentYear + "\\RKACCT02') WHERE FIELD03='" + SqlText(cPCode) + "' AND FIELD02 <=DATE(" + EDate.Value.Year + "," + EDate.Value.Month + "," + EDate.Value.Day + ")", ref dtStkTrns);

            ProductQty _ProdQty = new ProductQty();
            if (dtmb2.Rows.Count > 0)
            {
                _ProdQty.nOpQ1 = Convert.ToDecimal(dtmb2.Rows[0]["MB2F80"]);
                _ProdQty.nOpAM = Convert.ToDecimal(dtmb2.Rows[0]["MB2F81"]);
                _ProdQty.nOpQ2 = Convert.ToDecimal(dtmb2.Rows[0]["MB2F82"]);
            }
            foreach (DataRow dt in dtStkTrns.Rows)
            {
                // Rows dated before the year start are skipped entirely. Rows before SDate move
                // the opening quantities, and the remaining rows count as period movement.
                if (!(Convert.ToDateTime(dt["FIELD02"]) < sConfig.CurrentYearObj._fStartDate))
                {
                    if (Convert.ToDateTime(dt["FIELD02"]) < SDate)
                    {
                        // Rows with FIELD05 "C" add to the quantity, and every other value
                        // subtracts. Example: opening 10, then a "C" row of 5 and another row of 2
                        // before SDate, gives an opening of 13.
                        if (Convert.ToString(dt["FIELD05"]) == "C")
                        {
                            _ProdQty.nOpQ1 += Convert.ToDecimal(dt["FIELD06"]);
                            _ProdQty.nOpQ2 += Convert.ToDecimal(dt["FIELD21"]);
                        }
                        else
                        {
                            _ProdQty.nOpQ1 -= Convert.ToDecimal(dt["FIELD06"]);
                            _ProdQty.nOpQ2 -= Convert.ToDecimal(dt["FIELD21"]);
                        }
                    }
                    else
                    {
                        if (Convert.ToString(dt["FIELD05"]) == "C")
                        {
                            _ProdQty.nCRQ1 += Convert.ToDecimal(dt["FIELD06"]);
                            _ProdQty.nCrQ2 += Convert.ToDecimal(dt["FIELD21"]);
                            // With lCostRate set, the amount is taken from T02F46; otherwise it is
                            // taken from FIELD08.
                            _ProdQty.nCrAM += (lCostRate ? Convert.ToDecimal(dt["T02F46"]) : Convert.ToDecimal(dt["FIELD08"]));
                        }
                        else
                        {
                            _ProdQty.nDbQ1 += Convert.ToDecimal(dt["FIELD06"]);
                            _ProdQty.nDbQ2 += Convert.ToDecimal(dt["FIELD21"]);
                            _ProdQty.nDbAM += (lCostRate ? Convert.ToDecimal(dt["T02F46"]) : Convert.ToDecimal(dt["FIELD08"]));
                        }
                    }
                }
            }
            // Closing = opening + in − out. Continuing the example, with 4 in and 6 out in the
            // period: 13 + 4 − 6 = 11.
            _ProdQty.nClQ1 = (_ProdQty.nOpQ1 + _ProdQty.nCRQ1) - _ProdQty.nDbQ1;
            _ProdQty.nClQ2 = (_ProdQty.nOpQ2 + _ProdQty.nCrQ2) - _ProdQty.nDbQ2;
        }

        /// <summary>
        /// IsStopSync is passed by ref, so each check reads the caller's variable. Setting it stops
        /// the loop before the next product, and products already done keep their ClAmt.
        /// </summary>
        public void CalcClStock(ref bool IsStopSync)
        {
            try
            {
                // Keys are enumerated and each value looked up. Only properties of the values
                // change, so the dictionary itself is never modified while it is being enumerated.
                foreach (var item in _products.Select(R => R.Key))
                {
                    if (IsStopSync)
                    {
                        break;
                    }
                    string PCode = item;
                    ProductData _prd = _products[PCode];
                    // Opening rate = opening amount / opening quantity. For example, 500 / 20
                    // gives 25. With a zero quantity, OpRate keeps whatever value it already had.
                    if (Math.Abs(_prd.MB2F80) > 0)
                        _prd.OpRate = _prd.MB2F81 / _prd.MB2F80;

                    // Unless the setup method is "N", only products whose FIELD58 is "Y" use the
                    // setup method, and all others are valued as "AMT". With setup "N", every
                    // product gets "N", which falls to the default case and leaves ClAmt
                    // unchanged.
                    if (sConfig._mSetup._CLSTKMETH != "N" && _prd.FIELD58 != "Y")
                        _prd.ClMethod = "AMT";
                    else
                        _prd.ClMethod = sConfig._mSetup._CLSTKMETH;

                    // Products with _TREADGOOD false are valued at zero, whatever their method.
                    if (!_prd._TREADGOOD)
                        _prd.ClAmt = 0;
                    else
                    {
                        switch (_prd.ClMethod)
                        {
                            case "AMT":
                                // Running amount up to the year end.
                                _prd.ClAmt = CalcStockAmt(sConfig.CurrentYearObj._fEndDate.Value, _prd);
                                break;
                            case "S":
                                // Standard rate: quantity × M29F13, rounded to two places. For
                                // example, 12 × 7.5 = 90.00.
                                _prd.ClAmt = Math.Round(_prd.ClStock * _prd.M29F13, 2);
                                break;
                            case "A":
                                // Passing null as the average date makes CalcStockAvg seed its
                                // totals with the opening quantity and amount. The quantity valued
                                // is MB2F98.
                                _prd.ClAmt = CalcStockAvg(sConfig.CurrentYearObj._fEndDate.Value, null, _prd.MB2F98, _prd);
                                break;
                            case "F":
                                _prd.ClAmt = CalcStockfifo(sConfig.CurrentYearObj._fEndDate.Value, _prd.MB2F98, _prd);
                                break;
                            case "X":
                                _prd.ClAmt = CalcStockfixed(sConfig.CurrentYearObj._fEndDate.Value, _prd.MB2F98, _prd);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole loop and only the stack trace is logged. Products
                // after the failing one keep their earlier ClAmt.
                GlobalClass.WriteLog(" Product Cost Calculation Error " + ex.StackTrace, LogType.Error, sConfig.CompanyPath);
            }
        }

        public void CalcClStock_V2(ref bool IsStopSync)
        {
            try
            {
                // These locals are reset and reparsed for every row.
                decimal M29F13, MB2F80, MB2F81, MB2F98;
                M29F13 = MB2F80 = MB2F81 = MB2F98 = 0;
                bool _TREADGOOD = true;
                foreach (DataRow _dr in _dtRows)
                {
                    if (IsStopSync)
                    {
                        break;
                    }                   
                   
                    M29F13 = 0;
                    // TryParse leaves 0 when the text does not parse. DBNull gives "" through
                    // ToString, so an empty cell counts as 0. Parsing uses the current culture.
                    decimal.TryParse(_dr["M29F13"].ToString(),out M29F13);
                    MB2F80 = 0;
                    decimal.TryParse(_dr["Field80"].ToString(), out MB2F80);
                    MB2F81 = 0;
                    decimal.TryParse(_dr["Field81"].ToString(), out MB2F81);
                    MB2F98 = 0;
                    decimal.TryParse(_dr["Field98"].ToString(), out MB2F98);
                    _TREADGOOD = true;
                    // M21F30 "N" (after trimming) excludes a product only when the setup-level
                    // _TREADGOOD flag is on. With the flag off, every row is valued.
                    if (sConfig._mSetup._TREADGOOD && _dr["M21F30"].ToString().Trim() == "N") { _TREADGOOD = false; }
                    // A fresh ProductData is built per row instead of coming from a dictionary, so
                    // OpRate starts from ProductData's own default and is only set by the division
                    // below.
                    ProductData _prd = new ProductData()
                    {
                        _TREADGOOD = _TREADGOOD,
                        FIELD01 = Convert.ToString(_dr["FIELD01"]),
                        FIELD58 = Convert.ToString(_dr["FIELD58"]),
                        M29F13 = M29F13,
                        MB2F80 = MB2F80,
                        MB2F81 = MB2F81,
                        MB2F98 = MB2F98,
                        // Field98 is the closing quantity the other methods value; the standard
                        // rate values the same quantity.
                        ClStock = MB2F98
                    };
                    if (Math.Abs(_prd.MB2F80) > 0)
                        _prd.OpRate = _prd.MB2F81 / _prd.MB2F80;

                    // Same method rule as CalcClStock: only FIELD58 "Y" products follow a non-"N"
                    // setup method.
                    if (sConfig._mSetup._CLSTKMETH != "N" && _prd.FIELD58 != "Y")
                        _prd.ClMethod = "AMT";
                    else
                        _prd.ClMethod = sConfig._mSetup._CLSTKMETH;

                    if (!_prd._TREADGOOD)
                    {
                        _prd.ClAmt = 0;
                        // The rows belong to the caller's DataTable, so writing Field99 puts the
                        // result straight into that table. Rows with no matching method case keep
                        // their existing Field99.
                        _dr["Field99"] = 0;
                    }
                    else
                    {
                        switch (_prd.ClMethod)
                        {
                            case "AMT":
                                _dr["Field99"] = CalcStockAmt(sConfig.CurrentYearObj._fEndDate.Value, _prd);
                                break;
                            case "S":
                                // The decimal is boxed into the row's Field99 column, so that
                                // column's type must accept a decimal.
                                _dr["Field99"] = Math.Round(_prd.ClStock * _prd.M29F13, 2);
                                break;
                            case "A":
                                _dr["Field99"] = CalcStockAvg(sConfig.CurrentYearObj._fEndDate.Value, null, _prd.MB2F98, _prd);
                                break;
                            case "F":
                                _dr["Field99"] = CalcStockfifo(sConfig.CurrentYearObj._fEndDate.Value, _prd.MB2F98, _prd);
                                break;
                            case "X":
                                _dr["Field99"] = CalcStockfixed(sConfig.CurrentYearObj._fEndDate.Value, _prd.MB2F98, _prd);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(" Product Cost Calculation Error " + ex.StackTrace, LogType.Error, sConfig.CompanyPath);
            }
        }

        /// <summary>
        /// Values a given closing quantity with the setup method, using the same FIELD58 override
        /// as the public loops. Any exception returns 0 instead of propagating.
        /// </summary>
        private decimal CalcClStock(ProductData _prd, decimal nClQty)
        {
            try
            {
                decimal result = 0;
                string CalcMethod = sConfig._mSetup._CLSTKMETH;
                bool ld = true;
                DateTime dTemp = sConfig.CurrentYearObj._fEndDate.Value;
                decimal nCurrRate = 0;

                if (sConfig._mSetup._CLSTKMETH != "N" && _prd.FIELD58 != "Y")
                    CalcMethod = "AMT";

                // Same opening-rate division as OpRate, kept in a local. It stays 0 when the
                // opening quantity is zero.
                if (Math.Abs(_prd.MB2F80) > 0)
                    nCurrRate = _prd.MB2F81 / _prd.MB2F80;

                // Matches only when the year end is the day before the year start. The opening
                // amount is then used directly, or for "F" the opening rate × quantity, and ld is
                // cleared.
                if (dTemp == sConfig.CurrentYearObj._fStartDate.Value.AddDays(-1))
                {
                    result = _prd.MB2F81;

                    if (CalcMethod == "F")
                        result = nCurrRate * nClQty;

                    ld = false;
                }

                // ld ends up true either when the date check failed or when the quantity is zero.
                // Example: date match with quantity 5 keeps the opening result, but date match
                // with quantity 0 goes on to the switch.
                if (!ld)
                {
                    ld = nClQty == 0;
                }
                // When the opening result is kept, method "N" still forces zero. Every other path
                // recomputes through the switch, where "N" has no case and leaves result
                // unchanged.
                if (!ld)
                {
                    if (CalcMethod == "N")
                        result = 0;
                }
                else
                {
                    switch (CalcMethod)
                    {
                        case "AMT":
                            result = CalcStockAmt(dTemp, _prd);
                            break;
                        case "S":
                            result = nClQty * _prd.M29F13;
                            break;
                        case "A":
                            result = CalcStockAvg(dTemp, null, nClQty, _prd);
                            break;
                        case "F":
                            result = CalcStockfifo(dTemp, nClQty, _prd);
                            break;
                        case "X":
                            result = CalcStockfixed(dTemp, nClQty, _prd);
                            break;
                    }
                }
                // Rounding is applied here to every branch, including the standard-rate product at
                // 326, which is not rounded itself.
                return Math.Round(result, 2);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Starts from opQty and applies the product's movements from the year start through
        /// dStkDate, which must have a value. Rows are grouped by FIELD05 and FIELD06 summed per
        /// group. The "C" group adds, "D" subtracts, and other codes are ignored. Example: 10
        /// opening, C total 8, D total 3 gives 15.
        /// </summary>
        private decimal CalcClQuantity(DateTime? dStkDate, decimal opQty, ProductData _prd)
        {
            decimal result = 0;
            result = opQty;
            // The OrderBy chain only orders the groups, and since the groups are summed the order
            // does not change the result.
            var _lstQty = dtMt02.AsEnumerable().Where(m => m.Field<string>("FIELD03") == _prd.FIELD01 && m.Field<DateTime>("FIELD02") >= sConfig.CurrentYearObj._fStartDate && m.Field<DateTime>("FIELD02") <= dStkDate.Value)
                                .GroupBy(m => new { FIELD05 = m.Field<string>("FIELD05") })
                                .OrderBy(g => g.First()["FIELD03"])
                                .ThenBy(g => g.First()["FIELD02"])
                                .ThenBy(g => g.First()["T02F83"])
                                .Select(g => new { FIELD05 = g.First()["FIELD05"], FIELD06 = g.Sum(y => y.Field<decimal>("FIELD06")) }).ToList();
            if (_lstQty != null)
            {
                foreach (var item in _lstQty)
                {
                    if (Convert.ToString(item.FIELD05) == "C")
                    {
                        result += item.FIELD06;
                    }
                    else if (Convert.ToString(item.FIELD05) == "D")
                    {
                        result -= item.FIELD06;
                    }
                }
            }
            _lstQty = null;
            return result;
        }

        /// <summary>
        /// Running amount: starts from the opening amount MB2F81, adds FIELD08 for "C" rows and
        /// subtracts it for all others, over the product's rows up to the year end from sConfig.
        /// Example: 1000 + 300 − 120 = 1180.
        /// </summary>
        private decimal CalcStockAmt(DateTime? SDate, ProductData _prd)
        {
            decimal result = _prd.MB2F81;
            DataRow[] trns = dtMt02.AsEnumerable().Where(r => r.Field<string>("FIELD03") == _prd.FIELD01 && r.Field<DateTime>("FIELD02") <= sConfig.CurrentYearObj._fEndDate.Value)
                                .OrderBy(r => r["FIELD03"]).ThenBy(r => r["FIELD02"]).ThenBy(r => r["T02F83"]).ToArray();

            if (trns != null)
            {
                foreach (DataRow drt02 in trns)
                {
                    result += Convert.ToDecimal(drt02["FIELD08"]) * ((drt02["FIELD05"].ToString() == "C") ? 1 : -1);
                }
            }
            return result;
        }

        /// <summary>
        /// Weighted average rate times nClQty, which must have a value. A null dAvgDate seeds the
        /// totals with the opening quantity and amount. A given date starts them at zero. Only "C"
        /// rows dated strictly before StartDate count.
        /// </summary>
        private decimal CalcStockAvg(DateTime? StartDate, DateTime? dAvgDate, decimal? nClQty, ProductData _prd)
        {
            decimal qaty = 0, amt = 0, SRQaty = 0, SRamt = 0, amtRate = 0;
            DateTime dTemp;
            bool isData = false, IsSR = false;
            if (!dAvgDate.HasValue)
            {
                dTemp = StartDate.Value;
                qaty = _prd.MB2F80;
                amt = _prd.MB2F81;
            }
            else
            {
                dTemp = dAvgDate.Value;
            }
            // The opening figures alone count as data only when both the amount and the quantity
            // are non-zero.
            isData = (amt != 0 && qaty != 0);
            DataRow[] drs = dtMt02.AsEnumerable().Where(r => r.Field<string>("FIELD03") == _prd.FIELD01 && r.Field<DateTime>("FIELD02") < StartDate)
                                .OrderBy(r => r["FIELD03"]).ThenBy(r => r["FIELD02"]).ThenBy(r => r["T02F83"]).ToArray();
            if (drs != null && drs.Length > 0)
            {
                foreach (DataRow drT02 in drs)
                {
                    DateTime dtrDate = Convert.ToDateTime(drT02["FIELD02"]);
                    // Only "C" rows passing the SearchIn check on "PP,IN,IJ,SR,VB" are considered.
                    // "SR" rows go into separate totals that are used only as the last fallback
                    // below.
                    if (dtrDate <= StartDate && Convert.ToString(drT02["FIELD05"]) == "C" && Convert.ToString(drT02["FIELD99"]).SearchIn("PP,IN,IJ,SR,VB"))
                    {
                        if (Convert.ToString(drT02["FIELD99"]) == "SR")
                        {
                            SRQaty += Convert.ToDecimal(drT02["FIELD06"]);
                            SRamt += Convert.ToDecimal(drT02["FIELD08"]);
                            IsSR = true;
                            
                        }
                        else
                        {
                            if (Convert.ToString(drT02["FIELD99"]) == "PP")
                            {
                                isData = true;
                                qaty += Convert.ToDecimal(drT02["FIELD06"]);
                                amt += Convert.ToDecimal(drT02["FIELD08"]);
                                // For "PP" rows the first dtMt41 row with the same FIELD01 is
                                // looked up. Its extra cost from CalcCostRate is added to the
                                // amount only when that row exists and has a non-empty FIELD13.
                                DataRow drt41 = dtMt41.AsEnumerable().Where(r => r.Field<string>("FIELD01") == drT02["FIELD01"].ToString()).FirstOrDefault();
                                if (drt41 != null && !string.IsNullOrEmpty(drt41["FIELD13"].ToString()))
                                    amt += CalcCostRate(drT02, drt41);
                            }
                            if (Convert.ToString(drT02["FIELD99"]).SearchIn("IN,IJ,VB"))
                            {
                                isData = true;
                                qaty += Convert.ToDecimal(drT02["FIELD06"]);
                                amt += Convert.ToDecimal(drT02["FIELD08"]);
                            }
                            
                        }
                    }
                }
            }
            // Rate = amount / quantity, or 0 on a zero quantity. Example: 10 units worth 200 plus
            // a "PP" row of 5 units for 150 with 10 extra cost gives 360 / 15 = 24, and 12 closing
            // units give 288.00.
            if (isData)
            {
                if (Math.Abs(qaty) > 0)
                    amtRate = amt / qaty; 
                else
                    amtRate = 0;
                dAvgDate = dTemp;
            }
            else
            {
                // With no usable rows, the opening rate is used when both opening figures are
                // non-zero. Otherwise the "SR" average is used, and failing that the rate stays 0.
                if (_prd.MB2F81 != 0 && _prd.MB2F80 != 0)
                {
                    amtRate = _prd.OpRate;
                    dAvgDate = dTemp;
                }
                else
                {
                    if (IsSR && Math.Abs(SRQaty)>0)
                        amtRate = SRamt / SRQaty;
                }
            }
            return Math.Round(nClQty.Value * amtRate, 2);
        }

        /// <summary>
        /// Returns an extra cost amount for one transaction, or 0. A blank FIELD13 in the header
        /// row gives 0. T02F96 "G" gives T02F46 − FIELD08, for example 1150 − 1000 = 150.
        /// </summary>
        private decimal CalcCostRate(DataRow drt02, DataRow drt41)
        {
            decimal result = 0;
            if (string.IsNullOrEmpty(drt41["FIELD13"].ToString()))
                return 0;
            if (Convert.ToString(drt02["T02F96"]) == "G")
                result = Convert.ToDecimal(drt02["T02F46"]) - Convert.ToDecimal(drt02["FIELD08"]);
            else
            {
                // A blank T02F85 is treated as "6". Only values containing "7" or "Y" look up
                // dtMt42, and any other value returns 0.
                string CalcMethod = Convert.ToString(drt02["T02F85"]) == "" ? "6" : Convert.ToString(drt02["T02F85"]);
                if (CalcMethod.Contains("7") || CalcMethod.Contains("Y"))
                {
                    DataRow drt42 = dtMt42.AsEnumerable().Where(r => r.Field<string>("T42FLD01") == ExtensionMethods.ConverttoString(drt02["FIELD01"]) + ExtensionMethods.ConverttoString(drt02["FIELD09"])).FirstOrDefault();
                    // Adds T42FLD04 and T42FLD05 of the first row keyed by FIELD01 followed by
                    // FIELD09. With no matching row the cost is 0.
                    result = drt42 != null ? Convert.ToDecimal(drt42["T42FLD04"]) + Convert.ToDecimal(drt42["T42FLD05"]) : 0;
                }
            }
            return result;
        }

        /// <summary>
        /// FIFO valuation of nClQty, which must have a value. Qualifying receipt rows from the year
        /// start are taken newest first (date, then T02F83, descending). Each row covers part of
        /// the remaining balance at its own rate until the balance is used up.
        /// </summary>
        private decimal CalcStockfifo(DateTime? SDate, decimal? nClQty, ProductData _prd)
        {
            decimal result = 0, sdata = 0, amtRate = 0, balQty = 0, trnsSRamt = 0;
            bool ldata = false, isSRData = false;
            balQty = nClQty.Value;
            DataRow[] trns = dtMt02.AsEnumerable().Where(r => r.Field<string>("FIELD03") == _prd.FIELD01 && r.Field<DateTime>("FIELD02") >= sConfig.CurrentYearObj._fStartDate
                                                                                                          && r.Field<string>("FIELD05") == "C" && r.Field<string>("FIELD04") == "I" && r.Field<string>("FIELD99").SearchIn("PP,IN,IJ,V1,V2,V3,V4,V5,VB,N5,TI"))
                                .OrderByDescending(r => r["FIELD03"]).ThenByDescending(r => r["FIELD02"]).ThenByDescending(r => r["T02F83"]).ToArray();
            for (int i = 0; i < trns.Length; i++)
            {
                DataRow drt02 = trns[i];
                DataRow drt41 = dtMt41.AsEnumerable().Where(r => r.Field<string>("FIELD01") == drt02["FIELD01"].ToString()).FirstOrDefault();

                // ldata is set for every candidate row. Rows whose FIELD99 matches neither branch
                // below, such as "TI", only set this flag and consume no quantity.
                ldata = true;
                // The rate is T02F46 / FIELD06, or FLDTX07 when FIELD98 is TI or TB. This branch
                // reads drt41["FIELD13"], so it expects a matching dtMt41 row.
                if (Convert.ToString(drt02["FIELD99"]).SearchIn("PP,V1,V2,V3,V4,V5,VB"))
                {
                    trnsSRamt = Convert.ToDecimal(drt02["FIELD06"]);
                    if (!isSRData || (Convert.ToString(drt02["FIELD15"]) != "I"))
                        sdata = Convert.ToDecimal(drt02["FIELD06"]) > balQty ? balQty : Convert.ToDecimal(drt02["FIELD06"]);
                    if (Convert.ToDecimal(drt02["FIELD06"]) != 0)
                    {
                        if (Convert.ToString(drt02["FIELD98"]).SearchIn("TI,TB"))
                        {
                            amtRate = Convert.ToDecimal(drt02["FLDTX07"]);
                        }
                        else
                        {
                            amtRate = Convert.ToDecimal(drt02["T02F46"]) / Convert.ToDecimal(drt02["FIELD06"]);
                        }
                    }

                    if (Convert.ToDecimal(drt02["FIELD06"]) != 0 || !string.IsNullOrEmpty(drt41["FIELD13"].ToString()))
                    {
                        if (Convert.ToString(drt02["T02F96"]) == "G")
                        {
                            if (Convert.ToString(drt02["FIELD98"]).SearchIn("TI,TB"))
                            {
                                amtRate = Convert.ToDecimal(drt02["FLDTX07"]);
                            }
                            else if (Convert.ToDecimal(drt02["FIELD06"]) != 0)
                            {
                                amtRate = Convert.ToDecimal(drt02["T02F46"]) / Convert.ToDecimal(drt02["FIELD06"]);
                            }
                        }
                        else if (Convert.ToDecimal(drt02["FIELD06"]) != 0)
                        {
                            // Outside the "G" case, the extra cost from CalcCostRate is spread per
                            // unit and added to the rate.
                            amtRate = amtRate + (CalcCostRate(drt02, drt41) / Convert.ToDecimal(drt02["FIELD06"]));
                        }
                    }
                    // The balance drops by the row's full FIELD06, even when only part of the row
                    // was used. A negative balance still ends the loop at the check below.
                    result += sdata * amtRate;
                    balQty = balQty - trnsSRamt;
                    if (balQty <= 0)
                        break;
                }
                // Rows in this group are valued at FIELD08 / FIELD06 per unit. Example: closing
                // 12, a "PP" row of 8 at 100 gives 800 with 4 left, then an "IN" row of 10 for 900
                // gives 4 × 90 = 360, for 1160 in total.
                if (Convert.ToString(drt02["FIELD99"]).SearchIn("IN,IJ,N5"))
                {
                    sdata = Convert.ToDecimal(drt02["FIELD06"]) > balQty ? balQty : Convert.ToDecimal(drt02["FIELD06"]);
                    if (Convert.ToDecimal(drt02["FIELD06"]) != 0)
                    {
                        result += (sdata * Convert.ToDecimal(drt02["FIELD08"])) / Convert.ToDecimal(drt02["FIELD06"]);
                    }
                    balQty = balQty - sdata;
                    if (balQty <= 0)
                        break;
                }

            }
            // Any balance above the opening quantity MB2F80 is valued from "SR" rows dated on or
            // after SDate. The rest is left for the opening rate. Example: balance 15 with opening
            // quantity 10 gives 5 to value from "SR" rows, and 10 left over.
            if (balQty > 0 && balQty > _prd.MB2F80)
            {
                decimal trsQty = 0;
                trsQty = balQty - _prd.MB2F80;
                balQty = balQty - trsQty;
                amtRate = 0;
                // These "SR" rows keep dtMt02's load order, which is oldest first.
                trns = dtMt02.AsEnumerable().Where(r => r.Field<string>("FIELD03") == _prd.FIELD01 && r.Field<DateTime>("FIELD02") >= SDate.Value && r.Field<string>("FIELD99") == "SR")
                               .ToArray();
                for (int i = 0; i < trns.Length; i++)
                {
                    DataRow sdrt02 = trns[i];
                    DataRow sdrt41 = dtMt41.AsEnumerable().Where(r => r.Field<string>("FIELD01") == sdrt02["FIELD01"].ToString()).FirstOrDefault();

                    sdata = Convert.ToDecimal(sdrt02["FIELD06"]) > trsQty ? trsQty : Convert.ToDecimal(sdrt02["FIELD06"]);
                    if (Convert.ToDecimal(sdrt02["FIELD06"]) != 0)
                    {
                        amtRate = Convert.ToDecimal(sdrt02["FIELD08"]) / Convert.ToDecimal(sdrt02["FIELD06"]);
                    }
                    if (Convert.ToDecimal(sdrt02["FIELD06"]) != 0 || !string.IsNullOrEmpty(sdrt41["FIELD13"].ToString()))
                    {
                        if (Convert.ToString(sdrt02["T02F96"]) == "G")
                        {
                            // With T02F96 "G", the per-unit rate is replaced by T02F46 / FIELD06.
                            // Otherwise the per-unit extra cost is added to the FIELD08-based
                            // rate.
                            amtRate = Convert.ToDecimal(sdrt02["T02F46"]) / Convert.ToDecimal(sdrt02["FIELD06"]);
                        }
                        else
                        {
                            amtRate = amtRate + (CalcCostRate(sdrt02, sdrt41) / Convert.ToDecimal(sdrt02["FIELD06"]));
                        }
                    }
                    result += (sdata * amtRate);
                    trsQty = trsQty - Convert.ToDecimal(sdrt02["FIELD06"]);
                    if (trsQty <= 0)
                        break;
                }
                // Any excess the "SR" rows could not cover goes back into the balance, to be
                // valued at the opening rate.
                if (trsQty > 0) balQty = balQty + trsQty;
            }
            // The remaining balance is valued at OpRate, but only when the opening quantity is
            // non-zero.
            if (balQty > 0 && Math.Abs(_prd.MB2F80) >0)
            {
                result += balQty * _prd.OpRate;
            }
            // When no candidate row was found and nothing has been valued, the whole quantity is
            // valued at OpRate.
            if (result == 0 && !ldata)
            {
                result = nClQty.Value * _prd.OpRate;
            }
            result = Math.Round(result, 2);
            return result;
        }

        /// <summary>
        /// Fixed-rate valuation: nClQty × the per-unit rate of the earliest qualifying receipt from
        /// the year start, taken in dtMt02's load order. The scan stops at the first "PP", "IN",
        /// "IJ", "N5" or "VB" row with a non-zero quantity.
        /// </summary>
        private decimal CalcStockfixed(DateTime? SDate, decimal? nClQty, ProductData _prd)
        {
            decimal sramt = 0, pramt = 0;
            bool SRFnd = false, PRFnd = false;
            DataRow[] trns = dtMt02.AsEnumerable().Where(r => r.Field<string>("FIELD03") == _prd.FIELD01 && r.Field<DateTime>("FIELD02") >= sConfig.CurrentYearObj._fStartDate)
                               .ToArray();
            for (int i = 0; i < trns.Length; i++)
            {
                DataRow drt02 = trns[i];
                DataRow drt41 = dtMt41.AsEnumerable().Where(r => r.Field<string>("FIELD01") == drt02["FIELD01"].ToString()).FirstOrDefault();

                if (Convert.ToString(drt02["FIELD05"]) == "C" && Convert.ToString(drt02["FIELD04"]) == "I" && Convert.ToString(drt02["FIELD99"]).SearchIn("PP,IN,IJ,SR,VB,N5"))
                {
                    // Only the first "SR" row's per-unit rate is kept, including any extra cost,
                    // as a fallback. A zero quantity gives a rate of 0.
                    if (Convert.ToString(drt02["FIELD99"]) == "SR" && !SRFnd)
                    {
                        SRFnd = true;
                        sramt = Convert.ToDecimal(drt02["FIELD08"]);
                        if (!string.IsNullOrEmpty(drt41["FIELD13"].ToString()))
                        {
                            sramt += CalcCostRate(drt02, drt41);
                        }
                        if (Convert.ToDecimal(drt02["FIELD06"]) != 0)
                            sramt = sramt / Convert.ToDecimal(drt02["FIELD06"]);
                        else
                            sramt = 0;
                    }
                    // A "PP" rate includes CalcCostRate's extra cost. Example: 20 units for 400
                    // plus 40 extra gives 22, so 15 closing units come to 330.00.
                    if (Convert.ToString(drt02["FIELD99"]) == "PP" && Convert.ToDecimal(drt02["FIELD06"]) != 0)
                    {
                        PRFnd = true;
                        pramt = Convert.ToDecimal(drt02["FIELD08"]);
                        if (!string.IsNullOrEmpty(drt41["FIELD13"].ToString()))
                        {
                            pramt += CalcCostRate(drt02, drt41);
                        }
                        pramt = pramt / Convert.ToDecimal(drt02["FIELD06"]);
                        break;
                    }
                    else if (Convert.ToString(drt02["FIELD99"]).SearchIn("IN,IJ,N5,VB") && Convert.ToDecimal(drt02["FIELD06"]) != 0)
                    {
                        PRFnd = true;
                        pramt = Convert.ToDecimal(drt02["FIELD08"]) / Convert.ToDecimal(drt02["FIELD06"]);
                        break;
                    }
                }
            }
            // Without a receipt rate, non-zero opening figures take precedence and give OpRate.
            // The "SR" rate is used only when they are zero, and with neither the rate stays 0.
            if (!PRFnd && _prd.MB2F80 != 0 && _prd.MB2F81 != 0)
            {
                pramt = _prd.OpRate;
            }
            else if (SRFnd && !PRFnd)
            {
                pramt = sramt;
            }
            return Math.Round(nClQty.Value * pramt, 2);
        }
    }
}
