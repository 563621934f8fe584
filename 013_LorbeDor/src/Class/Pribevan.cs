/*
 * Builds stock and costing tables for finished products from their production-process recipes,
 * using per-year tables whose names are formed from CurrentYear. FetchLastProductProcess supplies
 * a product's most recent recipe: the finished quantity per batch and the raw materials the batch
 * consumes. GetNonOptionOrderQty supplies pending order quantities per product, and the public
 * methods combine both with raw-material stock balances. The two stock methods subtract pending
 * demand from each material's stock and report how many units the scarcest material still allows.
 * VerifyOrderQty charges one order's lines against the stock left after other orders to list
 * material shortages, and CostCalculation prices products from their recipe material costs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace LorbeDor.Class
{
    /// <summary>
    /// Instances keep no state beyond the handler and the year, so each public method builds its
    /// own tables from fresh queries and the methods can be called in any order.
    /// </summary>
    public class Pribevan
    {
        /// <summary>
        /// Shared handler: its conManager runs every query, and its dbPath locates the IMAGE folder
        /// and is passed to the error logger.
        /// </summary>
        private DbHandler dbh;
        /// <summary>
        /// Inserted after YR in every table name, so it selects which year's set of tables is read;
        /// it goes into the SQL text as it is.
        /// </summary>
        private string CurrentYear = "";

        /// <summary>
        /// The handler is taken by ref but only the reference is stored, so reassigning the
        /// caller's variable afterwards does not change this instance.
        /// </summary>
        public Pribevan(ref DbHandler _dbh, string _CurrentYear)
        {
            CurrentYear = _CurrentYear;
            dbh = _dbh;
        }

        #region Functions

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. 2'x
        /// becomes 2''x; null comes back as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Looks up the product's latest process header (a row with FIELD07 'O' and FIELD08 'P')
        /// and joins that header with its input rows (FIELD07 'I', FIELD08 'R') that share the same
        /// FIELD01. Each result row gives the header's finished quantity for the batch, one
        /// material code and that material's quantity for the whole batch. With no header the
        /// returned table is empty and has no columns, which callers tolerate because they only
        /// loop over its rows.
        /// </summary>
        private DataTable FetchLastProductProcess(string ItemCode)
        {
            string Qry = "";
            DataTable DT_LastProcessDetail = new DataTable();
            DataTable DT_ProductProcessMaterial = new DataTable();

            // RECNO() is aliased and sorted descending, so TOP 1 picks the most recently stored
            // header for the item.
            Qry = string.Format("Select TOP 1 RECNO() As SRNO, FIELD01 \r\n                            FROM YR{0}//rkaccm73 \r\n                            Where FIELD07 = 'O' AND FIELD08 = 'P' AND Field04 = '{1}' \r\n                            ORDER By SRNO DESC", CurrentYear, EscapeSql(ItemCode));
            dbh.conManager.GetData(Qry, ref DT_LastProcessDetail);

            // Skipping the second query when no header exists leaves DT_ProductProcessMaterial
            // without columns.
            if (DT_LastProcessDetail.Rows.Count > 0)
            {
                // The FIELD01 of the header found above links it to its input rows; a header with
                // no input rows gives an empty result.
                Qry = string.Format("SELECT M73M.FIELD05 AS FinishGoods,  M73.Field04 AS MaterialCode,  M73.FIELD05 AS MaterialUsed\r\n                     FROM YR{0}//rkaccm73 AS M73M\r\n                     INNER JOIN YR{0}//rkaccm73 AS M73 on M73.FIELD01 = M73M.FIELD01 AND M73.FIELD07 = 'I' AND M73.FIELD08 = 'R'\r\n                     WHERE M73M.FIELD07 = 'O' AND M73M.FIELD08 = 'P' AND M73M.Field01 = '{1}'", CurrentYear, DT_LastProcessDetail.Rows[0]["FIELD01"].ToString());
                dbh.conManager.GetData(Qry, ref DT_ProductProcessMaterial);
            }

            return DT_ProductProcessMaterial;
        }

        /// <summary>
        /// Totals, per product, the quantity still pending on orders of type 'OS' whose FIELD75 is
        /// '0'. Each order line's FIELD06 is reduced by the FIELD06 of a line whose FIELD14 holds
        /// the order code in its first 12 characters and the line's FIELD09 from character 13 on; a
        /// line with no such match counts in full. An empty ItemCode or ExceptOrderCode drops that
        /// filter; otherwise the result is limited to one product or leaves one order out.
        /// </summary>
        private DataTable GetNonOptionOrderQty(string ExceptOrderCode = "", string ItemCode = "")
        {
            DataTable dt_OrderDetail = new DataTable();

            // Only products marked 'P' in the item master are counted, through the M21 join. {1}
            // extends the T02 join condition and {2} the WHERE clause. E.g. a line of 10 with a
            // matching line of 4 adds 6 to the product's OrderQty, and GROUP BY gives at most one
            // row per product.
            string Qry = string.Format("SELECT T02.FIELD03 AS ProductCode, SUM(IIF(IsNull(IT02.FIELD06), T02.FIELD06, (T02.FIELD06 - IT02.FIELD06))) As OrderQty\r\n                 FROM YR{0}//RKACCT41 AS T41\r\n                 INNER JOIN YR{0}//RKACCT02 AS T02 ON T02.FIELD01 = T41.FIELD01 {1}\r\n                 INNER JOIN YR{0}//RKACCM21 AS M21 ON M21.FIELD01 = T02.Field03 AND ACMF01 ='P'\r\n                 LEFT JOIN YR{0}//RKACCT02 AS IT02 ON SUBSTR(IT02.FIELD14,1,12) = T41.FIELD01 AND SUBSTR(IT02.FIELD14,13,16) = T02.Field09\r\n                 WHERE T41.FIELD99 = 'OS' AND T41.FIELD75 = '0' {2}\r\n                 GROUP BY T02.FIELD03", CurrentYear,
                                                                                                                                                                                                            (ItemCode != "" ? " AND T02.FIELD03 In ('" + EscapeSql(ItemCode) + "')" : ""),
                                                                                                                                                                                                            (ExceptOrderCode != "" ? " AND T41.FIELD01 NOT IN ('" + EscapeSql(ExceptOrderCode) + "')" : "")
                                                                                                                                                                                                            );
            dbh.conManager.GetData(Qry, ref dt_OrderDetail);

            return dt_OrderDetail;
        }

        /// <summary>
        /// Returns one row per finished product whose latest recipe uses stock-tracked materials,
        /// with Closing as the floored smallest ratio of remaining material to recipe quantity.
        /// Remaining material is the stock balance minus what all pending orders need, so demand
        /// for one product lowers the figure for every product that shares a material.
        /// IsPassAllProducts also adds products without such a recipe, with Closing left empty.
        /// IsPassZerostockProduct keeps rows whose Closing is not above zero. IsPribevan is only
        /// passed on to GetProductImageDetail, and rows come back sorted by ProductName, which
        /// carries the recipe text.
        /// </summary>
        public DataTable GenerateStockReport(bool IsPribevan, bool IsPassZerostockProduct = false, bool IsPassAllProducts = false)
        {
            string Qry = "";
            DataTable DT_Products = new DataTable();
            DataTable DT_RawMaterial = new DataTable();

            DataTable dt_OrderDetail = new DataTable();

            // One row per product and recipe material: FinishQty is the batch output and
            // MaterialQty the batch consumption; it feeds the joins further down.
            DataTable DT_ProductMaterial = new DataTable();
            DT_ProductMaterial.Columns.Add("ProductCode");
            DT_ProductMaterial.Columns.Add("FinishQty", typeof(double));
            DT_ProductMaterial.Columns.Add("MaterialCode");
            DT_ProductMaterial.Columns.Add("MaterialQty", typeof(double));

            // Lists finished products ('P'). Closing, PUM21F58 and ImageName start as placeholders
            // that are filled or replaced later.
            Qry = string.Format("SELECT  M21.FIEld01 AS ProductCode, M21.FIEld02 AS ProductName, 0 AS Closing, '' AS PUM21F58 , '' AS ImageName, M21.ACMF01 \r\n                                        FROM YR{0}/RKACCM21 M21 \r\n                                        WHERE M21.ACMF01 ='P' \r\n                                        GROUP BY M21.FIEld01, M21.FIEld02, M21.ACMF01", CurrentYear);
            dbh.conManager.GetData(Qry, ref DT_Products);

            // Raw materials ('R') with their stock balance MB2F98; the LEFT JOIN keeps materials
            // with no balance row, whose Closing is then null.
            Qry = string.Format("SELECT  M21.FIEld01 AS MaterialCode, M21.FIEld02 AS MaterialName, MB2.MB2F98 AS Closing\r\n                                        FROM YR{0}/RKACCM21 M21 \r\n                                        LEFT JOIN YR{0}/RKACPMB2 MB2 ON MB2.MB2F01 = M21.Field01 \r\n                                        WHERE M21.ACMF01 ='R' ", CurrentYear);
            dbh.conManager.GetData(Qry, ref DT_RawMaterial);

            // UsedInOrder collects pending order demand per material. The default of 0 gives every
            // existing row a value, so the first double.Parse in the loop starts from zero.
            DataColumn dc = new DataColumn("UsedInOrder", typeof(double));
            dc.DefaultValue = 0;
            DT_RawMaterial.Columns.Add(dc);

            // Fetched once for all products with no filter, then looked up per product in the
            // loop.
            dt_OrderDetail = GetNonOptionOrderQty("", "");

            DataTable DT_Product = null;
            double ProductQty = 0, OrderQty = 0;
            foreach (DataRow dr in DT_Products.Rows)
            {
                // Runs one recipe query pair per product, so the database is queried twice for
                // each product that has a process.
                DT_Product = FetchLastProductProcess(dr["ProductCode"].ToString());
                // At most one match, because the order query groups by product.
                DataRow[] drrCustomSelect = dt_OrderDetail.Select("ProductCode='" + dr["ProductCode"].ToString() + "'");

                dr["ProductName"] = dr["ProductName"].ToString().TrimEnd();

                // -1 marks that no material line has been appended yet, so the first one opens
                // with '['. It is set to 0 after each appended line and then reused to hold the
                // per-unit rate.
                ProductQty = -1;
                foreach (DataRow drRaw in DT_Product.Rows)
                {

                    DataRow DrWRM = DT_ProductMaterial.NewRow();
                    DrWRM["ProductCode"] = dr["ProductCode"].ToString();
                    DrWRM["FinishQty"] = double.Parse(drRaw["FinishGoods"].ToString());
                    DrWRM["MaterialCode"] = drRaw["MaterialCode"].ToString();
                    DrWRM["MaterialQty"] = double.Parse(drRaw["MaterialUsed"].ToString());
                    DT_ProductMaterial.Rows.Add(DrWRM);


                    // Only materials present in DT_RawMaterial, i.e. marked 'R', are listed in the
                    // name and charged with demand. Other recipe inputs are still recorded in
                    // DT_ProductMaterial, but the join further down drops them.
                    foreach (DataRow drWIP in DT_RawMaterial.Select("MaterialCode='" + drRaw["MaterialCode"].ToString() + "'"))
                    {

                        // Each material adds a new line such as '[Name 2.00 Qty,' and then ' Name
                        // 3.50 Qty,', showing the batch quantity, not the per-unit one.
                        dr["ProductName"] += Environment.NewLine + (ProductQty == -1 ? "[" : " ") + drWIP["MaterialName"].ToString().Trim() + " " + string.Format("{0:N2}", Convert.ToDecimal(drRaw["MaterialUsed"].ToString())) + " Qty,";
                        ProductQty = 0;


                        // Demand is added only when the product has pending orders.
                        if (drrCustomSelect.Count() > 0)
                        {
                            OrderQty = 0;
                            // Per-unit use times pending quantity: a batch of 5 units using 20 of
                            // a material, with 10 units on order, adds 20/5 × 10 = 40 to that
                            // material's UsedInOrder. A FinishGoods of 0 makes the rate infinite
                            // or NaN.
                            ProductQty = double.Parse(drRaw["MaterialUsed"].ToString()) / double.Parse(drRaw["FinishGoods"].ToString());
                            OrderQty = double.Parse(drrCustomSelect[0]["OrderQty"].ToString()) * ProductQty;
                            drWIP["UsedInOrder"] = double.Parse(drWIP["UsedInOrder"].ToString()) + OrderQty;
                        }
                    }
                }

                // Replaces the trailing comma with ' ]' to close the bracket; names without
                // material lines end without a comma and are left alone.
                if (dr["ProductName"].ToString().EndsWith(","))
                {
                    dr["ProductName"] = dr["ProductName"].ToString().Substring(0, dr["ProductName"].ToString().Length - 1) + " ]";
                }
            }


            // The expression column must be added after the loop. MaterialClosing = Closing -
            // UsedInOrder; a material with no stock-balance row has no Closing and counts as 0.
            DT_RawMaterial.AcceptChanges();
            DataColumn DcMaterial = new DataColumn("MaterialClosing", typeof(double), "IsNull(Closing, 0)-UsedInOrder");
            DT_RawMaterial.Columns.Add(DcMaterial);

            // Used here only for its GetProductImageDetail lookup.
            M21OtherDetail clsM21Other = new M21OtherDetail(ref dbh, CurrentYear, false);

            // Stored image paths that begin with this folder plus a backslash are cut down to a
            // name relative to the folder.
            string ImgPath = System.IO.Path.Combine(dbh.dbPath, "IMAGE");
            // The projection below reads the Image column by name, so it is there also when the
            // IMAGE folder is missing; it then stays empty.
            DT_Products.Columns.Add("Image", typeof(byte[]));
            // Without the folder, PUM21F58 and ImageName keep their empty placeholders.
            if (System.IO.Directory.Exists(ImgPath))
            {
                // An empty code asks for the image details of all products, which are then matched
                // per product by FIELD01.
                DataTable DT_Image = clsM21Other.GetProductImageDetail(IsPribevan, "");
                foreach (DataRow dr in DT_Products.Rows)
                {
                    dr["ProductName"] = dr["ProductName"].ToString().TrimEnd();

                    foreach (DataRow drImage in DT_Image.Select("FIELD01='" + dr["ProductCode"].ToString() + "'"))
                    {
                        // An error on one image row is logged and the loop goes on with the next
                        // row, so a bad path does not stop the report.
                        try
                        {
                            dr["PUM21F58"] = drImage["PUM21F58"].ToString();
                            // ImageName is set only when the file exists under ImgPath. The stored
                            // path loses its 'ImgPath\' prefix first, so both full and relative
                            // paths resolve.
                            if (drImage["Field08"].ToString() != "" && System.IO.File.Exists(System.IO.Path.Combine(ImgPath, drImage["Field08"].ToString().Replace(ImgPath + @"\", ""))))
                            {
                                dr["ImageName"] = drImage["Field08"].ToString().Replace(ImgPath + @"\", "");
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalClass.WriteLog(ex, LogType.Error, dbh.dbPath);
                        }
                    }
                }
                DT_Image.Dispose();
            }


            // Output schema; Closing will hold the whole number of units the stock allows.
            DataTable dtReturn = new DataTable();
            dtReturn.Columns.Add("ProductCode");
            dtReturn.Columns.Add("ProductName");
            dtReturn.Columns.Add("Image", typeof(byte[]));
            dtReturn.Columns.Add("ImageName");
            dtReturn.Columns.Add("PUM21F58");
            dtReturn.Columns.Add("ACMF01");
            dtReturn.Columns.Add("Closing", typeof(double));

            // Inner join: products with no recipe rows drop out here.
            var query3 = from a in DT_Products.AsEnumerable()
                         join P in DT_ProductMaterial.AsEnumerable()
                         on a.Field<string>("ProductCode") equals P.Field<string>("ProductCode")
                         select new { a, P };

            // LoadDataRow with true adds rows to dtReturn as the query runs. The rows are produced
            // only when the query is enumerated, by ToList; with no rows dtReturn stays empty.
            var query4 = from a in query3
                         join R in DT_RawMaterial.AsEnumerable()
                         on a.P.Field<string>("MaterialCode") equals R.Field<string>("MaterialCode")
                         select dtReturn.LoadDataRow(
                             new object[]
                                        {
                                        a.a.Field<string>("ProductCode"),
                                        a.a.Field<string>("ProductName"),
                                        a.a.Field<byte[]>("Image"),
                                        a.a.Field<string>("ImageName"),
                                        a.a.Field<string>("PUM21F58"),
                                        a.a.Field<string>("ACMF01"),
                                        (R.Field<double>("MaterialClosing") / (a.P.Field<double>("MaterialQty"))),                                        
                                        },
                             true                             
                             );

            // Each loaded row pairs a product with one stock-tracked material and holds
            // MaterialClosing / MaterialQty; e.g. 60 left with 20 used per batch gives 3. A zero
            // MaterialQty makes the ratio infinite or NaN.
            query4.ToList();

            
            // Groups the pairs per product and keeps the smallest ratio, because the scarcest
            // material limits output: ratios 3 and 5.5 give 3. The other fields are taken from the
            // first row, and every row of a group carries them from the same product row.
            // Convert.ToDecimal throws OverflowException on an infinite or NaN ratio.
            var query = dtReturn.AsEnumerable().GroupBy(s => new { ProductCode = s["ProductCode"] }).Select(
                g => new
                {

                    ProductCode = g.Key.ProductCode,    
                    ProductName = g.First()["ProductName"],
                    Image = g.First()["Image"],
                    ImageName = g.First()["ImageName"],
                    PUM21F58 = g.First()["PUM21F58"],
                    ACMF01 = g.First()["ACMF01"],
                                                  
                    Closing = g.Min(x => Convert.ToDecimal(x["Closing"])),                    
                }
            ).ToList();


            // Clone copies only the schema, so the pair rows are dropped and the grouped rows
            // replace them.
            dtReturn = dtReturn.Clone();

            foreach (var item in query)
            {
                DataRow DR = dtReturn.NewRow();
                DR["ProductCode"] = item.ProductCode;
                DR["ProductName"] = item.ProductName;
                DR["Image"] = item.Image;
                DR["ImageName"] = item.ImageName;
                DR["PUM21F58"] = item.PUM21F58;
                DR["ACMF01"] = item.ACMF01;
                // Floor keeps whole units only: 3.8 becomes 3, and a negative ratio such as -0.5
                // becomes -1.
                DR["Closing"] = Math.Floor(item.Closing);
                dtReturn.Rows.Add(DR);
            }

            dtReturn.AcceptChanges();


            // Products lost in the joins are added with Closing left null; the Select check keeps
            // products that already have a grouped row from appearing twice.
            if (IsPassAllProducts)
            {
                foreach (DataRow dr in DT_Products.Rows)
                {
                    if (dtReturn.Select("ProductCode='" + dr["ProductCode"].ToString() + "'").Count() == 0)
                    {
                        DataRow DR = dtReturn.NewRow();
                        DR["ProductCode"] = dr["ProductCode"];
                        DR["ProductName"] = dr["ProductName"];
                        DR["Image"] = dr["Image"];
                        DR["ImageName"] = dr["ImageName"];
                        DR["PUM21F58"] = dr["PUM21F58"].ToString();
                        DR["ACMF01"] = dr["ACMF01"].ToString();
                        dtReturn.Rows.Add(DR);
                    }
                }
            }

            // By default, rows whose Closing is zero or negative are filtered out;
            // IsPassZerostockProduct keeps them.
            if (!(IsPassZerostockProduct))
            {
                dtReturn.DefaultView.RowFilter = "Closing > 0";
            }

            // ToTable turns the filter and sort into a new table, and that table is what gets
            // returned.
            dtReturn.DefaultView.Sort = "ProductName";
            dtReturn = dtReturn.DefaultView.ToTable();


            DT_Products.Dispose();
            DT_RawMaterial.Dispose();
            dt_OrderDetail.Dispose();
            DT_ProductMaterial.Dispose();

            return dtReturn;
        }

        /// <summary>
        /// Runs the stock calculation for one product code. Unlike the full report, raw materials
        /// are limited to that product's recipe and pending demand to that product's own orders, so
        /// other products' orders do not lower its figure. When the joins give the product no row,
        /// it is added back with Closing null and then passes through the same Closing &gt; 0
        /// filter. An unknown code gives an empty table that has the output columns.
        /// </summary>
        public DataTable GenerateSingleProductStock(bool IsPribevan, string ProductCode, bool IsPassZerostockProduct = false)
        {
            string Qry = "";
            DataTable DT_Products = new DataTable();
            DataTable DT_RawMaterial = new DataTable();

            DataTable dt_OrderDetail = new DataTable();

            DataTable DT_ProductMaterial = new DataTable();
            DT_ProductMaterial.Columns.Add("ProductCode");
            DT_ProductMaterial.Columns.Add("FinishQty", typeof(double));
            DT_ProductMaterial.Columns.Add("MaterialCode");
            DT_ProductMaterial.Columns.Add("MaterialQty", typeof(double));

            // GROUP BY folds duplicate master rows for the code into one.
            Qry = string.Format("SELECT  M21.FIEld01 AS ProductCode, M21.FIEld02 AS ProductName, 0 AS Closing, '' AS PUM21F58 , '' AS ImageName, M21.ACMF01 \r\n                                    FROM YR{0}/RKACCM21 M21 \r\n                                    WHERE M21.ACMF01 ='P' AND M21.FIEld01 = '{1}' \r\n                                    GROUP BY M21.FIEld01, M21.FIEld02, M21.ACMF01", CurrentYear, EscapeSql(ProductCode));
            dbh.conManager.GetData(Qry, ref DT_Products);

            string WipCode = "";
            DataTable DT_Product = new DataTable();

            // The recipe is only fetched for a known product; otherwise DT_Product stays an empty
            // table.
            if (DT_Products.Rows.Count > 0)
            {
                DT_Product = FetchLastProductProcess(ProductCode);
                foreach (DataRow dr in DT_Product.Rows)
                {
                    // Builds a quoted list for the IN filter: materials A and B give 'A','B' once
                    // the trailing comma is cut below.
                    WipCode += "'" + dr["MaterialCode"].ToString() + "',";
                }

                if (WipCode.EndsWith(","))
                {
                    WipCode = WipCode.Substring(0, WipCode.Length - 1);
                }
            }

            // With no recipe, 1=2 returns no rows but keeps the columns, so the steps below still
            // find MaterialCode, Closing and UsedInOrder.
            Qry = string.Format("SELECT  M21.FIEld01 AS MaterialCode, M21.FIEld02 AS MaterialName, MB2.MB2F98 AS Closing\r\n                                        FROM YR{0}/RKACCM21 M21 \r\n                                        LEFT JOIN YR{0}/RKACPMB2 MB2 ON MB2.MB2F01 = M21.Field01 \r\n                                        WHERE M21.ACMF01 ='R' {1}", CurrentYear, (WipCode == "" ? " AND 1=2" : " AND M21.FIEld01 IN (" + WipCode + ")"));
            dbh.conManager.GetData(Qry, ref DT_RawMaterial);

            DataColumn dc = new DataColumn("UsedInOrder", typeof(double));
            dc.DefaultValue = 0;
            DT_RawMaterial.Columns.Add(dc);

            // Pending quantity for this product only.
            dt_OrderDetail = GetNonOptionOrderQty("", ProductCode);

            double ProductQty = 0, OrderQty = 0;
            foreach (DataRow dr in DT_Products.Rows)
            {
                DataRow[] drrCustomSelect = dt_OrderDetail.Select("ProductCode='" + dr["ProductCode"].ToString() + "'");
                dr["ProductName"] = dr["ProductName"].ToString().TrimEnd();

                ProductQty = -1;
                foreach (DataRow drRaw in DT_Product.Rows)
                {
                    DataRow DrWRM = DT_ProductMaterial.NewRow();
                    DrWRM["ProductCode"] = dr["ProductCode"].ToString();
                    DrWRM["FinishQty"] = double.Parse(drRaw["FinishGoods"].ToString());
                    DrWRM["MaterialCode"] = drRaw["MaterialCode"].ToString();
                    DrWRM["MaterialQty"] = double.Parse(drRaw["MaterialUsed"].ToString());
                    DT_ProductMaterial.Rows.Add(DrWRM);


                    foreach (DataRow drWIP in DT_RawMaterial.Select("MaterialCode='" + drRaw["MaterialCode"].ToString() + "'"))
                    {
                        dr["ProductName"] += Environment.NewLine + (ProductQty == -1 ? "[" : " ") + drWIP["MaterialName"].ToString().Trim() + " " + string.Format("{0:N2}", Convert.ToDecimal(drRaw["MaterialUsed"].ToString())) + " Qty,";
                        ProductQty = 0;

                        if (drrCustomSelect.Count() > 0)
                        {
                            OrderQty = 0;
                            ProductQty = double.Parse(drRaw["MaterialUsed"].ToString()) / double.Parse(drRaw["FinishGoods"].ToString());
                            OrderQty = double.Parse(drrCustomSelect[0]["OrderQty"].ToString()) * ProductQty;
                            drWIP["UsedInOrder"] = double.Parse(drWIP["UsedInOrder"].ToString()) + OrderQty;
                        }
                    }
                }

                if (dr["ProductName"].ToString().EndsWith(","))
                {
                    dr["ProductName"] = dr["ProductName"].ToString().Substring(0, dr["ProductName"].ToString().Length - 1) + " ]";
                }
            }


            DT_RawMaterial.AcceptChanges();
            DataColumn DcMaterial = new DataColumn("MaterialClosing", typeof(double), "IsNull(Closing, 0)-UsedInOrder");
            DT_RawMaterial.Columns.Add(DcMaterial);

            M21OtherDetail clsM21Other = new M21OtherDetail(ref dbh, CurrentYear, false);

            string ImgPath = System.IO.Path.Combine(dbh.dbPath, "IMAGE");
            DT_Products.Columns.Add("Image", typeof(byte[]));
            if (System.IO.Directory.Exists(ImgPath))
            {
                DataTable DT_Image = clsM21Other.GetProductImageDetail(IsPribevan, ProductCode);
                foreach (DataRow dr in DT_Products.Rows)
                {
                    dr["ProductName"] = dr["ProductName"].ToString().TrimEnd();

                    foreach (DataRow drImage in DT_Image.Select("FIELD01='" + dr["ProductCode"].ToString() + "'"))
                    {
                        try
                        {
                            dr["PUM21F58"] = drImage["PUM21F58"].ToString();
                            if (drImage["Field08"].ToString() != "" && System.IO.File.Exists(System.IO.Path.Combine(ImgPath, drImage["Field08"].ToString().Replace(ImgPath + @"\", ""))))
                            {
                                dr["ImageName"] = drImage["Field08"].ToString().Replace(ImgPath + @"\", "");
                            }
                        }
                        catch (Exception ex)
                        {
                            GlobalClass.WriteLog(ex, LogType.Error, dbh.dbPath);
                        }
                    }
                }
                DT_Image.Dispose();
            }

            DataTable dtReturn = new DataTable();
            dtReturn.Columns.Add("ProductCode");
            dtReturn.Columns.Add("ProductName");
            dtReturn.Columns.Add("Image", typeof(byte[]));
            dtReturn.Columns.Add("ImageName");
            dtReturn.Columns.Add("PUM21F58");
            dtReturn.Columns.Add("ACMF01");
            dtReturn.Columns.Add("Closing", typeof(double));

            // The joins and grouping run only when all three inputs have rows; otherwise dtReturn
            // keeps its empty schema. CopyToDataTable throws on an empty sequence.
            if (DT_Products.Rows.Count > 0 && DT_ProductMaterial.Rows.Count > 0 && DT_RawMaterial.Rows.Count > 0)
            {
                var query3 = from a in DT_Products.AsEnumerable()
                             join P in DT_ProductMaterial.AsEnumerable()
                             on a.Field<string>("ProductCode") equals P.Field<string>("ProductCode")
                             select new { a, P };

                var query4 = from a in query3
                             join R in DT_RawMaterial.AsEnumerable()
                             on a.P.Field<string>("MaterialCode") equals R.Field<string>("MaterialCode")
                             select dtReturn.LoadDataRow(
                                 new object[]
                                        {
                                        a.a.Field<string>("ProductCode"),
                                        a.a.Field<string>("ProductName"),
                                        a.a.Field<byte[]>("Image"),
                                        a.a.Field<string>("ImageName"),
                                        a.a.Field<string>("PUM21F58"),
                                        a.a.Field<string>("ACMF01"),
                                        (R.Field<double>("MaterialClosing") / (a.P.Field<double>("MaterialQty"))),                                        
                                        },
                                 true
                                 );

                // Enumerating query4 loads its rows into the table above and also copies them into
                // a new table, which then replaces it.
                dtReturn = query4.CopyToDataTable();


                var query = dtReturn.AsEnumerable().GroupBy(s => new { ProductCode = s["ProductCode"] }).Select(
                    g => new
                    {

                        ProductCode = g.Key.ProductCode,
                        ProductName = g.First()["ProductName"],
                        Image = g.First()["Image"],
                        ImageName = g.First()["ImageName"],
                        PUM21F58 = g.First()["PUM21F58"],
                        ACMF01 = g.First()["ACMF01"],


                        Closing = g.Min(x => Convert.ToDecimal(x["Closing"])),
                    }
                ).ToList();


                dtReturn = dtReturn.Clone();

                foreach (var item in query)
                {
                    DataRow DR = dtReturn.NewRow();
                    DR["ProductCode"] = item.ProductCode;
                    DR["ProductName"] = item.ProductName;
                    DR["Image"] = item.Image;
                    DR["ImageName"] = item.ImageName;
                    DR["PUM21F58"] = item.PUM21F58;
                    DR["ACMF01"] = item.ACMF01;
                    DR["Closing"] = Math.Floor(item.Closing);
                    dtReturn.Rows.Add(DR);
                }
            }

            // The product is added back whenever it got no grouped row, for example when it has no
            // recipe, and its Closing is left null.
            dtReturn.AcceptChanges();
            foreach (DataRow dr in DT_Products.Rows)
            {
                if (dtReturn.Select("ProductCode='" + dr["ProductCode"].ToString() + "'").Count() == 0)
                {
                    DataRow DR = dtReturn.NewRow();
                    DR["ProductCode"] = dr["ProductCode"];
                    DR["ProductName"] = dr["ProductName"];
                    DR["Image"] = dr["Image"];
                    DR["ImageName"] = dr["ImageName"];
                    DR["PUM21F58"] = dr["PUM21F58"].ToString();
                    DR["ACMF01"] = dr["ACMF01"].ToString();
                    dtReturn.Rows.Add(DR);
                }
            }

            if (!(IsPassZerostockProduct))
            {
                dtReturn.DefaultView.RowFilter = "Closing > 0";
            }

            dtReturn.DefaultView.Sort = "ProductName";
            dtReturn = dtReturn.DefaultView.ToTable();


            DT_Products.Dispose();
            DT_RawMaterial.Dispose();
            dt_OrderDetail.Dispose();
            DT_ProductMaterial.Dispose();

            return dtReturn;
        }

        /// <summary>
        /// Checks whether stock covers one order. Each material's stock is first reduced by the
        /// pending quantity of all other orders; then this order's lines are charged in row order,
        /// and any line that drives a material below zero gets a shortage row. The result has the
        /// order detail columns plus Shortage Product, Shortage Qty, MSRNO and CSRNO, and a product
        /// without a shortage gets one row with its order data. If the order has no lines, an empty
        /// table without columns is returned.
        /// </summary>
        public DataTable VerifyOrderQty(string OrderNo)
        {
            DataTable DT_OutPut = new DataTable();
            DataTable DT_OrderDetail = new DataTable();
            DataTable DT_Materials = new DataTable();

            DataTable DT_ProductMaterial = new DataTable();
            DT_ProductMaterial.Columns.Add("ProductCode");
            DT_ProductMaterial.Columns.Add("FinishQty", typeof(double));
            DT_ProductMaterial.Columns.Add("MaterialCode");
            DT_ProductMaterial.Columns.Add("MaterialQty", typeof(double));


            // Lines of the given order (FIELD98 'OS') grouped per product, with the date formatted
            // as dd-mm-yyyy and the quantity summed; Field75 and Field12 are carried to the
            // output.
            string Qry = string.Format("SELECT  PADL(Day(T41.Field02),2,'0')+'-'+ PADL(MONTH(T41.Field02),2,'0')+'-'+ STR(Year(T41.Field02),4,0) AS VDate, \r\n                            M01.Field02 AS PartyName, T02.FIELD03 As ProductCode, M21.FIEld02 As ProductName, SUM(T02.Field06) AS OrderQty, T41.Field75, T41.Field12 \r\n                        FROM yr{0}/rkacct41 T41 \r\n                            INNER JOIN yr{0}/rkaccM01 M01 ON M01.Field01 = T41.FIELD04 \r\n                            INNER JOIN yr{0}/rkacct02 T02 ON T02.field01 = T41.Field01 \r\n                            INNER JOIN YR{0}/RKACCM21 M21 ON M21.FIELD01 = T02.Field03 \r\n                        WHERE T41.field98 = 'OS' AND T41.FIELD01 = '{1}' \r\n                        GROUP BY T41.Field02, M01.Field02, T02.Field01, T02.FIELD03, M21.FIEld02, T41.Field75, T41.Field12", CurrentYear, EscapeSql(OrderNo));
            dbh.conManager.GetData(Qry, ref DT_OrderDetail);

            Qry = string.Format("SELECT  M21.FIEld01 AS MaterialCode, M21.FIEld02 AS MaterialName, MB2.MB2F98 AS Closing\r\n                                        FROM YR{0}/RKACCM21 M21 \r\n                                        LEFT JOIN YR{0}/RKACPMB2 MB2 ON MB2.MB2F01 = M21.Field01 \r\n                                        WHERE M21.ACMF01 ='R' ", CurrentYear);
            dbh.conManager.GetData(Qry, ref DT_Materials);

            DataColumn dc = new DataColumn("UsedInOrder", typeof(double));
            dc.DefaultValue = 0;
            DT_Materials.Columns.Add(dc);

            // Pending quantities of every other order, because OrderNo is excluded; this is the
            // demand the stock must serve besides this order.
            DataTable dt_SelectedOrderDetail = GetNonOptionOrderQty(OrderNo, "");

            double ProductQty = 0, OrderQty = 0;
            // Adds the other orders' demand to UsedInOrder, and records the recipes of products
            // that also appear on this order.
            foreach (DataRow dr in dt_SelectedOrderDetail.Rows)
            {
                DataRow[] drrCustomSelect = null;
                drrCustomSelect = DT_OrderDetail.Select("ProductCode='" + dr["ProductCode"].ToString() + "'");

                DataTable DT_Product = FetchLastProductProcess(dr["ProductCode"].ToString());

                foreach (DataRow drRaw in DT_Product.Rows)
                {
                    // Only products that are also on this order are recorded here; the rest matter
                    // only for their demand.
                    if (drrCustomSelect.Count() > 0)
                    {
                        DataRow DrWRM = DT_ProductMaterial.NewRow();
                        DrWRM["ProductCode"] = dr["ProductCode"].ToString();
                        DrWRM["FinishQty"] = double.Parse(drRaw["FinishGoods"].ToString());
                        DrWRM["MaterialCode"] = drRaw["MaterialCode"].ToString();
                        DrWRM["MaterialQty"] = double.Parse(drRaw["MaterialUsed"].ToString());
                        DT_ProductMaterial.Rows.Add(DrWRM);
                    }

                    foreach (DataRow drWIP in DT_Materials.Select("MaterialCode='" + drRaw["MaterialCode"].ToString() + "'"))
                    {
                        ProductQty = 0;
                        OrderQty = 0;

                        // E.g. 10 pending units of a product that makes 5 per batch from 20 of a
                        // material add 40 to that material.
                        ProductQty = double.Parse(drRaw["MaterialUsed"].ToString()) / double.Parse(drRaw["FinishGoods"].ToString());
                        OrderQty = double.Parse(dr["OrderQty"].ToString()) * ProductQty;


                        drWIP["UsedInOrder"] = double.Parse(drWIP["UsedInOrder"].ToString()) + OrderQty;
                    }
                }
            }


            DT_Materials.AcceptChanges();
            // MaterialClosing is therefore the stock left after all other orders.
            DataColumn DcMaterial = new DataColumn("MaterialClosing", typeof(double), "IsNull(Closing, 0)-UsedInOrder");
            DT_Materials.Columns.Add(DcMaterial);

            // An empty expression makes FinalClosing an ordinary column. It starts null and serves
            // as a running balance that this order's lines draw down.
            DataColumn DcFinal = new DataColumn("FinalClosing", typeof(double), "");
            DcFinal.DefaultValue = null;
            DT_Materials.Columns.Add(DcFinal);

            // Products on this order that have no pending quantity on other orders still need
            // their recipe, which is fetched here.
            foreach (DataRow dr in DT_OrderDetail.Rows)
            {
                if (DT_ProductMaterial.Select("ProductCode='" + dr["ProductCode"].ToString() + "'").Count() == 0)
                {
                    DataTable DT_Product = FetchLastProductProcess(dr["ProductCode"].ToString());
                    foreach (DataRow drRaw in DT_Product.Rows)
                    {
                        DataRow DrWRM = DT_ProductMaterial.NewRow();
                        DrWRM["ProductCode"] = dr["ProductCode"].ToString();
                        DrWRM["FinishQty"] = double.Parse(drRaw["FinishGoods"].ToString());
                        DrWRM["MaterialCode"] = drRaw["MaterialCode"].ToString();
                        DrWRM["MaterialQty"] = double.Parse(drRaw["MaterialUsed"].ToString());
                        DT_ProductMaterial.Rows.Add(DrWRM);
                    }
                }
            }


            if (DT_OrderDetail.Rows.Count > 0)
            {
                // Clone copies the order detail columns without any rows.
                DT_OutPut = DT_OrderDetail.Clone();

                DT_OutPut.Columns.Add("Shortage Product");
                DT_OutPut.Columns.Add("Shortage Qty", typeof(double));
                DT_OutPut.Columns.Add("MSRNO", typeof(int));
                DT_OutPut.Columns.Add("CSRNO", typeof(int));

                // Msrno numbers the order lines from 1. Csrno rises for each recipe material
                // checked and again for each shortage, so its values increase with gaps. Isproduct
                // stays true until a line's first shortage row has taken the order fields.
                int Msrno = 0, Csrno = 0;
                bool Isproduct = true;
                foreach (DataRow dr in DT_OrderDetail.Rows)
                {

                    Isproduct = true;
                    Msrno++;

                    foreach (DataRow Pm in DT_ProductMaterial.Select("ProductCode='" + dr["ProductCode"].ToString() + "'"))
                    {
                        Csrno++;
                        // One output row per recipe material; it is added only when that material
                        // is short.
                        DataRow DR = DT_OutPut.NewRow();
                        DR["MSRNO"] = Msrno;
                        foreach (DataRow Ms in DT_Materials.Select("MaterialCode='" + Pm["MaterialCode"].ToString() + "'"))
                        {
                            // FinalClosing is seeded from MaterialClosing the first time a
                            // material is met, so later lines see what earlier lines left.
                            if (string.IsNullOrEmpty(Ms["FinalClosing"].ToString()))
                            {
                                Ms["FinalClosing"] = double.Parse(Ms["MaterialClosing"].ToString());
                            }

                            // Usage for this line is per-unit use times the ordered quantity, e.g.
                            // 20/5 × 6 = 24.
                            double UsageQty = double.Parse(Pm["MaterialQty"].ToString()) / double.Parse(Pm["FinishQty"].ToString()) * double.Parse(dr["OrderQty"].ToString());
                            // A line is short when the running balance cannot cover its usage.
                            // With 50 left, a first line using 30 leaves 20; a second line using
                            // 30 is short by 10 and leaves -10; a third line using 5 is short by
                            // its whole 5.
                            if (double.Parse(Ms["FinalClosing"].ToString()) - UsageQty < 0)
                            {
                                Csrno++;
                                // Only the line's first shortage row carries its date, party, name
                                // and quantities; further shortage rows for the same line hold
                                // just the material and the amounts.
                                if (Isproduct == true)
                                {
                                    DR["VDate"] = dr["VDate"];
                                    DR["PartyName"] = dr["PartyName"];
                                    DR["ProductCode"] = dr["ProductCode"];
                                    DR["ProductName"] = dr["ProductName"].ToString().TrimEnd();
                                    DR["OrderQty"] = Math.Round(decimal.Parse(dr["OrderQty"].ToString()), 2);
                                    DR["Field12"] = dr["Field12"];
                                    Isproduct = false;
                                }
                                DR["Shortage Product"] = Ms["MaterialName"].ToString().TrimEnd();
                                if (double.Parse(Ms["FinalClosing"].ToString()) < 0)
                                {
                                    DR["Shortage Qty"] = Math.Round(UsageQty, 2);
                                }
                                else
                                {
                                    // The running FinalClosing: what earlier lines left.
                                    DR["Shortage Qty"] = Math.Round((double.Parse(Ms["FinalClosing"].ToString()) - UsageQty) * -1, 2);
                                }
                                DR["CSRNO"] = Csrno;
                                DR["Field75"] = dr["Field75"];
                                DT_OutPut.Rows.Add(DR);
                            }

                            // The balance goes down on every line, short or not, so the order's
                            // lines compete for stock in row order.
                            Ms["FinalClosing"] = double.Parse(Ms["FinalClosing"].ToString()) - UsageQty;
                            DT_Materials.AcceptChanges();
                        }
                    }

                    // A line without any shortage still appears once, with its order fields and
                    // empty shortage columns.
                    if (Isproduct == true)
                    {
                        DataRow DR = DT_OutPut.NewRow();
                        DR["VDate"] = dr["VDate"];
                        DR["PartyName"] = dr["PartyName"];
                        DR["ProductCode"] = dr["ProductCode"];
                        DR["ProductName"] = dr["ProductName"].ToString().TrimEnd();
                        DR["OrderQty"] = Math.Round(decimal.Parse(dr["OrderQty"].ToString()), 2);
                        DR["Field75"] = dr["Field75"];
                        DR["Field12"] = dr["Field12"];
                        DT_OutPut.Rows.Add(DR);
                    }
                }

                // Renamed only after filling, because the code above addresses these columns by
                // their query names.
                DT_OutPut.Columns["ProductName"].ColumnName = "Product Name";
                DT_OutPut.Columns["OrderQty"].ColumnName = "Order Qty";
            }

            return DT_OutPut;
        }

        /// <summary>
        /// Builds a price sheet for products marked 'Y' in M21.Field53, and only for 'P' items when
        /// the master has ACMF01. It fills up to four recipe material costs in AX 1 to AX 4, their
        /// sum, a 35% markup in SPR, a 2.35 multiple in RPO and a Final Rate rounded to the nearest
        /// 5. Products without a recipe are costed from their own purchase rate. An exception
        /// inside the try is logged, and the table built up to that point is still projected, with
        /// Image moved to the first column.
        /// </summary>
        public DataTable CostCalculation(bool IsPribevan)
        {
            DataTable dt = new DataTable();
            List<string> columnNames = new List<string>();
            try
            {
                // M21.* is read so the optional ACMF01 and USIZE columns can be detected below;
                // the inner join on M29 drops items without a purchase-rate row.
                string Qry = string.Format("SELECT RECNO() AS Recno, M21.*, M29.M29f02 As PurchaseRate \r\n                    FROM YR{0}/RKACCM21 M21 \r\n                    INNER JOIN YR{0}/RKACCM29 M29 ON M29.M29f01 = M21.FIELD01 \r\n                    WHERE M21.Field53='Y'", CurrentYear);

                dbh.conManager.GetData(Qry, ref dt);

                columnNames.Add("Recno");
                columnNames.Add("FIELD01");
                columnNames.Add("Field02");
                columnNames.Add("PurchaseRate");
                // USIZE is only kept when ACMF01 exists; without ACMF01, no product filter is
                // applied either.
                if (dt.Columns.Contains("ACMF01"))
                {
                    if (dt.Columns.Contains("USIZE"))
                    {
                        columnNames.Add("USIZE");
                    }
                    dt.DefaultView.RowFilter = "ACMF01='P'";
                }

                dt = dt.DefaultView.ToTable(true, columnNames.ToArray()); // calls overload of DataView to only take those columns and get distinct rows

                // Added before the renames and lookups below, so the final projection, which reads
                // Image, also works on a table the catch left half built by one of them.
                dt.Columns.Add("Image", typeof(byte[]));
                // Renamed to its display name, which the sorting and the name building below use.
                dt.Columns["Field02"].ColumnName = "Product Name";
                // A product master without USIZE gets an empty Size, which the rows below and the
                // export read.
                if (dt.Columns.Contains("USIZE"))
                {
                    // Column lookup by name ignores case, so 'usize' finds USIZE.
                    dt.Columns["usize"].ColumnName = "Size";
                }
                else
                {
                    dt.Columns.Add("Size");
                }
                // AX 1 to AX 4 hold the per-unit costs of up to four recipe materials; the other
                // columns are markup steps filled per row below.
                dt.Columns.Add("AX 1", typeof(decimal));
                dt.Columns.Add("AX 2", typeof(decimal));
                dt.Columns.Add("AX 3", typeof(decimal));
                dt.Columns.Add("AX 4", typeof(decimal));
                dt.Columns.Add("Total", typeof(decimal));
                dt.Columns.Add("Box_Rs", typeof(decimal));
                dt.Columns.Add("Box_Per", typeof(decimal));
                dt.Columns.Add("+Box", typeof(decimal));
                dt.Columns.Add("Tra_Rs", typeof(decimal));
                dt.Columns.Add("Tra_Per", typeof(decimal));
                dt.Columns.Add("+Transport", typeof(decimal));
                dt.Columns.Add("SPR_Per", typeof(decimal));
                dt.Columns.Add("SPR", typeof(decimal));
                dt.Columns.Add("RPOMultiplier", typeof(decimal));
                dt.Columns.Add("RPO", typeof(decimal));
                dt.Columns.Add("Final Rate", typeof(decimal));

                dt.Columns["AX 1"].DefaultValue = 0.00m;
                dt.Columns["AX 2"].DefaultValue = 0.00m;
                dt.Columns["AX 3"].DefaultValue = 0.00m;
                dt.Columns["AX 4"].DefaultValue = 0.00m;
                dt.Columns["Box_Rs"].DefaultValue = 0.00m;
                dt.Columns["Box_Per"].DefaultValue = 0.00m;
                dt.Columns["Tra_Rs"].DefaultValue = 0.00m;
                dt.Columns["Tra_Per"].DefaultValue = 0.00m;
                dt.Columns["SPR_Per"].DefaultValue = 35m;
                dt.Columns["RPOMultiplier"].DefaultValue = 2.35m;

                dt.Columns.Add("ImageName");

                DataTable DT_Image = new DataTable();
                M21OtherDetail clsM21Other = new M21OtherDetail(ref dbh, CurrentYear, false);
                // Image details for all products, matched per product in the row loop.
                DT_Image = clsM21Other.GetProductImageDetail(IsPribevan, "");
                string ImgPath = System.IO.Path.Combine(dbh.dbPath, "IMAGE");



                DataTable DT_ProductProcessMaterial = new DataTable();
                // All process headers, last entered first (as FetchLastProductProcess picks it).
                // Only the first match per product is used below, so that is its latest process.
                Qry = string.Format("SELECT RECNO() As SRNO, M73M.Field01 As ProcessCode, M73M.Field04 As ProductCode \r\n                    FROM YR{0}/rkaccm73 AS M73M  \r\n                    WHERE M73M.FIELD07 = 'O' AND M73M.FIELD08 = 'P' \r\n                    Order by SRNO DESC", CurrentYear);
                dbh.conManager.GetData(Qry, ref DT_ProductProcessMaterial);


                DataTable DT_ProcessMaterial = new DataTable();
                // Per-unit material cost is the input row's FIELD06 divided by the header's batch
                // output FIELD05, rounded to 2 places. PRate is the material's own purchase rate,
                // used when that cost is 0. Rows come in FIELD03 order, which decides which four
                // materials fill AX 1 to AX 4.
                Qry = string.Format("SELECT M73M.Field01 As ProcessCode, M21.FIELD02 As MaterialName,round((M73.Field06/M73M.FIELD05) ,2)AS MaterialCost, \r\n                                M29.M29f02 As PRate\r\n                                 FROM YR{0}/rkaccm73 AS M73M\r\n                                    INNER JOIN YR{0}/rkaccm73 AS M73 on M73.FIELD01 = M73M.FIELD01 AND M73.FIELD07 = 'I' AND M73.FIELD08 = 'R'\r\n                                    INNER JOIN YR{0}/RKACCM29 M29 ON M29.M29f01 = M73.FIELD04\r\n                                    INNER JOIN YR{0}/RKACCM21 M21 ON M21.FIELD01 = M73.FIELD04\r\n                                 WHERE M73M.FIELD07 = 'O' AND M73M.FIELD08 = 'P'\r\n                                 Order BY M73.Field03 ASC", CurrentYear);
                dbh.conManager.GetData(Qry, ref DT_ProcessMaterial);

                DataTable DT_Terms = new DataTable();

                // Sorting by name first means the Recno values below number the rows 1, 2, 3 in
                // name order, replacing the record numbers from the query.
                dt.DefaultView.Sort = "Product Name";
                dt = dt.DefaultView.ToTable();
                int count = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    count += 1;
                    dr["Recno"] = count;
                    dr["Product Name"] = dr["Product Name"].ToString().TrimEnd();
                    dr["Size"] = dr["Size"].ToString().Trim();
                    // Reset so that a product without a process falls into the purchase-rate
                    // branch instead of reusing the previous product's terms.
                    DT_Terms = null;


                    DataRow[] drrProcess = null;
                    // The first match is the product's latest process, because the header query is
                    // sorted by descending record number.
                    drrProcess = DT_ProductProcessMaterial.Select("ProductCode = '" + dr["FIELD01"].ToString() + "'");
                    if (drrProcess.Length > 0)
                    {
                        DT_ProcessMaterial.DefaultView.RowFilter = "ProcessCode = '" + drrProcess[0]["ProcessCode"].ToString() + "'";
                        // ToTable copies the filtered view, so the RowFilter can be replaced for
                        // the next product.
                        DT_Terms = DT_ProcessMaterial.DefaultView.ToTable();
                    }

                    //Term Amount change
                    int TermSrNo = 1;
                    // RecAmount sums the unrounded costs, while the AX columns show them rounded
                    // to 2 places; TermSrNo is the next AX slot to fill.
                    decimal RecAmount = 0;
                    decimal CheckAmount = 0;
                    if (DT_Terms != null && DT_Terms.Rows.Count > 0)
                    {
                        foreach (DataRow drTerm in DT_Terms.Rows)
                        {
                            // Materials past the fourth are neither shown nor added to the total,
                            // although TermSrNo keeps counting.
                            if (TermSrNo <= 4)
                            {
                                CheckAmount = 0;
                                // A failed parse leaves 0, which also sends the cost to the PRate
                                // fallback.
                                decimal.TryParse(drTerm["MaterialCost"].ToString(), out CheckAmount);
                                if (CheckAmount == 0)
                                {
                                    decimal.TryParse(drTerm["PRate"].ToString(), out CheckAmount);
                                }
                                dr["AX " + TermSrNo.ToString()] = Math.Round(CheckAmount, 2);
                                RecAmount += CheckAmount;
                                // Appends lines like '[Name Rs.1.25,' so the product name lists
                                // its cost breakdown.
                                dr["Product Name"] += Environment.NewLine + (TermSrNo == 1 ? "[" : " ") + drTerm["MaterialName"].ToString().Trim() + " Rs." + string.Format("{0:N2}", Convert.ToDecimal(CheckAmount.ToString())) + ",";
                            }
                            TermSrNo += 1;
                        }
                    }
                    else
                    {
                        CheckAmount = 0;
                        // Without a process, the product's own purchase rate is the only cost and
                        // goes into AX 1.
                        decimal.TryParse(dr["PurchaseRate"].ToString(), out CheckAmount);
                        dr["AX 1"] = Math.Round(CheckAmount, 2);
                        RecAmount += CheckAmount;
                        TermSrNo += 1;
                    }

                    // Clears the unused slots: with two materials, AX 3 and AX 4 are set to 0. The
                    // loop bound tests i while the body uses TermSrNo, and both rise together.
                    for (int i = TermSrNo; i <= 4; i++)
                    {
                        dr["AX " + TermSrNo.ToString()] = 0.00m;
                        TermSrNo += 1;
                    }

                    double TransportAmt = 0;
                    // Pricing is filled only for a positive cost; otherwise Total, +Box,
                    // +Transport, SPR, RPO and Final Rate stay empty.
                    if (RecAmount > 0)
                    {
                        // No box or transport amounts are added, so +Box and +Transport equal the
                        // material total.
                        dr["Total"] = RecAmount;
                        dr["+Box"] = RecAmount;
                        dr["+Transport"] = RecAmount;
                        dr["SPR_Per"] = 35.00;
                        // Worked through for a total of 10: SPR is about 13.5 rounded to 14, RPO
                        // is about 31.7 rounded to 32, and Final Rate takes 31.7 to the nearest 5,
                        // which is 30.
                        TransportAmt = double.Parse(dr["+Transport"].ToString()) * 1.35;
                        dr["SPR"] = Math.Round(TransportAmt);
                        dr["RPOMultiplier"] = 2.35;
                        // SPR stores the rounded value, but RPO and Final Rate go on from the
                        // unrounded one.
                        TransportAmt = TransportAmt * 2.35;
                        dr["RPO"] = Math.Round(TransportAmt, 0);
                        // The value minus its distance from the nearest multiple of 5 equals that
                        // multiple: 31.7 gives 30 and 33 gives 35.
                        dr["Final Rate"] = TransportAmt + ((TransportAmt - (Math.Round(TransportAmt / 5) * 5)) * -1);
                    }

                    //Image
                    if (System.IO.Directory.Exists(ImgPath))
                    {
                        foreach (DataRow drImage in DT_Image.Select("FIELD01 = '" + dr["FIELD01"].ToString() + "'"))
                        {
                            try
                            {
                                // The file must exist under ImgPath once the folder prefix has
                                // been stripped from the stored path.
                                if (drImage["Field08"].ToString() != "" && System.IO.File.Exists(System.IO.Path.Combine(ImgPath, drImage["Field08"].ToString().Replace(ImgPath + @"\", ""))))
                                {
                                    dr["ImageName"] = drImage["Field08"].ToString().Replace(ImgPath + @"\", "");
                                }
                            }
                            catch (Exception ex)
                            {
                                GlobalClass.WriteLog(ex, LogType.Error, dbh.dbPath);
                            }
                        }
                    }


                    if (dr["Product Name"].ToString().EndsWith(","))
                    {
                        dr["Product Name"] = dr["Product Name"].ToString().Substring(0, dr["Product Name"].ToString().Length - 1) + " ]";
                    }

                    dt.AcceptChanges();
                }

                if (DT_Terms != null)
                {
                    DT_Terms.Dispose();
                }
            }
            catch (Exception ex)
            {
                GlobalClass.WriteLog(ex, LogType.Error, dbh.dbPath);
            }

            // Rebuilt outside the try so that a table is returned even after a logged error; Image
            // is listed first so it becomes the first column.
            columnNames = new List<string>();
            columnNames.Add("Image");
            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.ColumnName.ToString() != "Image")
                {
                    columnNames.Add(dc.ColumnName);
                }
            }
            columnNames.Remove("purchaserate");
            // With distinct false, every row is kept; the columns are reordered as listed and the
            // table is named CostCals.
            dt = dt.DefaultView.ToTable("CostCals", false, columnNames.ToArray());

            return dt;
        }

        #endregion Functions
    }
}
