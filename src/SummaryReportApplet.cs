/*
 * Runs the scenario summary reports across two pages: a criteria page, where the user picks an
 * analysis, a scenario and a chart type, and a chart page chosen by report type. The report type,
 * scenario key, chart type and a flag for reports opened from a scenario are saved between
 * requests. The InitView overloads set the report type, and the two-argument overload opens a
 * window directly for a given scenario. OnSearch loads the matching scenarios, keeps the first
 * one's key and switches to the chart page. InitialLoad then tells the pages apart by URL and
 * either sets up the criteria controls or builds a pie, bar or line chart from cost group or cash
 * flow summaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.Charts;

namespace Welririx.AssetManagement.LCA
{
	public class SummaryReportApplet : Welririx.UI.Web.VisualApplet
	{
		#region enumeration
		/// <summary>
		/// The summaryType strings passed to InitView are matched exactly against these names.
		/// </summary>
		public enum ReportTypes
		{
			AnalysisCostSummary,
			CostGroupSummary,
			CashFlowSummary
		}
		#endregion

		#region protected variables
		protected ReportTypes m_reportType;
		protected int m_scenarioKey;
		/// <summary>
		/// Set only by InitView(summaryType, scenarioKey); when true, InitialLoad removes the
		/// Preferences button from the chart page's navigation bar.
		/// </summary>
		protected bool m_fromScenario;
		/// <summary>
		/// Holds the ddbChartType value. InitialLoad upper-cases it and compares it with "BAR" and
		/// "LINE"; any other value builds no chart.
		/// </summary>
		protected string m_chartType = "";
		#endregion
		#region protected properties

		protected override string PageUrl
		{
			get
			{
				return PagePath + "/SummaryReportCriteria.aspx";
			}
		}
		/// <summary>
		/// For a value outside the three cases, url stays empty and only PagePath is returned.
		/// </summary>
		protected string ChartPage
		{
			get
			{
				string url = "";
				switch (m_reportType)
				{
					case ReportTypes.AnalysisCostSummary:
						url = "/AnalysisSummaryReport.aspx";
						break;
					case ReportTypes.CashFlowSummary:
						url = "/CashFlowSummaryReport.aspx";
						break;
					case ReportTypes.CostGroupSummary:
						url = "/CostGroupSummaryReport.aspx";
						break;
				}
				return PagePath + url;
			}
		}

		/// <summary>
		/// Opened by the two-argument InitView for every report type except CostGroupSummary.
		/// </summary>
		protected string ScenarioCriteriaPage
		{
			get
			{
				return PagePath + "/ScenarioReportCriteria.aspx";
			}
		}
		#endregion

		protected override void SaveStateSettings()
		{
			SaveStateValue("chartType", m_chartType);
			SaveStateValue("scenarioKey", m_scenarioKey);
			SaveStateValue("reportType", m_reportType);
			SaveStateValue("fromScenario", m_fromScenario);
			base.SaveStateSettings();
		}

		protected override Result RetrieveStateSettings()
		{
			m_chartType = GetStateValue<string>("chartType");
			m_scenarioKey = GetStateValue<int>("scenarioKey");
			m_reportType = GetStateValue<ReportTypes>("reportType");
			m_fromScenario = GetStateValue<bool>("fromScenario");
			return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue("chartType");
			ClearStateValue("scenarioKey");
			ClearStateValue("reportType");
			ClearStateValue("fromScenario");
			base.CleanUpStateSettings();
		}

		#region applet methods
		protected override Welririx.Core.Result InitialLoad()
		{
			Result result = Result.Success;

			try
			{
				result += base.InitialLoad();

				// All three chart pages end in "SummaryReport.aspx", while
				// "SummaryReportCriteria.aspx" does not contain that text, so each page reaches
				// only one branch.
				if (Page.ViewPage.Contains("SummaryReport.aspx"))
				{
					if (m_fromScenario)
					{
                        NavigationBar navBar;
                        navBar = FindControl<NavigationBar>("NavBar");
                        if (navBar != null)
						{
							int index = navBar.Items.FindButton(Welririx.UI.Web.Controls.Button.PredefinedButtons.Preferences);
							if (index != -1)
							{
								navBar.Items.RemoveAt(index);
							}
						}
					}

					// set the chart control, build and set the chart
					ChartControl chart = FindControl<ChartControl>("cc1");
					if (chart != null)
					{
						// The scenario is loaded again from the saved key on every chart page
						// load; a failed LoadByKey adds to result, but chart building still goes
						// on.
						IScenario scenario = NewComponent<IScenario>();
						scenario.ScenarioKey = m_scenarioKey;
						result += scenario.LoadByKey();
						// 1000 x 700 is the default size; the pie chart replaces it with 500 x 500
						// after it is built.
						chart.PixelHeight = 700;
						chart.PixelWidth = 1000;
						if (m_reportType == ReportTypes.CostGroupSummary)
						{
							result += BuildPieChart(ref chart, scenario);
							chart.PixelHeight = 500;
							chart.PixelWidth = 500;
						}
						else if (m_reportType == ReportTypes.AnalysisCostSummary)
						{
							// The chart type matters only for the analysis cost and cash flow
							// reports; the cost group report always gets a pie chart.
							switch (m_chartType.ToUpper())
							{
								case "BAR":
									result += BuildBarChart(ref chart, scenario);
									break;
								case "LINE":
									result += BuildLineChart(ref chart, scenario);
									break;
							}
						}
						else if (m_reportType == ReportTypes.CashFlowSummary)
						{
							switch (m_chartType.ToUpper())
							{
								case "BAR":
									result += BuildCashFlowBarChart(ref chart, scenario);
									break;
								case "LINE":
									result += BuildCashFlowLineChart(ref chart, scenario);
									break;
							}
						}
					}
				}
				else if (Page.ViewPage.Contains("SummaryReportCriteria.aspx"))
				{
					// A cost group report has a single chart form, so the chart type dropdown is
					// hidden and disabled.
					if (m_reportType == ReportTypes.CostGroupSummary)
					{
                        DropDownBox ddb;
                        ddb = FindControl<DropDownBox>("ddbChartType");
						if (ddb != null)
						{
							ddb.Visible = false;
							ddb.Enabled = false;
						}
					}

					string title = "";
					switch (m_reportType)
					{
						case ReportTypes.AnalysisCostSummary:
							title = LoadLocalString("AnalysisCostSummary");
							break;
						case ReportTypes.CashFlowSummary:
							title = LoadLocalString("CashFlowSummary");
							break;
						case ReportTypes.CostGroupSummary:
							title = LoadLocalString("CostGroupSummary");
							break;
					}

					result += SetViewTabTitle(title);

					// The key stays 0 until a scenario is chosen, so the name boxes are prefilled
					// only for a known scenario.
					if (m_scenarioKey > 0)
					{
						IScenario scenario = NewComponent<IScenario>();
						scenario.ScenarioKey = m_scenarioKey;
						result += scenario.LoadByKey();
						
						EditBox eb = FindControl<EditBox>("ebAnalysisName");
						if (eb != null)
						{
							eb.Text = scenario.Analysis.AnalysisName;
						}

						eb = FindControl<EditBox>("ebScenarioName");
						if (eb != null)
						{
							eb.Text = scenario.ScenarioName;
						}
					}
				}
			}
			catch (Exception err)
			{
				// Any exception is shown in an error box, and the result gathered up to that point
				// is still returned.
				OpenErrorBox(err);
			}

			return result;
		}

		public override Result InitView()
		{
			Result result = Result.Success;

			result = SetViewPage(PageUrl);

			return result;
		}

		/// <summary>
		/// An unknown summaryType leaves m_reportType at its previous value.
		/// </summary>
		public Result InitView(string summaryType)
		{
			switch (summaryType)
			{
				case "AnalysisCostSummary":
					m_reportType = ReportTypes.AnalysisCostSummary;
					break;
				case "CostGroupSummary":
					m_reportType = ReportTypes.CostGroupSummary;
					break;
				case "CashFlowSummary":
					m_reportType = ReportTypes.CashFlowSummary;
					break;
			}

			return InitView();
		}

		/// <summary>
		/// Unlike the single-argument overload, an unknown summaryType falls back to
		/// AnalysisCostSummary here.
		/// </summary>
		public Result InitView(string summaryType, int scenarioKey)
		{
			Result result = Result.Success;

			m_scenarioKey = scenarioKey;
			m_fromScenario = true;

			switch (summaryType)
			{
				case "AnalysisCostSummary":
					m_reportType = ReportTypes.AnalysisCostSummary;
					break;
				case "CostGroupSummary":
					m_reportType = ReportTypes.CostGroupSummary;
					break;
				case "CashFlowSummary":
					m_reportType = ReportTypes.CashFlowSummary;
					break;
				default:
					m_reportType = ReportTypes.AnalysisCostSummary;
					break;
			}

			// A cost group report needs no chart type, so it goes straight to its chart page;
			// other types open the criteria page first.
			if (m_reportType == ReportTypes.CostGroupSummary)
			{
				result += OpenWindow(ChartPage, 570, 636);
			}
			else
			{
				result += OpenWindow(ScenarioCriteriaPage, 1050, 886);
			}
			
			return result;
		}
		#endregion
		#region build chart
		/// <summary>
		/// Builds one slice per cost group. Each slice value is the first column of the first row
		/// of the group's projected, non-yearly cost summary; a group whose summary has no rows
		/// adds a slice with Value left unset.
		/// </summary>
		protected Result BuildPieChart(ref ChartControl chart, IScenario scenario)
		{
			Result result = Result.Success;

			PieChart pieChart = new PieChart();

			pieChart.Title = scenario.ScenarioName;
			DataSet ds = null;

			foreach (ICostGroup costGroup in scenario.CostGroups)
			{
				PieChart.PieChartItem pe = new PieChart.PieChartItem();
				pe.Label = costGroup.GroupName;
				result += costGroup.GetCostSummary(ref ds, CostItemType.Projected, false);
				if (ds != null)
				{
					if (ds.Tables.Count > 0)
					{
						if (ds.Tables[0].Rows.Count > 0)
						{
							pe.Value = Converter.CastToDouble(ds.Tables[0].Rows[0].ItemArray[0]);
						}
					}
				}
				pieChart.Items.Add(pe);
			}

			chart.Chart = pieChart;

			return result;
		}

		/// <summary>
		/// Builds one line per cost group from its yearly projected summary, reading column 0 as
		/// cost and column 1 as year, plus a total line that adds costs by year across groups. For
		/// example, group A at 2020 with 100 and group B at 2020 with 50 give the total point
		/// (2020, 150).
		/// </summary>
		protected Result BuildLineChart(ref ChartControl chart, IScenario scenario)
		{
			Result result = Result.Success;

			LineChart lineChart = new LineChart();

			lineChart.Title = scenario.ScenarioName;
			lineChart.XLabel = LoadLocalString("Years");
			lineChart.YLabel = LoadLocalString("Costs");
			lineChart.XLabelFormat = LineChart.XLabelFormatType.Custom;

			// add x labels
			for (int i = scenario.StartYear; i < scenario.EndYear + 1; i++)
			{
				lineChart.CustomXLabels.Add(new Welririx.UI.Web.Controls.Charts.GridChart.XLabelItem(i, i.ToString()));
			}

			// create a line item and points for each cost group
			// create a line item and points for the total
			LineChart.LineChartItem lcLine;
			

			LineChart.LineChartItem totalLine = new LineChart.LineChartItem();
			Dictionary<double, double> dictYearlyCost = new Dictionary<double, double>();

			double cost;
			double year;

			DataSet ds = null;

			foreach (ICostGroup costGroup in scenario.CostGroups)
			{
				lcLine = new LineChart.LineChartItem();
				lcLine.Label = costGroup.GroupName;
				result += costGroup.GetCostSummary(ref ds, CostItemType.Projected, true);
				if (ds != null)
				{
					if (ds.Tables.Count > 0)
					{
						foreach (DataRow row in ds.Tables[0].Rows)
						{
							cost = Converter.CastToDouble(row[0]);
							year = Converter.CastToDouble(row[1]);

							lcLine.Points.Add(new double[] {year, cost});

							// store total
							if (dictYearlyCost.ContainsKey(year))
							{
								dictYearlyCost[year] = dictYearlyCost[year] + cost;
							}
							else
							{
								dictYearlyCost.Add(year, cost);
							}
						}
					}
				}

				lineChart.Items.Add(lcLine);
			}

			// add total line
			string total = LoadLocalString("TotalCost");
			totalLine.Label = total;

			foreach (KeyValuePair<double, double> kvp in dictYearlyCost)
			{
				totalLine.Points.Add(new double[] { kvp.Key, kvp.Value });
			}

			lineChart.Items.Add(totalLine);

			chart.Chart = lineChart;

			return result;
		}

		/// <summary>
		/// Sums totals by row position, not by year: the n-th row of each group adds into total
		/// slot n. For example, group A with rows 100 and 200 and group B with one row of 10 give
		/// totals 110 and 200. Values match the year labels only by their order.
		/// </summary>
		protected Result BuildBarChart(ref ChartControl chart, IScenario scenario)
		{
			Result result = Result.Success;

			BarChart barChart = new BarChart();

			barChart.Title = scenario.ScenarioName;
			barChart.XLabel = LoadLocalString("Years");
			barChart.YLabel = LoadLocalString("Costs");

			// add x labels
			for (int i = scenario.StartYear; i < scenario.EndYear + 1; i++)
			{
				barChart.XLabels.Add(i.ToString());
			}

			// create a bar item and values for each cost group
			// create a bar item and values for the total
			BarChart.BarChartItem bcBar;
			BarChart.BarChartItem totalBar = new BarChart.BarChartItem();

			DataSet ds = null;
			Dictionary<int, double> dictYearlyCost = new Dictionary<int, double>();
			double cost;
			int index;

			foreach (ICostGroup costGroup in scenario.CostGroups)
			{
				bcBar = new BarChart.BarChartItem();
				bcBar.Label = costGroup.GroupName;

				result += costGroup.GetCostSummary(ref ds, CostItemType.Projected, true);
				index = 0;
				if (ds != null)
				{
					if (ds.Tables.Count > 0)
					{
						foreach (DataRow row in ds.Tables[0].Rows)
						{
							cost = Converter.CastToDouble(row[0]);

							bcBar.Values.Add(cost);
							
							// store total
							if (dictYearlyCost.ContainsKey(index))
							{
								dictYearlyCost[index] = dictYearlyCost[index] + cost;
							}
							else
							{
								dictYearlyCost.Add(index, cost);
							}

							index++;
						}
					}
				}

				barChart.Items.Add(bcBar);
			}

			// add total bar
			totalBar.Label = LoadLocalString("TotalCost");

			foreach (KeyValuePair<int, double> kvp in dictYearlyCost)
			{
				totalBar.Values.Add(kvp.Value);
			}
		
			barChart.Items.Add(totalBar);

			chart.Chart = barChart;

			return result;
		}

		/// <summary>
		/// Uses the scenario-wide cost summary: each row adds column 0 to the projected bar and
		/// column 1 to the actual bar.
		/// </summary>
		protected Result BuildCashFlowBarChart(ref ChartControl chart, IScenario scenario)
		{
			Result result = Result.Success;

			BarChart barChart = new BarChart();

			barChart.Title = scenario.ScenarioName;
			barChart.XLabel = LoadLocalString("Years");
			barChart.YLabel = LoadLocalString("Costs");

			// add x labels
			for (int i = scenario.StartYear; i < scenario.EndYear + 1; i++)
			{
				barChart.XLabels.Add(i.ToString());
			}

			//create a bar for projected and actual
			BarChart.BarChartItem pbcBar = new BarChart.BarChartItem();
			BarChart.BarChartItem abcBar = new BarChart.BarChartItem();

			pbcBar.Label = LoadLocalString("Projected");
			abcBar.Label = LoadLocalString("Actual");

			DataSet ds = null;
			result += scenario.GetCostSummary(ref ds);
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow row in ds.Tables[0].Rows)
					{
						pbcBar.Values.Add(Converter.CastToDouble(row.ItemArray[0]));
						abcBar.Values.Add(Converter.CastToDouble(row.ItemArray[1]));
					}
				}
			}

			barChart.Items.Add(pbcBar);
			barChart.Items.Add(abcBar);

			chart.Chart = barChart;

			return result;
		}

		/// <summary>
		/// Reads the same summary as the cash flow bar chart, with column 2 as the x value of both
		/// lines and columns 0 and 1 as projected and actual costs.
		/// </summary>
		protected Result BuildCashFlowLineChart(ref ChartControl chart, IScenario scenario)
		{
			Result result = Result.Success;

			LineChart lineChart = new LineChart();

			lineChart.Title = scenario.ScenarioName;
			lineChart.XLabel = LoadLocalString("Years");
			lineChart.YLabel = LoadLocalString("Costs");
			lineChart.XLabelFormat = LineChart.XLabelFormatType.Custom;

			// add x labels
			for (int i = scenario.StartYear; i < scenario.EndYear + 1; i++)
			{
				lineChart.CustomXLabels.Add(new Welririx.UI.Web.Controls.Charts.GridChart.XLabelItem(i, i.ToString()));
			}

			// create a projected line and an actual line
			LineChart.LineChartItem plcLine = new LineChart.LineChartItem();
			LineChart.LineChartItem alcLine = new LineChart.LineChartItem();

			plcLine.Label = LoadLocalString("Projected");
			alcLine.Label = LoadLocalString("Actual");

			DataSet ds = null;
			result += scenario.GetCostSummary(ref ds);
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow row in ds.Tables[0].Rows)
					{
						plcLine.Points.Add(new double[] { Converter.CastToDouble(row.ItemArray[2]), Converter.CastToDouble(row.ItemArray[0]) });
						alcLine.Points.Add(new double[] { Converter.CastToDouble(row.ItemArray[2]), Converter.CastToDouble(row.ItemArray[1]) });
					}
				}
			}

			lineChart.Items.Add(plcLine);
			lineChart.Items.Add(alcLine);

			chart.Chart = lineChart;

			return result;
		}
		#endregion
		/// <summary>
		/// Passes the current name box texts in the order analysis name, then scenario name,
		/// matching ScenarioPopupApplet.InitView(string, string), and registers
		/// ReturnFromScenarioPopup to receive the selection.
		/// </summary>
		public Result OpenScenarioPopup()
		{
			Result result = Result.Success;

			string analysisName = GetControlValueContaining<string>("ebAnalysisName");
			string scenarioName = GetControlValueContaining<string>("ebScenarioName");

			result += CallChildApplet("Welririx.AssetManagement.LCA.ScenarioPopupApplet", 
				new EventDelegate(ReturnFromScenarioPopup), 
				new object[] { analysisName, scenarioName });

			return result;
		}

		public Result ReturnFromScenarioPopup(params object[] parameters)
		{
			Result result = Result.Success;

			if (parameters != null)
			{
				if (parameters.Length > 0)
				{
					// The popup's selected grid key is written into ebScenarioName as text, and
					// OnSearch later matches that text against Scenario.ScenarioName with a
					// Contains condition.
					string selKey = parameters[0].ToString();
					result += SetControlValueContaining("ebScenarioName", selKey);
				}
			}

			return result;
		}
		#region navigation
		/// <summary>
		/// When several scenarios match, only the first one in the loaded collection is used.
		/// </summary>
		public Result OnSearch()
		{
			Result result = Result.Success;

			string analysisName = "";
			string scenarioName = "";

			analysisName = GetControlValueContaining<string>("ebAnalysisName");
			scenarioName = GetControlValueContaining<string>("ebScenarioName");

			DBOperativeCollection ops = new DBOperativeCollection();
			string type = "AssetManagement.LCA";

			string name = "Scenario.Analysis.AnalysisName";
			
			if (!string.IsNullOrEmpty(analysisName))
			{
				ops.Add(new IDOperativeByCommonID(type, name, ComparisonOperator.Contains, analysisName));
			}

			name = "Scenario.ScenarioName";

			if (!string.IsNullOrEmpty(scenarioName))
			{
				ops.Add(new IDOperativeByCommonID(type, name, ComparisonOperator.Contains, scenarioName));
			}

			IScenarioCollection coll = NewComponent("Welririx.AssetManagement.LCA.ScenarioCollection") as IScenarioCollection;

			result += coll.Load(ops);

			if (coll.Count > 0)
			{
				m_scenarioKey = coll[0].ScenarioKey;

				// The chart type is read only for reports whose criteria page shows the dropdown.
				if (m_reportType != ReportTypes.CostGroupSummary)
				{
					m_chartType = GetControlValueContaining<string>("ddbChartType");
				}
				result += SetViewPage(ChartPage);
			}
			else
			{
				// With no match, the page stays on the criteria view and shows the message beside
				// the analysis name box.
				string message = LoadLocalString("NoScenarioFound");
				result += SetValidationMessage("ebAnalysisName", message);
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the chart with the newly chosen type for the scenario key already held in
		/// state.
		/// </summary>
		public Result OnBuildChart()
		{
			Result result = Result.Success;

			m_chartType = GetControlValueContaining<string>("ddbChartType");
			result += SetViewPage(ChartPage);

			return result;
		}

		/// <summary>
		/// On return, InitialLoad refills the name boxes from the saved scenario key.
		/// </summary>
		public Result OnReturnToCriteria()
		{
			Result result = Result.Success;

			result = SetViewPage(PageUrl);
			return result;
		}
		#endregion		
	}
}
