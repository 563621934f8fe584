using System;
using System.Runtime.InteropServices;

namespace RalleRel
{
	[Guid("8F2FC93F-5F9F-4C8B-A640-2F1CDC607EE5")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface chartinterface
	{
		string RKQ { get; }

		string RKA { set; }

		string MainFontName { get; set; }

		float MainFontSize { get; set; }

		bool MainFontBold { get; set; }

		bool MainFontItalic { get; set; }

		string MainFontColor { get; set; }

		string MainTitle { get; set; }

		string LegendFontName { get; set; }

		float LegendFontSize { get; set; }

		bool LegendFontBold { get; set; }

		bool LegendFontItalic { get; set; }

		string ScaleFontName { get; set; }

		float ScaleFontSize { get; set; }

		bool ScaleFontBold { get; set; }

		bool ScaleFontItalic { get; set; }

		string ScaleFontColor { get; set; }

		string AxisFontName { get; set; }

		float AxisFontSize { get; set; }

		bool AxisFontBold { get; set; }

		bool AxisFontItalic { get; set; }

		string AxisFontColor { get; set; }

		string XTitle { get; set; }

		string YTitle { get; set; }

		string BackgroundColor { get; set; }

		float XScaleAngle { get; set; }

		float YScaleAngle { get; set; }

		bool MajorGridVisible { get; set; }

		bool MinorGridVisible { get; set; }

		string SingleXLabels { get; set; }

		string MultiXLabels { get; set; }

		string SingleYValues { get; set; }

		string MultiYValues { get; set; }

		string SingleLegend { get; set; }

		string MultiLegend { get; set; }

		string SeriesColor { get; set; }

		string SeriesColors { get; set; }

		void DrawChart(int gid);

		void CreateBarGraph(string Legend, string _xlbl, string _ylbl);

		void CreateMultiBarGraph(string Legend, string _xlbl, string _ylbl);

		void CreatePieGraph(string Legend, string _xlbl, string _ylbl);

		void CreateMultiPieGraph(string Legend, string _xlbl, string _ylbl);

		void CreateLineGraph(string Legend, string _xlbl, string _ylbl);

		void CreateMultiLineGraph(string Legend, string _xlbl, string _ylbl);
	}
}
