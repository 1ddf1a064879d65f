// Stand-in for the Welririx framework (which cannot be had): charts. A renderer is not rebuilt: each chart is drawn as a
// plain table of its items' labels and values.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace Welririx.UI.Web.Controls.Charts
{
	public abstract class Chart
	{
		public string Title { get; set; }

		protected abstract IEnumerable<string> Header { get; }
		protected abstract IEnumerable<KeyValuePair<string, IEnumerable<double?>>> Rows { get; }

		internal void Render(HtmlTextWriter writer)
		{
			writer.Write("<table border=\"1\" class=\"chart\"><caption>" + HttpUtility.HtmlEncode(Title) + "</caption><tr><th></th>");
			foreach (string label in Header)
			{
				writer.Write("<th>" + HttpUtility.HtmlEncode(label) + "</th>");
			}
			writer.Write("</tr>");
			foreach (KeyValuePair<string, IEnumerable<double?>> row in Rows)
			{
				writer.Write("<tr><th>" + HttpUtility.HtmlEncode(row.Key) + "</th>");
				foreach (double? value in row.Value)
				{
					writer.Write("<td>" + (value.HasValue ? value.Value.ToString("N2", CultureInfo.InvariantCulture) : "") + "</td>");
				}
				writer.Write("</tr>");
			}
			writer.Write("</table>");
		}
	}

	public abstract class GridChart : Chart
	{
		public class XLabelItem
		{
			public XLabelItem(double value, string label)
			{
				Value = value;
				Label = label;
			}

			public double Value { get; private set; }
			public string Label { get; private set; }
		}

		public string XLabel { get; set; }
		public string YLabel { get; set; }
	}

	public class BarChart : GridChart
	{
		public class BarChartItem
		{
			private readonly List<double> values = new List<double>();

			public string Label { get; set; }
			public List<double> Values { get { return values; } }
		}

		private readonly List<string> xLabels = new List<string>();
		private readonly List<BarChartItem> items = new List<BarChartItem>();

		public List<string> XLabels { get { return xLabels; } }
		public List<BarChartItem> Items { get { return items; } }

		protected override IEnumerable<string> Header { get { return xLabels; } }

		protected override IEnumerable<KeyValuePair<string, IEnumerable<double?>>> Rows
		{
			get { return items.Select(i => new KeyValuePair<string, IEnumerable<double?>>(i.Label, i.Values.Select(v => (double?)v))); }
		}
	}

	public class LineChart : GridChart
	{
		public enum XLabelFormatType
		{
			Auto,
			Custom
		}

		public class LineChartItem
		{
			private readonly List<double[]> points = new List<double[]>();

			public string Label { get; set; }
			/// <summary>Each point is { x, y }.</summary>
			public List<double[]> Points { get { return points; } }
		}

		private readonly List<XLabelItem> customXLabels = new List<XLabelItem>();
		private readonly List<LineChartItem> items = new List<LineChartItem>();

		public XLabelFormatType XLabelFormat { get; set; }
		public List<XLabelItem> CustomXLabels { get { return customXLabels; } }
		public List<LineChartItem> Items { get { return items; } }

		private IEnumerable<double> X
		{
			get
			{
				return XLabelFormat == XLabelFormatType.Custom ? customXLabels.Select(l => l.Value)
					: items.SelectMany(i => i.Points.Select(p => p[0])).Distinct().OrderBy(x => x);
			}
		}

		protected override IEnumerable<string> Header
		{
			get { return X.Select(x => XLabelFormat == XLabelFormatType.Custom ? customXLabels.First(l => l.Value == x).Label : x.ToString(CultureInfo.InvariantCulture)); }
		}

		protected override IEnumerable<KeyValuePair<string, IEnumerable<double?>>> Rows
		{
			get
			{
				return items.Select(i => new KeyValuePair<string, IEnumerable<double?>>(i.Label,
					X.Select(x => i.Points.Where(p => p[0] == x).Select(p => (double?)p[1]).FirstOrDefault())));
			}
		}
	}

	public class PieChart : Chart
	{
		public class PieChartItem
		{
			public string Label { get; set; }
			public double Value { get; set; }
		}

		private readonly List<PieChartItem> items = new List<PieChartItem>();

		public List<PieChartItem> Items { get { return items; } }

		protected override IEnumerable<string> Header { get { return new[] { "Value", "%" }; } }

		protected override IEnumerable<KeyValuePair<string, IEnumerable<double?>>> Rows
		{
			get
			{
				double total = items.Sum(i => i.Value);
				return items.Select(i => new KeyValuePair<string, IEnumerable<double?>>(i.Label, new double?[] { i.Value, total == 0 ? 0 : i.Value / total * 100 }));
			}
		}
	}

	public class ChartControl : Control
	{
		public int PixelHeight { get; set; }
		public int PixelWidth { get; set; }
		public Chart Chart { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			if (Chart != null)
			{
				Chart.Render(writer);
			}
		}
	}
}
