// The Excel templates BelneBex's export managers fill, in their plainest working form: only the
// sheets (by name, or by position where the code counts them), and the named shapes the managers
// address. Each is built with EPPlus and zipped under the entry name the code extracts.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;

namespace TemplateServer
{
    public static class GstTemplates
    {
        public class Template
        {
            public string ZipName, EntryName;
            public string[] Sheets;
            public string[] Shapes = new string[0];   // named shapes on the first sheet
        }

        static string[] Numbered(int count)
        {
            return Enumerable.Range(1, count).Select(i => "Sheet" + i).ToArray();
        }

        /// <summary>The templates by download code (DownloadHandler's codes); GSTANX1 has none.</summary>
        public static readonly Dictionary<string, Template> ByCode = new Dictionary<string, Template>
        {
            { "U0003", new Template { ZipName = "GSTR1.zip", EntryName = "GSTR1.xlsx", Sheets = new[] { "b2b", "b2ba", "b2cl", "b2cla", "b2cs", "b2csa", "cdnr", "cdnra",
                "cdnur", "cdnura", "exp", "expa", "at", "atadj", "exemp", "hsn", "docs", "eco" } } },
            { "U0004", new Template { ZipName = "GSTR4.zip", EntryName = "GSTR4.xls", Sheets = Numbered(13) } },
            { "U0005", new Template { ZipName = "GSTR3BNEW.zip", EntryName = "GSTR3B.xlsm", Sheets = new[] { "Help", "GSTR-3B" } } },
            { "U0006", new Template { ZipName = "EWAYBILL.ZIP", EntryName = "EWAYBILL.xlsm", Sheets = new[] { "eWayBill" },
                Shapes = new[] { "txtMainGSTIN", "Taxpayer", "Transporter", "txtMainName", "txtAddr", "txtPlace", "txtState", "txtPincode" } } },
            { "U0007", new Template { ZipName = "ITC04.zip", EntryName = "ITC04.xlsm", Sheets = new[] { "Home", "4", "5A", "5B" } } },
            { "U0010", new Template { ZipName = "GSTR9.zip", EntryName = "GSTR9.xlsm",
                Sheets = new[] { "Home", "4 Outward", "5 Outward", "6 ITC availed", "7 ITC Rev", "8 Other ITC", "9 Tax Paid", "17 HSN Outward", "18 HSN Inward" } } },
            { "U0011", new Template { ZipName = "GSTR9A.zip", EntryName = "GSTR9A.xlsm", Sheets = new[] { "Home", "Pt II", "Pt III" } } },
            { "U0018", new Template { ZipName = "GSTR4A.zip", EntryName = "GSTR4A.xls", Sheets = Numbered(8) } },
            { "U0020", new Template { ZipName = "GSTR7.zip", EntryName = "GSTR7.xlsm", Sheets = new[] { "Home", "3 TDS", "4 Amend" } } },
            { "GSTANX1", new Template { ZipName = "GSTANX1.zip", EntryName = "GSTANX1.xlsx",
                Sheets = new[] { "B2C", "B2B", "EXP", "SEZ", "DE", "REV", "IMPS", "IMPG", "IMPGSEZ", "ECOM" } } },
        };

        public static byte[] Workbook(Template t)
        {
            using (ExcelPackage p = new ExcelPackage())
            {
                foreach (string name in t.Sheets)
                    p.Workbook.Worksheets.Add(name);
                int y = 0;
                foreach (string shape in t.Shapes)
                {
                    ExcelShape s = p.Workbook.Worksheets[1].Drawings.AddShape(shape, eShapeStyle.Rect);
                    s.SetPosition(y++ * 24, 0);
                    s.SetSize(200, 20);
                }
                return p.GetAsByteArray();
            }
        }

        public static byte[] Zip(Template t)
        {
            using (ZipFile zip = new ZipFile())
            using (MemoryStream ms = new MemoryStream())
            {
                zip.AddEntry(t.EntryName, Workbook(t));
                zip.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Writes the template's zip into a folder under its own name; returns the path.</summary>
        public static string WriteZip(string code, string folder)
        {
            Template t = ByCode[code];
            string path = Path.Combine(folder, t.ZipName);
            File.WriteAllBytes(path, Zip(t));
            return path;
        }
    }
}
