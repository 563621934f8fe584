/*
 * Writes a comparison of two versions of one voucher into a new Excel workbook and then opens it.
 * Export deletes any file already at the target path and creates one sheet. FillHeaders draws rows
 * 1 to 9 from the dictionary entries for the two versions, and FillData writes one row for each
 * DataTable row from row 10 down. Export then autofits the columns, saves and launches the file.
 * The base version fills columns A and B and the compared version fills columns C and D, with text
 * in D turned red where it differs from the base.
 */
using OfficeOpenXml;
using RenteZo.ModelClass;
using System;
using System.Collections.Generic;
using System.Data;
using OfficeOpenXml.Style;
using System.Drawing;
using System.IO;
using System.Diagnostics;

namespace RenteZo
{
    public class ExcelExportHandler
    {
        /// <summary>
        /// Compared version. Its values go in column D, and its number names the sheet and a
        /// DataTable column.
        /// </summary>
        private int maxVersion;
        /// <summary>
        /// Base version. Its values go in column B, and a value of zero or below turns off all red
        /// difference marking.
        /// </summary>
        private int minVersion;
        /// <summary>
        /// Log header entries keyed by version number. They supply the date, voucher type, action,
        /// user, source and system rows.
        /// </summary>
        private Dictionary<int, VoucherModel> dictLog;
        /// <summary>
        /// Detail rows. Each needs rowType, p1 and p2 columns, plus one column named by each
        /// version's number, for example "3" and "5".
        /// </summary>
        private DataTable dtLog;
        private string filePath = "";

        public ExcelExportHandler(DataTable _dtLog, int _maxVersion, int _minVersion, Dictionary<int, VoucherModel> _dictLog, string _filePath)
        {
            maxVersion = _maxVersion;
            minVersion = _minVersion;
            dictLog = _dictLog;
            dtLog = _dtLog;
            filePath = _filePath;
        }

        public void Export()
        {
            // The old file is deleted first because EPPlus loads an existing file at this path as
            // a workbook, and a sheet with the same name from an earlier export would then clash.
            if(File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            using (ExcelPackage excel = new ExcelPackage(new FileInfo(filePath)))
            {
                ExcelWorksheet ws = excel.Workbook.Worksheets.Add("Version-" + maxVersion.ToString());

                FillHeaders(ws);
                FillData(ws);

                // Autofit runs after both fill steps, so the column widths fit the values that
                // were written.
                ws.Cells.AutoFitColumns();
                excel.Save();
            }
            // The file is started after the using block, so the package is already saved and
            // disposed when it opens.
            Process.Start(filePath);
        }

        private void FillHeaders(ExcelWorksheet ws)
        {
            // Rows 1 and 2 are merged bands across the four columns. FillData depends on this
            // method using rows 1 to 9 and starts at row 10.
            ws.Cells["A1:D1"].Merge = true;
            ws.Cells["A1:D1"].Value = "Differences Between Version Wise";
            ApplyCellStyle(ws.Cells["A1:D1"], "Verdana", 14, true, ExcelHorizontalAlignment.Center, Color.FromArgb(244, 176, 132), Color.Black);

            ws.Cells["A2:B2"].Merge = true;
            ws.Cells["A2:B2"].Value = "Version : " + minVersion.ToString();
            ApplyCellStyle(ws.Cells["A2:B2"], "Verdana", 12, true, ExcelHorizontalAlignment.Center, Color.FromArgb(248, 203, 173), Color.Black);

            ws.Cells["C2:D2"].Merge = true;
            ws.Cells["C2:D2"].Value = "Version : " + maxVersion.ToString();
            ApplyCellStyle(ws.Cells["C2:D2"], "Verdana", 12, true, ExcelHorizontalAlignment.Center, Color.FromArgb(248, 203, 173), Color.Black);

            // The chained assignment puts the same label in column A and column C for rows 3 to 8.
            ws.Cells["A3"].Value = ws.Cells["C3"].Value = "Date Time :";
            ws.Cells["A4"].Value = ws.Cells["C4"].Value = "Voucher Type :";
            ws.Cells["A5"].Value = ws.Cells["C5"].Value = "Action :";
            ws.Cells["A6"].Value = ws.Cells["C6"].Value = "User Name :";
            ws.Cells["A7"].Value = ws.Cells["C7"].Value = "Source :";
            ws.Cells["A8"].Value = ws.Cells["C8"].Value = "System Info :";

            ApplyCellStyle(ws.Cells["A3:A8"], "Calibri", 11, true, ExcelHorizontalAlignment.Right, Color.FromArgb(248, 203, 173), Color.Black);
            ApplyCellStyle(ws.Cells["C3:C8"], "Calibri", 11, true, ExcelHorizontalAlignment.Right, Color.FromArgb(248, 203, 173), Color.Black);

            ApplyCellStyle(ws.Cells["B3:B8"], "Calibri", 11, false, ExcelHorizontalAlignment.Left, Color.FromArgb(248, 203, 173), Color.Black);
            // Value cells get black text here. The difference check below may then turn compared
            // cells red, so this styling has to come first.
            ApplyCellStyle(ws.Cells["D3:D8"], "Calibri", 11, false, ExcelHorizontalAlignment.Left, Color.FromArgb(248, 203, 173), Color.Black);

            //compared version values
            if (maxVersion != 0 && dictLog.ContainsKey(maxVersion))
            {
                // Column D is filled only when the compared version is non-zero and present in the
                // dictionary.
                ws.Cells["D3"].Value = dictLog[maxVersion].logDateTime;
                ws.Cells["D4"].Value = dictLog[maxVersion].vouDescription;
                ws.Cells["D5"].Value = dictLog[maxVersion].action;
                ws.Cells["D6"].Value = dictLog[maxVersion].userName;
                ws.Cells["D7"].Value = GlobalClass.GetVoucherSourceDescription(dictLog[maxVersion].vouSource);
                ws.Cells["D8"].Value = dictLog[maxVersion].systemName;

                if(minVersion > 0 )
                {
                    // Each field is compared as a string. For example, different user names on the
                    // two versions paint D6 red, and equal names leave it black.
                    ws.Cells["D3"].Style.Font.Color.SetColor(dictLog[maxVersion].logDateTime != dictLog[minVersion].logDateTime ? Color.Red : Color.Black);
                    ws.Cells["D4"].Style.Font.Color.SetColor(dictLog[maxVersion].vouDescription != dictLog[minVersion].vouDescription ? Color.Red : Color.Black);
                    ws.Cells["D5"].Style.Font.Color.SetColor(dictLog[maxVersion].action != dictLog[minVersion].action ? Color.Red : Color.Black);
                    ws.Cells["D6"].Style.Font.Color.SetColor(dictLog[maxVersion].userName != dictLog[minVersion].userName ? Color.Red : Color.Black);
                    // The source row compares the described forms, which is the same text shown in
                    // B7 and D7.
                    ws.Cells["D7"].Style.Font.Color.SetColor(GlobalClass.GetVoucherSourceDescription(dictLog[maxVersion].vouSource) != GlobalClass.GetVoucherSourceDescription(dictLog[minVersion].vouSource) ? Color.Red : Color.Black);
                    ws.Cells["D8"].Style.Font.Color.SetColor(dictLog[maxVersion].systemName != dictLog[minVersion].systemName ? Color.Red : Color.Black);
                }
            }

            //base version values
            if (minVersion != 0 && dictLog.ContainsKey(minVersion))
            {
                // Base values fill column B under their own non-zero and present check, separately
                // from the compared side.
                ws.Cells["B3"].Value = dictLog[minVersion].logDateTime;
                ws.Cells["B4"].Value = dictLog[minVersion].vouDescription;
                ws.Cells["B5"].Value = dictLog[minVersion].action;
                ws.Cells["B6"].Value = dictLog[minVersion].userName;
                ws.Cells["B7"].Value = GlobalClass.GetVoucherSourceDescription(dictLog[minVersion].vouSource);
                ws.Cells["B8"].Value = dictLog[minVersion].systemName;
            }

            // Row 9 holds the column captions for the detail rows below it.
            ApplyCellStyle(ws.Cells["A9:D9"], "Verdana", 11, true, ExcelHorizontalAlignment.Center, Color.FromArgb(231, 230, 230), Color.Black);
            ws.Cells["A9"].Value = "Particulars";
            ws.Cells["B9"].Value = "Value";
            ws.Cells["C9"].Value = "Particulars";
            ws.Cells["D9"].Value = "Value";
        }

        private void FillData(ExcelWorksheet ws)
        {
            // Detail rows begin directly under the caption row.
            int rowCount = 10;

            foreach (DataRow row in dtLog.Rows)
            {
                // rowType picks the row style. G gets bold 12 point on a light grey fill, B gets
                // bold 11.25 point and F gets bold 12 point, both without a fill. Any other value
                // keeps the default style.
                if (Convert.ToString(row["rowType"]) == "G")
                {
                    ApplyCellStyle(ws.Cells["A" + rowCount.ToString() + ":D" + rowCount.ToString()], "Calibri", 12, true, ExcelHorizontalAlignment.Left, Color.LightGray, Color.Black);
                }
                else if (Convert.ToString(row["rowType"]) == "B")
                {
                    ws.Cells["A" + rowCount.ToString() + ":D" + rowCount.ToString()].Style.Font.Name = "Calibri";
                    ws.Cells["A" + rowCount.ToString() + ":D" + rowCount.ToString()].Style.Font.Size = 11.25F;
                    ws.Cells["A" + rowCount.ToString() + ":D" + rowCount.ToString()].Style.Font.Bold = true;
                }
                else if (Convert.ToString(row["rowType"]) == "F")
                {
                    ws.Cells["A" + rowCount.ToString() + ":D" + rowCount.ToString()].Style.Font.Name = "Calibri";
                    ws.Cells["A" + rowCount.ToString() + ":D" + rowCount.ToString()].Style.Font.Size = 12;
                    ws.Cells["A" + rowCount.ToString() + ":D" + rowCount.ToString()].Style.Font.Bold = true;
                }

                // Only column D is marked, by comparing the string forms of the two version
                // columns. With versions 3 and 5, a row holding "100" in column "3" and "120" in
                // column "5" gets red text in D.
                if (minVersion > 0 && maxVersion > 0 && Convert.ToString(row[minVersion.ToString()]) != Convert.ToString(row[maxVersion.ToString()]))
                {
                    ws.Cells["D" + rowCount.ToString()].Style.Font.Color.SetColor(Color.Red);
                }

                // p1 and p2 are written as labels beside the base value and the compared value.
                ws.Cells["A" + rowCount.ToString()].Value = row["p1"];
                ws.Cells["B" + rowCount.ToString()].Value = row[minVersion.ToString()];
                ws.Cells["C" + rowCount.ToString()].Value = row["p2"];
                ws.Cells["D" + rowCount.ToString()].Value = row[maxVersion.ToString()];

                rowCount++;
            }
        }

        /// <summary>
        /// Shared styling helper that sets the font, alignment, solid fill and text colour for a
        /// range.
        /// </summary>
        private void ApplyCellStyle(ExcelRange rng, string fontName, float fontSize, bool fontBold, ExcelHorizontalAlignment alignment, Color backColor, Color forColor)
        {
            rng.Style.Font.Name = fontName;
            rng.Style.Font.Size = fontSize;
            rng.Style.Font.Bold = fontBold;
            rng.Style.HorizontalAlignment = alignment;
            // The solid pattern is set before the background colour because EPPlus refuses a fill
            // colour while the pattern type is none.
            rng.Style.Fill.PatternType = ExcelFillStyle.Solid;
            rng.Style.Fill.BackgroundColor.SetColor(backColor);
            rng.Style.Font.Color.SetColor(forColor);
        }
    }
}
