/*
 * A WinForms user control, exposed to COM, that draws bar, pie and line charts with ZedGraph from
 * delimited strings. Callers set style and data properties, then call DrawChart with a chart kind,
 * which checks an authorization marker and hands off to one of six builders. Each builder rebuilds
 * the control's panes from scratch. Data strings put "~C~" between items and "~R~" between series,
 * and any item that fails to parse becomes 0. Each builder first pushes the background color into
 * the shared GlobalClass.BColor, which every font and fill then reads. RKQ exposes an encrypted
 * per-instance GUID, and RKA sets the marker when the value written to it decrypts to that GUID.
 */
using System.ComponentModel;
using System.Windows.Forms;
using RalleRel.Classes;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using MIRCHART;
using ZedGraph;

namespace RalleRel
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients get no generated class interface and reach the
    /// control through chartinterface. The Guid and ProgId fix the class identity used when the
    /// type is registered.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8A366911-4E7F-4C07-A7E5-4D6E7D1866EC")]
    [Description("Miracle Chart")]
    [ProgId("RalleRel.MCHART")]
    [ComVisible(true)]
    public class MCHART : UserControl, chartinterface
    {
        #region Property Variables

        /// <summary>
        /// Main title text. It is empty by default, so a chart has no visible title until MainTitle
        /// is set.
        /// </summary>
        private string _mtitle = "";
        private bool _mbold;
        private bool _mitalic;

        /// <summary>
        /// Axis title texts shown on bar and line charts until XTitle and YTitle are set.
        /// </summary>
        private string _xtitle = "X Title";
        private string _ytitle = "Y Title";

        private bool _xybold;
        private bool _xyitalic;

        private bool _lbold;
        private bool _litalic;

        private bool _xylbold;
        private bool _xylitalic;

        /// <summary>
        /// Font family names. SetFontSpec skips any section whose name is blank, which leaves
        /// ZedGraph's own font in place for that section.
        /// </summary>
        private string _mfont = "Arial";
        private string _xyfont = "Arial";

        private string _lfont = "Arial";
        private string _xylfont = "Arial";

        /// <summary>
        /// Color strings in "R,G,B" form. An empty string splits into one part, so GetColor turns
        /// it into black.
        /// </summary>
        private string _mfcolor = "";
        private string _xyfcolor = "";
        private string _xylfcolor = "";

        /// <summary>
        /// Background as "R,G,B". A blank value leaves the shared GlobalClass.BColor as it was.
        /// </summary>
        private string _bcolor = "";
        /// <summary>
        /// Rotation in degrees of the x-axis tick labels. It defaults to 0, while the y labels
        /// default to 90.
        /// </summary>
        private float _xlangle;

        /// <summary>
        /// Single-series data, with items separated by "~C~". The labels name categories and the
        /// values are parsed as doubles.
        /// </summary>
        private string _sxlbl = "";
        private string _mxlbl = "";

        /// <summary>
        /// Y values for single charts and, with "~R~" between series, for multi charts.
        /// </summary>
        private string _sylbl = "";
        private string _mylbl = "";

        /// <summary>
        /// Series names. For pies they become the pie titles.
        /// </summary>
        private string _slegend = "";
        private string _mlegend = "";

        /// <summary>
        /// Default single-series color. It matches the initial sclr, which only changes when
        /// SeriesColor is set.
        /// </summary>
        private string _scolor = "255,0,0";
        /// <summary>
        /// Multi-series palette as "~C~"-separated "R,G,B" entries. The getter returns this string,
        /// but mclrs is rebuilt from it only when the setter runs.
        /// </summary>
        private string _mcolor =
            "255,0,0~C~0,128,0~C~128,0,128~C~255,20,147~C~0,0,128~C~0,0,255~C~0,255,0~C~128,0,0~C~210,105,30~C~244,164,96~C~255,255,0~C~238,130,238~C~255,99,71~C~245,222,179";

        /// <summary>
        /// Grid visibility, applied to both axes in the bar and line builders only.
        /// </summary>
        private bool _mjgrid = true;
        private bool _mngrid = true;

        /// <summary>
        /// Font sizes in points, passed straight to ZedGraph FontSpec.
        /// </summary>
        private float _mfsize = 9;

        private float _xyfsize = 9;

        private float _lfsize = 9;

        private float _xylfsize = 9;

        private float _ylangle = 90;

        /// <summary>
        /// Holds designer components so Dispose can release them. mchartcontrol is the ZedGraph
        /// control that every builder draws into.
        /// </summary>
        private IContainer components;
        private ZedGraphControl mchartcontrol;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// Each instance makes a fresh GUID challenge and keeps its encrypted form in rkq. An
        /// answer that matches one instance therefore does not match another instance's qkey.
        /// </summary>
        public MCHART()
        {
            InitializeComponent();
            qkey = Guid.NewGuid().ToString();

            rkq = Globalclass.rkEncrypt(qkey, Globalclass.enKey);
        }

        /// <summary>
        /// Read-only encrypted challenge a caller reads in order to produce the value for RKA.
        /// </summary>
        public string RKQ
        {
            get { return rkq; }
        }

        /// <summary>
        /// Write-only answer. The stored value is never read back through a getter.
        /// </summary>
        public string RKA
        {
            set
            {
                try
                {
                    rka = value;
                    // If decryption throws, the empty catch swallows it and isAuth keeps its
                    // current value.
                    akey = Globalclass.rkDecrypt(value, Globalclass.enKey);
                    // A match sets the marker that DrawChart checks. A mismatch leaves isAuth
                    // unchanged rather than clearing it.
                    if (qkey == akey) isAuth = "obnolor";
                }
                catch (Exception){ }
            }
        }

        #region Title Properties

        /// <summary>
        /// Title font settings are read by SetFontSpec and the pie builders at draw time. Changing
        /// them has no effect until the next DrawChart.
        /// </summary>
        public string MainFontName
        {
            get { return _mfont; }
            set { _mfont = value; }
        }

        public float MainFontSize
        {
            get { return (_mfsize); }
            set { _mfsize = value; }
        }

        public bool MainFontBold
        {
            get { return _mbold; }
            set { _mbold = value; }
        }

        public bool MainFontItalic
        {
            get { return _mitalic; }
            set { _mitalic = value; }
        }

        public string MainFontColor
        {
            get { return _mfcolor; }
            set { _mfcolor = value; }
        }

        public string MainTitle
        {
            get { return _mtitle; }
            set { _mtitle = value; }
        }

        #endregion

        #region Legend Properties

        /// <summary>
        /// Legend font settings. The legend text color is black in every builder.
        /// </summary>
        public string LegendFontName
        {
            get { return _lfont; }
            set { _lfont = value; }
        }

        public float LegendFontSize
        {
            get { return _lfsize; }
            set { _lfsize = value; }
        }

        public bool LegendFontBold
        {
            get { return _lbold; }
            set { _lbold = value; }
        }

        public bool LegendFontItalic
        {
            get { return _litalic; }
            set { _litalic = value; }
        }

        #endregion

        #region X and Y.. Labels

        /// <summary>
        /// Scale font settings apply to the tick labels on both axes.
        /// </summary>
        public string ScaleFontName
        {
            get { return _xylfont; }
            set { _xylfont = value; }
        }

        public float ScaleFontSize
        {
            get { return _xylfsize; }
            set { _xylfsize = value; }
        }

        public bool ScaleFontBold
        {
            get { return _xylbold; }
            set { _xylbold = value; }
        }

        public bool ScaleFontItalic
        {
            get { return _xylitalic; }
            set { _xylitalic = value; }
        }

        public string ScaleFontColor
        {
            get { return _xylfcolor; }
            set { _xylfcolor = value; }
        }

        #endregion

        #region Axis

        /// <summary>
        /// Axis font settings apply to the X and Y titles, which share one FontSpec.
        /// </summary>
        public string AxisFontName
        {
            get { return _xyfont; }
            set { _xyfont = value; }
        }

        public float AxisFontSize
        {
            get { return _xyfsize; }
            set { _xyfsize = value; }
        }

        public bool AxisFontBold
        {
            get { return _xybold; }
            set { _xybold = value; }
        }

        public bool AxisFontItalic
        {
            get { return _xyitalic; }
            set { _xyitalic = value; }
        }

        public string AxisFontColor
        {
            get { return _xyfcolor; }
            set { _xyfcolor = value; }
        }

        public string XTitle
        {
            get { return _xtitle; }
            set { _xtitle = value; }
        }

        public string YTitle
        {
            get { return _ytitle; }
            set { _ytitle = value; }
        }

        #endregion

        #region Background..

        /// <summary>
        /// Read by SetBackColor at the start of each builder, not when assigned.
        /// </summary>
        public string BackgroundColor
        {
            get { return _bcolor; }
            set { _bcolor = value; }
        }

        /// <summary>
        /// Used as the x-axis tick label angle in SetFontSpec.
        /// </summary>
        public float XScaleAngle
        {
            get { return _xlangle; }
            set { _xlangle = value; }
        }

        public float YScaleAngle
        {
            get { return _ylangle; }
            set { _ylangle = value; }
        }

        #endregion

        #region Other Preferences

        /// <summary>
        /// Copied to both axes' major and minor grids in the bar and line builders.
        /// </summary>
        public bool MajorGridVisible
        {
            get { return _mjgrid; }
            set { _mjgrid = value; }
        }

        public bool MinorGridVisible
        {
            get { return _mngrid; }
            set { _mngrid = value; }
        }

        #endregion

        #region Data

        /// <summary>
        /// For example "Jan~C~Feb~C~Mar" gives three category labels. In a pie these become the
        /// slice labels.
        /// </summary>
        public string SingleXLabels
        {
            get { return _sxlbl; }
            set { _sxlbl = value; }
        }

        /// <summary>
        /// Shared category labels for multi bar and multi line. In multi pie, "~R~" separates one
        /// label row per pie.
        /// </summary>
        public string MultiXLabels
        {
            get { return _mxlbl; }
            set { _mxlbl = value; }
        }

        /// <summary>
        /// For example "10~C~20~C~30" gives three values. A text item such as "n/a" becomes 0.
        /// </summary>
        public string SingleYValues
        {
            get { return _sylbl; }
            set { _sylbl = value; }
        }

        /// <summary>
        /// For example "1~C~2~R~3~C~4" gives two series of two values each.
        /// </summary>
        public string MultiYValues
        {
            get { return _mylbl; }
            set { _mylbl = value; }
        }

        /// <summary>
        /// Name of the single bar or line series, or the title of the single pie.
        /// </summary>
        public string SingleLegend
        {
            get { return _slegend; }
            set { _slegend = value; }
        }

        /// <summary>
        /// "~C~"-separated series names, or pie titles in multi pie. Missing entries become "".
        /// </summary>
        public string MultiLegend
        {
            get { return _mlegend; }
            set { _mlegend = value; }
        }

        /// <summary>
        /// Parsed single-series color used by the single bar and line builders.
        /// </summary>
        private Color sclr = Color.Red;

        /// <summary>
        /// Palette indexed modulo its length, so with 14 entries the 15th series reuses Red.
        /// </summary>
        private Color[] mclrs =
        {
            Color.Red, Color.Green, Color.Purple, Color.Pink, Color.Navy,
            Color.Blue, Color.Lime, Color.Maroon, Color.Chocolate, Color.SandyBrown,
            Color.Yellow, Color.Violet, Color.Tomato, Color.Wheat
        };

        /// <summary>
        /// Set a Single Color for Bar and Line...
        /// </summary>
        public string SeriesColor
        {
            // Returns the raw string even when it could not be parsed.
            get { return (_scolor); }
            set
            {
                _scolor = value;
                // GetColor1 keeps red when the string does not have three parts. For example
                // "0,0,255" gives blue, but "blue" stays red.
                sclr = GetColor1(_scolor, Color.Red);
            }
        }

        /// <summary>
        /// Set a Multiple Colors for Bar and Pie... 
        /// </summary>
        public string SeriesColors
        {
            get { return _mcolor; }
            set
            {
                try
                {
                    _mcolor = value;
                    // For example "255,0,0~C~0,0,255" splits into two entries, giving a two-color
                    // palette.
                    string[] cs = _mcolor.Split(new[] {"~C~"}, StringSplitOptions.None);
                    Color[] tc = new Color[cs.Length];

                    for (int i = 0; i < cs.Length; i++)
                    {
                        // An entry that cannot be read falls back to the old palette color at the
                        // same position. Past the old length, the fallback is a random color.
                        if (i < mclrs.Length) tc[i] = GetColor1(cs[i], mclrs[i]);
                        else tc[i] = GetColor1(cs[i], GetRandomColor());
                    }

                    // The palette length now equals the entry count, so the builders' modulo
                    // cycles over it. An empty string leaves a single color.
                    mclrs = tc;
                }
                catch (Exception) { }
            }
        }
        #endregion

        #endregion
        
        #region Miracle Chart Methods
    
        /// <summary>
        /// Writes the parsed color into the shared static GlobalClass.BColor. Every Fill created
        /// afterwards in this control reads that value, so this must run before the pane and font
        /// setup.
        /// </summary>
        void SetBackColor()
        {
            if (_bcolor.Trim() != "")
            {
                try
                {
                    string[] rgb = _bcolor.Split(new[] { ',' });

                    if (rgb.Length == 3)
                    {
                        int red = 255, green = 255, blue = 255;

                        // TryParse sets the out value to 0 on failure, so "abc,0,0" gives red 0
                        // rather than the 255 start value.
                        int.TryParse(rgb[0], out red);
                        int.TryParse(rgb[1], out green);
                        int.TryParse(rgb[2], out blue);

                        // FromArgb throws for parts outside 0–255, such as "300,0,0". The catch
                        // below then resets the background to white.
                        Color bc = Color.FromArgb(red, green, blue);
                          
                        // Set Global Back Color for Control
                        MIRCHART.GlobalClass.BColor = bc;
                    }
                }
                catch (Exception) { MIRCHART.GlobalClass.BColor =  Color.White; }
            }
        }

        /// <summary>
        /// Parses "R,G,B" for font colors. Anything without exactly three parts, or out of range,
        /// gives black.
        /// </summary>
        Color GetColor(string rgbstr)
        {
            try
            {
                string[] rgb = rgbstr.Split(new[] { ',' });

                Color clr;

                if (rgb.Length == 3)
                {
                    int red = 255, green = 255, blue = 255;

                    int.TryParse(rgb[0], out red);
                    int.TryParse(rgb[1], out green);
                    int.TryParse(rgb[2], out blue);

                    clr = Color.FromArgb(red, green, blue);
                }
                else
                    clr = Color.Black;

                return clr;
            }
            catch (Exception) { return Color.Black; }
        }
       
        /// <summary>
        /// Same parsing as GetColor, but it returns the caller's default instead of black. It is
        /// used to build sclr and mclrs.
        /// </summary>
        Color GetColor1(string rgbstr, Color def)
        {
            try
            {
                string[] rgb = rgbstr.Split(new[] { ',' });

                Color clr;

                if (rgb.Length == 3)
                {
                    int red = 255, green = 255, blue = 255;

                    int.TryParse(rgb[0], out red);
                    int.TryParse(rgb[1], out green);
                    int.TryParse(rgb[2], out blue);

                    clr = Color.FromArgb(red, green, blue);
                }
                else
                    clr = def;

                return clr;
            }
            catch (Exception) { return def; }
        }

        #endregion

        #region Random Color and Setting Propities of Graph.

        /// <summary>
        /// Next's upper bound is exclusive, so each channel falls in 0–254.
        /// </summary>
        Color GetRandomColor()
        {
            Random rnd = new Random();
            return Color.FromArgb(rnd.Next(0, 255), rnd.Next(0, 255), rnd.Next(0, 255));
        }

        /// <summary>
        /// Writes FontSpecs onto whatever mchartcontrol.GraphPane currently is. Builders call it
        /// after replacing the pane, and after SetBackColor so the text fills use the new
        /// background.
        /// </summary>
        void SetFontSpec()
        {
            // Setting Title Property
            if (MainFontName.Trim() != "")
            {
                FontSpec tspec = new FontSpec(MainFontName, MainFontSize, GetColor(MainFontColor), MainFontBold, MainFontItalic, false);
                tspec.Border.IsVisible = false;
                // Filling text boxes with the background color keeps them from showing as separate
                // boxes.
                tspec.Fill = new Fill(GlobalClass.BColor);
                mchartcontrol.GraphPane.Title.FontSpec = tspec;
            }

            // Setting XTitle and YTitle Property
            if (AxisFontName.Trim() != "")
            {
                FontSpec xyspec = new FontSpec(AxisFontName, AxisFontSize, GetColor(AxisFontColor), AxisFontBold, AxisFontItalic, false);
                xyspec.Border.IsVisible = false;
                xyspec.Fill = new Fill(GlobalClass.BColor);
                // One FontSpec object is shared by both axis titles, so changing it through one
                // axis also changes the other.
                mchartcontrol.GraphPane.XAxis.Title.FontSpec = mchartcontrol.GraphPane.YAxis.Title.FontSpec = xyspec;
            }

            // Setting Legend Property
            if (LegendFontName.Trim() != "")
            {
                FontSpec lgspec = new FontSpec(LegendFontName, LegendFontSize, Color.Black, LegendFontBold, LegendFontItalic, false);
                lgspec.Border.IsVisible = false;
                lgspec.Fill = new Fill(GlobalClass.BColor);
                mchartcontrol.GraphPane.Legend.FontSpec = lgspec;
            }

            // Scale Font 
            if (ScaleFontName.Trim() != "")
            {
                // The x and y scales get separate FontSpecs because their angles differ.
                FontSpec xylfont = new FontSpec(ScaleFontName, ScaleFontSize, GetColor(ScaleFontColor), ScaleFontBold, ScaleFontItalic, false);
                xylfont.Border.IsVisible = false;
                xylfont.Fill = new Fill(GlobalClass.BColor);
                xylfont.Angle = _xlangle;
                mchartcontrol.GraphPane.XAxis.Scale.FontSpec = xylfont;

                FontSpec xylfont1 = new FontSpec(ScaleFontName, ScaleFontSize, GetColor(ScaleFontColor), ScaleFontBold, ScaleFontItalic, false);
                xylfont1.Border.IsVisible = false;
                xylfont1.Fill = new Fill(GlobalClass.BColor);
                xylfont1.Angle = _ylangle;
                mchartcontrol.GraphPane.YAxis.Scale.FontSpec = xylfont1;
            }
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Chooses a builder by number: 1 bar, 2 multi bar, 3 pie, 4 multi pie, 5 line, 6 multi
        /// line. The single kinds use the Single* properties and the multi kinds use the Multi*
        /// ones.
        /// </summary>
        public void DrawChart(int gid)
        {
            // Returns without drawing unless isAuth holds the marker string.
            if (isAuth != "obnolor") return;
            // Any other gid falls through without drawing.
            switch (gid)
            {
                case 1: CreateBarGraph(_slegend, _sxlbl, _sylbl); break;
                case 2: CreateMultiBarGraph(_mlegend, _mxlbl, _mylbl); break;

                case 3: CreatePieGraph(_slegend, _sxlbl, _sylbl); break;
                case 4: CreateMultiPieGraph(_mlegend, _mxlbl, _mylbl); break;

                case 5: CreateLineGraph(_slegend, _sxlbl, _sylbl); break;
                case 6: CreateMultiLineGraph(_mlegend, _mxlbl, _mylbl); break;
            }
        }

        #region Bar Graphs

        /// <summary>
        /// Builds one bar series over text categories. Any exception in the body is swallowed,
        /// which can leave a partly built chart.
        /// </summary>
        public void CreateBarGraph(string Legend, string _xlbl, string _ylbl)
        {
            try
            {
                // The order matters: background first, then a fresh pane, then fonts, so every
                // fill picks up the new color.
                SetBackColor();

                // New panes discard earlier curves and any pie panes before drawing.
                mchartcontrol.MasterPane = new MasterPane();
                // The pane is sized to the control's current size when drawing starts.
                mchartcontrol.GraphPane = new GraphPane(new Rectangle(0, 0, Size.Width, Size.Height), "", "", "");
                mchartcontrol.GraphPane.Chart.Fill = new Fill(GlobalClass.BColor);

                SetFontSpec();

                mchartcontrol.GraphPane.Title.Text = _mtitle;
                mchartcontrol.GraphPane.XAxis.Title.Text = _xtitle;
                mchartcontrol.GraphPane.YAxis.Title.Text = _ytitle;

                // A text axis positions points by index and shows TextLabels instead of numbers.
                mchartcontrol.GraphPane.XAxis.Type = AxisType.Text;

                // Label and value counts may differ, because each list is split on its own.
                string[] xlb = _xlbl.Split(new[] { "~C~" }, StringSplitOptions.None);

                mchartcontrol.GraphPane.XAxis.Scale.TextLabels = xlb;
                // Turning MagAuto off stops ZedGraph from scaling tick labels by a power of ten,
                // so 5000 shows as 5000 rather than 5 with a multiplier.
                mchartcontrol.GraphPane.YAxis.Scale.MagAuto = false;

                string[] ylb = _ylbl.Split(new[] { "~C~" }, StringSplitOptions.None);
                double[] yb = new double[ylb.Length];

                for (int i = 0; i < ylb.Length; i++)
                {
                    // An empty or unparsable item becomes 0. An empty string therefore yields one
                    // bar of height 0.
                    double val = 0; double.TryParse(ylb[i], out val);
                    yb[i] = val;
                }

                // With no x values, the i-th y value is drawn at the i-th text label.
                mchartcontrol.GraphPane.AddBar(Legend, null, yb, sclr);

                mchartcontrol.GraphPane.YAxis.MajorGrid.IsVisible = _mjgrid;
                mchartcontrol.GraphPane.YAxis.MinorGrid.IsVisible = _mngrid;

                mchartcontrol.GraphPane.XAxis.MajorGrid.IsVisible = _mjgrid;
                mchartcontrol.GraphPane.XAxis.MinorGrid.IsVisible = _mngrid;

                // AxisChange recalculates scale ranges from the new data, and Refresh repaints the
                // control.
                mchartcontrol.GraphPane.AxisChange();
                mchartcontrol.Refresh();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds one bar series per "~R~" group. The groups share the x labels and sit side by
        /// side in each category.
        /// </summary>
        public void CreateMultiBarGraph(string Legend, string _xlbl, string _ylbl)
        {
            try
            {
                SetBackColor();
                
                mchartcontrol.MasterPane = new MasterPane();
                mchartcontrol.GraphPane = new GraphPane(new Rectangle(0, 0, Size.Width, Size.Height), "", "", "");
                mchartcontrol.GraphPane.Chart.Fill = new Fill(GlobalClass.BColor);

                SetFontSpec();  

                mchartcontrol.GraphPane.Title.Text = _mtitle;
                mchartcontrol.GraphPane.XAxis.Title.Text = _xtitle;
                mchartcontrol.GraphPane.YAxis.Title.Text = _ytitle;

                mchartcontrol.GraphPane.XAxis.Type = AxisType.Text;

                string[] xlb = _xlbl.Split(new[] { "~C~" }, StringSplitOptions.None);

                mchartcontrol.GraphPane.XAxis.Scale.TextLabels = xlb;
                mchartcontrol.GraphPane.YAxis.Scale.MagAuto = false;

                // For example "1~C~2~R~3~C~4" gives two series, [1,2] and [3,4].
                string[] ylb = _ylbl.Split(new[] { "~R~" }, StringSplitOptions.None);
                string[] legs = Legend.Split(new[] { "~C~" }, StringSplitOptions.None);

                for (int i = 0; i < ylb.Length; i++)
                {
                    string[] yarr = ylb[i].Split(new[] { "~C~" }, StringSplitOptions.None);
                    double[] yb = new double[yarr.Length];

                    for (int j = 0; j < yarr.Length; j++)
                    {
                        double val = 0;
                        double.TryParse(yarr[j], out val);
                        yb[j] = val;
                    }

                    // Extra series get an empty legend name. Colors cycle through mclrs by series
                    // index.
                    mchartcontrol.GraphPane.AddBar(i < legs.Length ? legs[i] : "", null, yb, mclrs[i % mclrs.Length]);
                }

                // Puts the major tics between labels, so each category's bar cluster sits between
                // two tics.
                mchartcontrol.GraphPane.XAxis.MajorTic.IsBetweenLabels = true;

                mchartcontrol.GraphPane.YAxis.MajorGrid.IsVisible = _mjgrid;
                mchartcontrol.GraphPane.YAxis.MinorGrid.IsVisible = _mngrid;

                mchartcontrol.GraphPane.XAxis.MajorGrid.IsVisible = _mjgrid;
                mchartcontrol.GraphPane.XAxis.MinorGrid.IsVisible = _mngrid;

                mchartcontrol.GraphPane.AxisChange();
                mchartcontrol.Refresh();
            }
            catch (Exception) { }
        }

        #endregion

        #region Pie Graphs

        /// <summary>
        /// Draws one pie inside a MasterPane. The main title sits on the MasterPane, and the Legend
        /// string becomes the pie's own title. There is no try here, so exceptions reach the
        /// caller.
        /// </summary>
        public void CreatePieGraph(string Legend, string _xlbl, string _ylbl)
        {
            SetBackColor();
              
            mchartcontrol.MasterPane = new MasterPane("", new Rectangle(0, 0, Size.Width, Size.Height));
            // Removes any default pane so that the only pane is the pie added below.
            mchartcontrol.MasterPane.PaneList.Clear();

            // Setting Title Property
            FontSpec tspec = new FontSpec(MainFontName, MainFontSize, GetColor(MainFontColor), MainFontBold, MainFontItalic, false);
            tspec.Border.IsVisible = false;
            tspec.Fill = new Fill(GlobalClass.BColor);
            mchartcontrol.MasterPane.Title.FontSpec = tspec;

            mchartcontrol.MasterPane.Title.Text = MainTitle;
            mchartcontrol.MasterPane.Title.IsVisible = true;

            mchartcontrol.MasterPane.Fill = new Fill(GlobalClass.BColor);
            mchartcontrol.MasterPane.Margin.All = 1;
            mchartcontrol.MasterPane.InnerPaneGap = 0;
            // Makes the legend entries line up across panes, which matters once there are several
            // pies.
            mchartcontrol.MasterPane.IsUniformLegendEntries = true;

            GraphPane myPane = new GraphPane();

            myPane.Chart.Fill = new Fill(GlobalClass.BColor);
            myPane.Fill = new Fill(GlobalClass.BColor);
            myPane.Legend.Position = LegendPos.BottomCenter;

            myPane.Legend.FontSpec = new FontSpec(LegendFontName, LegendFontSize, Color.Black, LegendFontBold, LegendFontItalic, false);
            myPane.Legend.FontSpec.Border.IsVisible = false;
            myPane.Legend.FontSpec.Fill = new Fill(GlobalClass.BColor);
            myPane.Legend.Fill = new Fill(GlobalClass.BColor);

            myPane.Title.FontSpec = new FontSpec(LegendFontName, LegendFontSize, Color.Black, LegendFontBold, LegendFontItalic, false);
            myPane.Title.FontSpec.Border.IsVisible = false;
            // The Legend string titles the pie pane using the legend font.
            myPane.Title.Text = Legend;
            myPane.Title.FontSpec.Fill = new Fill(GlobalClass.BColor);

            string[] _xlb = _xlbl.Split(new[] { "~C~" }, StringSplitOptions.None);
            string[] _ylb = _ylbl.Split(new[] { "~C~" }, StringSplitOptions.None);

            for (int i = 0; i < _ylb.Length; i++)
            {
                double val = 0; double.TryParse(_ylb[i], out val);
                // Each slice is shaded from its palette color toward white at 45 degrees and is
                // not pulled out. Slices past the label count get an empty label.
                myPane.AddPieSlice(val, mclrs[i % mclrs.Length], Color.White, 45f, 0, i < _xlb.Length ? _xlb[i] : "");
            }

            mchartcontrol.MasterPane.Add(myPane);

            // The Graphics object is used only for layout and is disposed when done.
            using (Graphics g = CreateGraphics())
            {
                // ForceSquare keeps the single pie pane square within the control.
                mchartcontrol.MasterPane.SetLayout
                    (g, PaneLayout.ForceSquare);

                mchartcontrol.MasterPane.AxisChange();
            }

            mchartcontrol.ResumeLayout();
            mchartcontrol.Refresh();
        }

        /// <summary>
        /// Draws one pie per "~R~" group of values, laid out in a grid on the MasterPane. Legend
        /// supplies the "~C~"-separated pie titles.
        /// </summary>
        public void CreateMultiPieGraph(string Legend, string _xlbl, string _ylbl)
        {
            SetBackColor();

            mchartcontrol.MasterPane = new MasterPane("", new Rectangle(0, 0, Size.Width, Size.Height));
            mchartcontrol.MasterPane.PaneList.Clear();

            // Setting Title Property
            FontSpec tspec = new FontSpec(MainFontName, MainFontSize, GetColor(MainFontColor), MainFontBold, MainFontItalic, false);
            tspec.Border.IsVisible = false;
            tspec.Fill = new Fill(GlobalClass.BColor);
            mchartcontrol.MasterPane.Title.FontSpec = tspec;

            mchartcontrol.MasterPane.Title.Text = MainTitle;
            mchartcontrol.MasterPane.Title.IsVisible = true;

            mchartcontrol.MasterPane.Fill = new Fill(GlobalClass.BColor);
            mchartcontrol.MasterPane.Margin.All = 1;
            mchartcontrol.MasterPane.InnerPaneGap = 1;
            mchartcontrol.MasterPane.IsUniformLegendEntries = true;

            string[] _ttl = Legend.Split(new[] { "~C~" }, StringSplitOptions.None);

            // For example "A~C~B~R~C~D" gives two label rows, one per pie, matching the value
            // groups.
            string[] _xlb = _xlbl.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] _ylb = _ylbl.Split(new[] { "~R~" }, StringSplitOptions.None);
            
            for (int i = 0; i < _ylb.Length; i++)
            {
                // k restarts for each pie, so the same slice position has the same color in every
                // pie.
                int k = 0;
                GraphPane myPane = new GraphPane();
                
                myPane.Fill = new Fill(GlobalClass.BColor);
                myPane.Chart.Fill = new Fill(GlobalClass.BColor);
                myPane.Legend.Position = LegendPos.BottomCenter;
                
                myPane.Legend.FontSpec = new FontSpec(LegendFontName, LegendFontSize, Color.Black, LegendFontBold, LegendFontItalic, false);
                myPane.Legend.FontSpec.Border.IsVisible = false;
                myPane.Legend.FontSpec.Fill = new Fill(GlobalClass.BColor);
                myPane.Legend.Fill = new Fill(GlobalClass.BColor);

                myPane.Title.FontSpec = new FontSpec(LegendFontName, LegendFontSize, Color.Black, LegendFontBold, LegendFontItalic, false);
                myPane.Title.FontSpec.Border.IsVisible = false;
                myPane.Title.Text = i < _ttl.Length ? _ttl[i] : "";
                myPane.Title.FontSpec.Fill = new Fill(GlobalClass.BColor);

                // A pie without a label row gets one "" label, so all of its slices are unlabeled.
                string[] _xl = (i < _xlb.Length ? _xlb[i] : "").Split(new[] { "~C~" }, StringSplitOptions.None);
                string[] _yl = _ylb[i].Split(new[] { "~C~" }, StringSplitOptions.None);

                for (int j = 0; j < _yl.Length; j++)
                {
                    double val = 0; double.TryParse(_yl[j], out val);
                    myPane.AddPieSlice(val, mclrs[k % mclrs.Length], Color.White, 45f, 0, j < _xl.Length ? _xl[j] : ""); k++;
                }

                mchartcontrol.MasterPane.Add(myPane);
            }

            using (Graphics g = CreateGraphics())
            {
                // SquareColPreferred arranges the panes in a near-square grid and favors columns,
                // so three pies might share two rows.
                mchartcontrol.MasterPane.SetLayout
                    (g, PaneLayout.SquareColPreferred);

                mchartcontrol.MasterPane.AxisChange();
            }

            mchartcontrol.ResumeLayout();
            mchartcontrol.Refresh();
        }

        #endregion

        #region Line Graphs

        /// <summary>
        /// Builds one line series. Unlike the bar builders, it does not replace the MasterPane and
        /// has no try, so exceptions reach the caller.
        /// </summary>
        public void CreateLineGraph(string Legend, string _xlbl, string _ylbl)
        {
            SetBackColor();
          
            mchartcontrol.GraphPane = new GraphPane(new Rectangle(0, 0, Size.Width, Size.Height), "", "", "");
            mchartcontrol.GraphPane.Chart.Fill = new Fill(GlobalClass.BColor);

            SetFontSpec();   

            mchartcontrol.GraphPane.Title.Text = _mtitle;
            mchartcontrol.GraphPane.XAxis.Title.Text = _xtitle;
            mchartcontrol.GraphPane.YAxis.Title.Text = _ytitle;

            mchartcontrol.GraphPane.XAxis.Type = AxisType.Text;

            string[] xlb = _xlbl.Split(new[] { "~C~" }, StringSplitOptions.None);

            mchartcontrol.GraphPane.XAxis.Scale.TextLabels = xlb;
            mchartcontrol.GraphPane.YAxis.Scale.MagAuto = false;

            string[] ylb = _ylbl.Split(new[] { "~C~" }, StringSplitOptions.None);
            double[] yb = new double[ylb.Length];

            for (int i = 0; i < ylb.Length; i++)
            {
                double val = 0; double.TryParse(ylb[i], out val);
                yb[i] = val;
            }

            // AddCurve with null x values places the points by index on the text axis, using sclr
            // for both line and symbols.
            LineItem crv = mchartcontrol.GraphPane.AddCurve(Legend, null, yb, sclr);
            // White symbol fill draws hollow markers.
            crv.Symbol.Fill = new Fill(Color.White);
       
            mchartcontrol.GraphPane.YAxis.MajorGrid.IsVisible = _mjgrid;
            mchartcontrol.GraphPane.YAxis.MinorGrid.IsVisible = _mngrid;
                
            mchartcontrol.GraphPane.XAxis.MajorGrid.IsVisible = _mjgrid;
            mchartcontrol.GraphPane.XAxis.MinorGrid.IsVisible = _mngrid;
            
            mchartcontrol.GraphPane.AxisChange();
            mchartcontrol.Refresh();
        }

        /// <summary>
        /// Builds one line per "~R~" group. Names come from Legend and colors cycle through mclrs
        /// by series index.
        /// </summary>
        public void CreateMultiLineGraph(string Legend, string _xlbl, string _ylbl)
        {
            SetBackColor();
           
            mchartcontrol.GraphPane = new GraphPane(new Rectangle(0, 0, Size.Width, Size.Height), "", "", "");
            mchartcontrol.GraphPane.Chart.Fill = new Fill(GlobalClass.BColor);

            SetFontSpec();    

            mchartcontrol.GraphPane.Title.Text = _mtitle;
            mchartcontrol.GraphPane.XAxis.Title.Text = _xtitle;
            mchartcontrol.GraphPane.YAxis.Title.Text = _ytitle;

            mchartcontrol.GraphPane.XAxis.Type = AxisType.Text;

            string[] xlb = _xlbl.Split(new[] { "~C~" }, StringSplitOptions.None);

            mchartcontrol.GraphPane.XAxis.Scale.TextLabels = xlb;
            mchartcontrol.GraphPane.YAxis.Scale.MagAuto = false;

            string[] legs = Legend.Split(new[] { "~C~" }, StringSplitOptions.None);
            string[] ylb = _ylbl.Split(new[] { "~R~" }, StringSplitOptions.None);
            
            for (int i = 0; i < ylb.Length; i++)
            {
                string[] yarr = ylb[i].Split(new[] { "~C~" }, StringSplitOptions.None);
                double[] yb = new double[yarr.Length];
                
                for (int j = 0; j < yarr.Length; j++)
                {
                    double val = 0; double.TryParse(yarr[j], out val);
                    yb[j] = val;
                }

                // Series past the legend count get an empty name.
                LineItem crv = mchartcontrol.GraphPane.AddCurve(i < legs.Length ? legs[i] : "", null, yb, mclrs[i % mclrs.Length]);
                crv.Symbol.Fill = new Fill(Color.White);
             }

            mchartcontrol.GraphPane.YAxis.MajorGrid.IsVisible = _mjgrid;
            mchartcontrol.GraphPane.YAxis.MinorGrid.IsVisible = _mngrid;
                
            mchartcontrol.GraphPane.XAxis.MajorGrid.IsVisible = _mjgrid;
            mchartcontrol.GraphPane.XAxis.MinorGrid.IsVisible = _mngrid;
           
            mchartcontrol.GraphPane.AxisChange();
            mchartcontrol.Refresh();
        }

        #endregion

        #endregion

        #region COM
        /// <summary>
        /// rkq holds the encrypted challenge and qkey the plain GUID. rka and akey hold the last
        /// answer and its decrypted form. DrawChart compares isAuth with the marker string.
        /// </summary>
        private string rkq = "";
        private string rka = "";
        private string qkey = "";
        private string akey = "";
        private string isAuth = "obnolor";

        /// <summary>
        /// Called during COM registration. It delegates the control's registration to
        /// ActiveXHelper.
        /// </summary>
        [ComRegisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Register(Type t)
        {
            try
            {
                ActiveXHelper.RegasmRegisterControl(t);
            }
            catch (Exception ex)
            {
                // The message is printed and the exception rethrown, so a failed registration is
                // still reported as a failure.
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Called during COM unregistration. It undoes the registration made by Register.
        /// </summary>
        [ComUnregisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Unregister(Type t)
        {
            try
            {
                ActiveXHelper.RegasmUnregisterControl(t);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        #endregion
        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on an explicit Dispose, not on finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            mchartcontrol = new ZedGraphControl();
            SuspendLayout();
            // 
            // mchartcontrol
            // 
            mchartcontrol.Dock = DockStyle.Fill;
            mchartcontrol.ForeColor = Color.Red;
            mchartcontrol.IsEnableHZoom = false;
            mchartcontrol.IsEnableVZoom = false;
            mchartcontrol.IsShowPointValues = true;
            mchartcontrol.Location = new Point(0, 0);
            mchartcontrol.Name = "mchartcontrol";
            mchartcontrol.ScrollGrace = 0;
            mchartcontrol.ScrollMaxX = 0;
            mchartcontrol.ScrollMaxY = 0;
            mchartcontrol.ScrollMaxY2 = 0;
            mchartcontrol.ScrollMinX = 0;
            mchartcontrol.ScrollMinY = 0;
            mchartcontrol.ScrollMinY2 = 0;
            mchartcontrol.Size = new Size(349, 205);
            mchartcontrol.TabIndex = 0;
            mchartcontrol.TabStop = false;
            // 
            // MCHART
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mchartcontrol);
            Name = "MCHART";
            Size = new Size(349, 205);
            ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
