/*
 * Selected cells in one worksheet row turn red when the row's flag is "M", and the letters in a
 * code string choose which cells. The partial class also declares DataType, an int-backed enum
 * numbered 0 through 4.
 */
using System;
using OfficeOpenXml;
using BelneBex.Class;
using System.Data.SqlClient;
using DataType = BelneBex.GSTR2BMatch.GSTR2BMatchExportManager.DataType;
using System.Security.Cryptography;
using OfficeOpenXml.Style;
using System.Drawing;
using OfficeOpenXml.DataValidation;

namespace BelneBex.GSTR2BMatch
{
    partial class GSTR2BMatchExportManager
    {
        public enum DataType : int
        {
            UnDefined = 0,
            Decimal = 1,
            Number = 2,
            Date = 3,
            Character = 4
        }

        /// <summary>
        /// Nothing is colored unless FLDFLAG equals "M" exactly, and FLDFLAG must not be null
        /// because Equals is called on it. Each letter test runs on its own, so one row can get
        /// several red cells: A→15, B→11, C→12, D→13, E→14, G→6, H→10. For example, "AB" colors
        /// columns 15 and 11, and any other letter is ignored. Column numbers are 1-based EPPlus
        /// indexes.
        /// </summary>
        private void SetCellColor(int row, String GR03F26, String FLDFLAG, ExcelWorksheet worksheet)
        {
            if (FLDFLAG.Equals("M"))
            {
                if (GR03F26.Contains("A"))
                {
                    worksheet.Cells[row, 15].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0));
                }
                if (GR03F26.Contains("B"))
                {
                    worksheet.Cells[row, 11].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0));
                }
                if (GR03F26.Contains("C"))
                {
                    worksheet.Cells[row, 12].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0));
                }
                if (GR03F26.Contains("D"))
                {
                    worksheet.Cells[row, 13].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0));
                }
                if (GR03F26.Contains("E"))
                {
                    worksheet.Cells[row, 14].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0));
                }
                if (GR03F26.Contains("G"))
                {
                    worksheet.Cells[row, 6].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0));
                }
                if (GR03F26.Contains("H"))
                {
                    worksheet.Cells[row, 10].Style.Font.Color.SetColor(System.Drawing.Color.FromArgb(255, 0, 0));
                }
            }
        }
    }
}
