// Stands in for Microsoft Excel driven through its COM interop (Microsoft.Office.Interop.Excel and
// office.dll's Microsoft.Office.Core), which can't be had here. Only the members BelneBex's GSTR-4
// and e-way bill export managers call are present; each hands the work on to EPPlus, so a workbook
// is opened, its cells and named shapes are written, and it is saved as Excel would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;

namespace Microsoft.Office.Core
{
    public enum MsoAutomationSecurity
    {
        msoAutomationSecurityLow = 1,
        msoAutomationSecurityByUI = 2,
        msoAutomationSecurityForceDisable = 3
    }
}

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application() { Workbooks = new Workbooks(this); }

        public Workbooks Workbooks { get; private set; }
        public bool DisplayAlerts { get; set; } = true;
        public bool Visible { get; set; }
        public Microsoft.Office.Core.MsoAutomationSecurity AutomationSecurity { get; set; } = Microsoft.Office.Core.MsoAutomationSecurity.msoAutomationSecurityLow;
        public Workbook ActiveWorkbook { get; internal set; }

        public void Quit()
        {
            foreach (Workbook wb in Workbooks.Open_.ToList())
                wb.Close(false);
        }
    }

    public class Workbooks
    {
        readonly Application app;
        internal readonly List<Workbook> Open_ = new List<Workbook>();
        internal Workbooks(Application app) { this.app = app; }

        public Workbook Open(string Filename)
        {
            if (!File.Exists(Filename))
                throw new FileNotFoundException("'" + Filename + "' could not be found.", Filename);
            Workbook wb = new Workbook(app, new ExcelPackage(new FileInfo(Filename)));
            Open_.Add(wb);
            app.ActiveWorkbook = wb;
            return wb;
        }
    }

    public class _Workbook
    {
        internal readonly Application app;
        internal ExcelPackage package;
        internal _Workbook(Application app, ExcelPackage package) { this.app = app; this.package = package; }

        public Sheets Sheets { get { return new Sheets(package); } }

        public void Save() { package.Save(); }

        /// <summary>Closes without saving unless SaveChanges is true, as Excel does with alerts off.</summary>
        public void Close(object SaveChanges = null)
        {
            if (package == null) return;
            if (SaveChanges is bool && (bool)SaveChanges) package.Save();
            package.Dispose();
            package = null;
            app.Workbooks.Open_.Remove((Workbook)this);
            if (app.ActiveWorkbook == this) app.ActiveWorkbook = app.Workbooks.Open_.LastOrDefault();
        }
    }

    public class Workbook : _Workbook
    {
        internal Workbook(Application app, ExcelPackage package) : base(app, package) { }
    }

    /// <summary>The sheets of a workbook by 1-based number or by name.</summary>
    public class Sheets
    {
        readonly ExcelPackage package;
        internal Sheets(ExcelPackage package) { this.package = package; }

        public Worksheet this[object index]
        {
            get
            {
                ExcelWorksheet ws = index is string ? package.Workbook.Worksheets[(string)index] : package.Workbook.Worksheets[Convert.ToInt32(index)];
                if (ws == null) throw new ArgumentException("Invalid index.");
                return new Worksheet(ws);
            }
        }

        public int Count { get { return package.Workbook.Worksheets.Count; } }
    }

    public class _Worksheet
    {
        internal readonly ExcelWorksheet sheet;
        internal _Worksheet(ExcelWorksheet sheet) { this.sheet = sheet; }

        public string Name { get { return sheet.Name; } }
        public Range Cells { get { return new Range(sheet); } }
        public Shapes Shapes { get { return new Shapes(sheet); } }

        public void Select(object Replace = null)
        {
            sheet.Select();
            sheet.Workbook.View.ActiveTab = sheet.Index - 1;
        }

        public void Unprotect(object Password = null)
        {
            sheet.Protection.IsProtected = false;
        }
    }

    public class Worksheet : _Worksheet
    {
        internal Worksheet(ExcelWorksheet sheet) : base(sheet) { }
    }

    /// <summary>Cells[row, column] of a sheet; setting one writes the cell's value.</summary>
    public class Range
    {
        readonly ExcelWorksheet sheet;
        internal Range(ExcelWorksheet sheet) { this.sheet = sheet; }

        public object this[object RowIndex, object ColumnIndex]
        {
            get { return sheet.Cells[Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex)].Value; }
            set { sheet.Cells[Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex)].Value = value is DBNull ? null : value; }
        }
    }

    public class Shapes
    {
        readonly ExcelWorksheet sheet;
        internal Shapes(ExcelWorksheet sheet) { this.sheet = sheet; }

        /// <summary>The named shape of the sheet; a missing name throws as Excel does.</summary>
        public Shape Item(object Index)
        {
            ExcelDrawing d = sheet.Drawings[Convert.ToString(Index)];
            if (d == null) throw new ArgumentException("The item with the specified name wasn't found.");
            return new Shape(d);
        }
    }

    public class Shape
    {
        readonly ExcelDrawing drawing;
        internal Shape(ExcelDrawing drawing) { this.drawing = drawing; }

        public OLEFormat OLEFormat { get { return new OLEFormat(drawing); } }
    }

    public class OLEFormat
    {
        readonly ExcelDrawing drawing;
        internal OLEFormat(ExcelDrawing drawing) { this.drawing = drawing; }

        /// <summary>The control in the shape: its Value is the shape's text.</summary>
        public dynamic Object { get { return new OLEObject(drawing); } }
    }

    public class OLEObject
    {
        readonly ExcelDrawing drawing;
        internal OLEObject(ExcelDrawing drawing) { this.drawing = drawing; }

        public object Value
        {
            get { return (drawing as ExcelShape)?.Text; }
            set
            {
                ExcelShape shape = drawing as ExcelShape;
                if (shape == null) throw new InvalidOperationException("The shape holds no control.");
                shape.Text = Convert.ToString(value);
            }
        }
    }
}
