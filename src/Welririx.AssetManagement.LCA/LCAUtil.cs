/*
 * Builds flat summary rows for reporting. LoadScenarioAggregateData copies each scenario's fields
 * and calls LoadCostGroupAggregateData for that scenario, then adds up the NPVs it returns per
 * group. LoadCostGroupAggregateData walks every group, item and yearly cost of a scenario. It puts
 * capital project costs into the projected, to-date and NPV totals and every other type into the
 * actual total. "To date" means years up to the current server year. CalculateNPV discounts one
 * yearly cost. Both loaders replace the list passed by ref and return the accumulated Result.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;

namespace Welririx.AssetManagement.LCA
{
	public class ScenarioAggregateData
	{
		public int scenarioKey;
		public string scenarioName;
		public string description;
		public DateTime lastUpdated;
		public string updatedBy;
		public decimal totalNPV;
		public decimal discountRate;
		public int scenarioYears;
		public int startYear;
		public int endYear;
		public int NPVYear;
		public decimal defaultCostIncrease;
	}

	/// <summary>
	/// percentTotal is this group's share of the scenario's projected costs on a 0 to 100 scale.
	/// variance is projectedCostsToDate less actualCostsToDate.
	/// </summary>
	public class CostGroupAggregateData
	{
		public int costGroupKey;
		public int order;
		public string name;
		public string description;
		public decimal totalNPV;
		public decimal totalProjectedCosts;
		public decimal projectedCostsToDate;
		public decimal actualCostsToDate;
		public decimal variance;
		public decimal percentTotal;
	}

	public static class LCAUtil
	{
		/// <summary>The cost discounted over the years at the rate (%).</summary>
		public static decimal CalculateNPV(int years, decimal cost, decimal ratePercent)
		{
			// Math.Pow needs double, so the rate goes through double and the factor is cast back
			// to decimal. For example, a cost of 1000 at 5 % over 2 years is 1000 / 1.1025, about
			// 907.03. A negative number of years, meaning a cost before the NPV year, raises the
			// value instead.
			return cost / (decimal)Math.Pow(1 + (double)ratePercent / 100, years);
		}

		/// <summary>For each scenario of the analysis: its fields and the total NPV of its projected costs.</summary>
		public static Result LoadScenarioAggregateData(ref IList<ScenarioAggregateData> aggDataList, ILifeCycleAnalysis analysis)
		{
			Result result = Result.Success;
			aggDataList = new List<ScenarioAggregateData>();
			IList<CostGroupAggregateData> costGroups = null;
			foreach (IScenario scenario in analysis.Scenarios)
			{
				ScenarioAggregateData aggData = new ScenarioAggregateData();
				aggData.scenarioKey = scenario.ScenarioKey;
				aggData.scenarioName = scenario.ScenarioName;
				aggData.description = scenario.Description;
				aggData.lastUpdated = scenario.LastUpdated;
				aggData.updatedBy = scenario.UpdatedBy;
				aggData.discountRate = scenario.DiscountRate;
				aggData.scenarioYears = scenario.ScenarioYears;
				aggData.startYear = scenario.StartYear;
				aggData.endYear = scenario.EndYear;
				aggData.NPVYear = scenario.NPVYear;
				aggData.defaultCostIncrease = scenario.DefaultCostIncrease;
				// The call assigns a fresh list to costGroups for each scenario, so the totals
				// never carry over from the previous scenario.
				result += LoadCostGroupAggregateData(ref costGroups, scenario);
				foreach (CostGroupAggregateData costGroup in costGroups)
				{
					aggData.totalNPV += costGroup.totalNPV;
				}
				aggDataList.Add(aggData);
			}
			return result;
		}

		/// <summary>
		/// For each cost group of the scenario: the NPV and total of its projected costs, its projected and actual costs up to this
		/// year, the variance (projected less actual to date) and its percent of the scenario's projected total.
		/// </summary>
		public static Result LoadCostGroupAggregateData(ref IList<CostGroupAggregateData> aggDataList, IScenario scenario)
		{
			Result result = Result.Success;
			aggDataList = new List<CostGroupAggregateData>();
			// The cut-off for the to-date totals is the server's current year. For example, with
			// the year 2032, costs for 2032 and earlier count.
			int thisYear = ServerApplication.GetDateToday().Year;
			decimal scenarioTotal = 0;
			scenario.CostGroups.Load();
			foreach (ICostGroup costGroup in scenario.CostGroups)
			{
				CostGroupAggregateData aggData = new CostGroupAggregateData();
				aggData.costGroupKey = costGroup.CostGroupKey;
				aggData.order = costGroup.Order;
				aggData.name = costGroup.GroupName;
				aggData.description = costGroup.Description;
				foreach (ICostItem costItem in costGroup.CostItems)
				{
					foreach (ICostYearItem yearItem in costItem.YearlyCosts)
					{
						// Only CapitalProject items count as projected. Items of any other type
						// feed actualCostsToDate, and only for years up to thisYear.
						if (costItem.CostItemType == CostItemType.CapitalProject)
						{
							// Each yearly cost is discounted by its distance from the scenario's
							// NPV year. A cost in 2035 with NPVYear 2030 is discounted over 5
							// years.
							aggData.totalNPV += CalculateNPV(yearItem.Year - scenario.NPVYear, yearItem.Cost, scenario.DiscountRate);
							aggData.totalProjectedCosts += yearItem.Cost;
							aggData.projectedCostsToDate += yearItem.Year <= thisYear ? yearItem.Cost : 0;
						}
						else
						{
							aggData.actualCostsToDate += yearItem.Year <= thisYear ? yearItem.Cost : 0;
						}
					}
				}
				aggData.variance = aggData.projectedCostsToDate - aggData.actualCostsToDate;
				// The percentages need the scenario total, and that is known only after every
				// group has been read. So they are set in a second pass below.
				scenarioTotal += aggData.totalProjectedCosts;
				aggDataList.Add(aggData);
			}
			foreach (CostGroupAggregateData aggData in aggDataList)
			{
				// A scenario with no projected costs gets 0 % for each group instead of dividing
				// by zero. For example, a group with 250 projected out of 1000 gets 25.
				aggData.percentTotal = scenarioTotal == 0 ? 0 : aggData.totalProjectedCosts / scenarioTotal * 100;
			}
			return result;
		}
	}
}
