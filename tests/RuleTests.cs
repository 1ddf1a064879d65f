/*
 * Checks the module's business rules by calling its component classes directly and asserting
 * result codes, stored values and derived figures. The helpers create an analysis with one Base
 * scenario, a template, and a scenario whose one group carries known projected and actual costs.
 * Components are saved with Add or Update and read back with LoadByKey or LoadByCostType, so every
 * assertion goes through the store. Expected figures are worked from 5 % discounting; for example,
 * 2205 due two years out is worth 2000.
 */
using System;
using System.Data;
using System.Linq;
using Welririx.AssetManagement.LCA;
using Welririx.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.AssetManagement.LCA.Tests
{
	/// <summary>The module's rules, through its own classes over the stand-in's store.</summary>
	public class RuleTests
	{
		private static readonly int ThisYear = DateTime.Today.Year;

		private static IScenario NewScenario(string analysisName)
		{
			ILifeCycleAnalysis analysis = new LifeCycleAnalysis();
			analysis.AnalysisName = analysisName;
			Assert.True(analysis.Add().IsSuccess);
			IScenario scenario = (IScenario)analysis.Scenarios.NewChild();
			scenario.ScenarioName = "Base";
			scenario.StartYear = ThisYear;
			scenario.ScenarioYears = 10;
			scenario.NPVYear = ThisYear;
			scenario.DiscountRate = 5;
			scenario.DefaultCostIncrease = 3;
			// Each value sits on the passing side of its rule: ten years, an NPV year equal to the
			// start year, and rates in range.
			Assert.True(scenario.Add().IsSuccess);
			return scenario;
		}

		private static ICostGroupTemplate NewTemplate(string name, params string[] items)
		{
			ICostGroupTemplate template = new CostGroupTemplate();
			template.Name = name;
			foreach (string item in items)
			{
				ICostItemTemplate itemTemplate = (ICostItemTemplate)template.CostItems.NewChild();
				itemTemplate.ItemName = item;
				// Order is the count after NewChild, so the items are numbered in the order given,
				// as the renumbering check later relies on.
				itemTemplate.Order = template.CostItems.Count;
			}
			Assert.True(template.Add().IsSuccess);
			return template;
		}

		private static ICostItem Item(ICostGroup group, string name, CostItemType type)
		{
			CostItemCollection items = new CostItemCollection();
			// Projected and actual items are loaded apart by cost type, and each call reads fresh
			// from the store. Single fails if the name is missing or repeated.
			items.LoadByCostType(group, type);
			return items.Cast<ICostItem>().Single(i => i.Name == name);
		}

		private static void SetCost(ICostItem item, int year, decimal cost)
		{
			// Single requires exactly one entry for the year; a ten-year scenario from ThisYear
			// has entries for ThisYear to ThisYear + 9.
			item.YearlyCosts.Cast<ICostYearItem>().Single(y => y.Year == year).Cost = cost;
			Assert.True(item.YearlyCosts.Update().IsSuccess);
		}

		/// <summary>A scenario of this year with one group, Roof: Membrane costs 1000 this year and 2205 in two years, 300 actually this year.</summary>
		private static IScenario CostedScenario(string analysisName)
		{
			IScenario scenario = NewScenario(analysisName);
			Assert.True(scenario.AddNewCostGroup(NewTemplate(analysisName + " roof", "Membrane")).IsSuccess);
			ICostGroup roof = scenario.CostGroups[0];
			SetCost(Item(roof, "Membrane", CostItemType.CapitalProject), ThisYear, 1000);
			SetCost(Item(roof, "Membrane", CostItemType.CapitalProject), ThisYear + 2, 2205);
			SetCost(Item(roof, "Membrane", CostItemType.ActualCost), ThisYear, 300);
			// This reloads the scenario so it reflects the stored costs.
			Assert.True(scenario.LoadByKey().IsSuccess);
			return scenario;
		}

		[Fact]
		public void EachBrokenScenarioRuleGivesItsCode()
		{
			IScenario first = NewScenario("Rules");
			IScenario scenario = (IScenario)first.Analysis.Scenarios.NewChild();
			scenario.ScenarioName = "Base";
			scenario.StartYear = ThisYear - 1;
			scenario.NPVYear = ThisYear;
			scenario.ScenarioYears = 9;
			scenario.DiscountRate = 101;
			scenario.DefaultCostIncrease = -1;
			// The codes are expected in this exact order: an NPV year after a start year of last
			// year, cost increase −1, discount rate 101, the name Base already used by the first
			// scenario, a start year of last year, and 9 years.
			Assert.Equal(new[] { LCAMessageCode.NPVYearMustBeBeforeStartYear, LCAMessageCode.DefaultCostIncreaseOutOfRange, LCAMessageCode.DiscountRateOutOfRange,
				LCAMessageCode.DuplicateScenarioName, LCAMessageCode.StartYearMustBeLaterThanCurrentYear, LCAMessageCode.ScenarioYearsMustBeAtLeast10 },
				scenario.Add().GetFailedResults().Select(r => r.Code));
			// A failed Add leaves the key at 0.
			Assert.Equal(0, scenario.ScenarioKey);
			scenario.ScenarioName = "Later";
			scenario.StartYear = ThisYear + 1;
			scenario.ScenarioYears = 10;
			scenario.DiscountRate = 100;
			scenario.DefaultCostIncrease = 0;
			// A discount rate of 100 and a cost increase of 0 pass, while 101 and −1 failed, so
			// both ranges include these bounds.
			Assert.True(scenario.Add().IsSuccess);
			scenario.ScenarioYears = 5;
			// Update applies the ten-year rule too.
			Assert.True(scenario.Update().HasCode(LCAMessageCode.ScenarioYearsMustBeAtLeast10));
		}

		[Fact]
		public void NpvDiscountsBackToTheNpvYear()
		{
			// 2205 / 1.05² = 2205 / 1.1025 = 2000. Rounding to 6 places absorbs what decimal
			// division leaves over.
			Assert.Equal(2000m, Math.Round(LCAUtil.CalculateNPV(2, 2205, 5), 6));
			// Zero years divides by 1.05⁰ = 1, so the cost is unchanged.
			Assert.Equal(1000m, LCAUtil.CalculateNPV(0, 1000, 5));
		}

		[Fact]
		public void AggregatesSumNpvToDateVarianceAndShares()
		{
			IScenario scenario = CostedScenario("Aggregates");
			ICostGroupTemplate walls = NewTemplate("Aggregates walls", "Render");
			Assert.True(scenario.AddNewCostGroup(walls).IsSuccess);
			SetCost(Item(scenario.CostGroups[1], "Render", CostItemType.CapitalProject), ThisYear + 1, 1050);

			System.Collections.Generic.IList<CostGroupAggregateData> groups = null;
			Assert.True(LCAUtil.LoadCostGroupAggregateData(ref groups, scenario).IsSuccess);
			CostGroupAggregateData roof = groups[0];
			// Roof has NPV 1000 + 2000 = 3000, 3205 projected in total, 1000 projected and 300
			// actual to date, and variance 700. Its share is of total projected costs: 3205 /
			// (3205 + 1050) = 75.32 %.
			Assert.Equal(new object[] { "Aggregates roof", 3000m, 3205m, 1000m, 300m, 700m, 75.32m },
				new object[] { roof.name, Math.Round(roof.totalNPV, 2), roof.totalProjectedCosts, roof.projectedCostsToDate, roof.actualCostsToDate, roof.variance, Math.Round(roof.percentTotal, 2) });
			// Walls has 1050 one year out, worth 1000. Nothing is due yet, so its to-date figures
			// and variance are 0, and its share is 1050 / 4255 = 24.68 %.
			Assert.Equal(new object[] { 1000m, 1050m, 0m, 0m, 24.68m },
				new object[] { Math.Round(groups[1].totalNPV, 2), groups[1].totalProjectedCosts, groups[1].projectedCostsToDate, groups[1].variance, Math.Round(groups[1].percentTotal, 2) });

			System.Collections.Generic.IList<ScenarioAggregateData> scenarios = null;
			Assert.True(LCAUtil.LoadScenarioAggregateData(ref scenarios, scenario.Analysis).IsSuccess);
			// The scenario NPV sums both groups, 3000 + 1000, and ten years from ThisYear end at
			// ThisYear + 9.
			Assert.Equal(4000m, Math.Round(scenarios.Single().totalNPV, 2));
			Assert.Equal(ThisYear + 9, scenarios.Single().endYear);
		}

		[Fact]
		public void CostSummariesGiveEachYearsProjectedAndActualCosts()
		{
			IScenario scenario = CostedScenario("Summaries");
			DataSet ds = null;
			Assert.True(scenario.GetCostSummary(ref ds).IsSuccess);
			// There is one row per scenario year, with columns for projected cost, actual cost and
			// year.
			Assert.Equal(10, ds.Tables[0].Rows.Count);
			Assert.Equal(new object[] { 1000m, 300m, ThisYear }, ds.Tables[0].Rows[0].ItemArray);
			Assert.Equal(new object[] { 2205m, 0m, ThisYear + 2 }, ds.Tables[0].Rows[2].ItemArray);
			ICostGroup roof = scenario.CostGroups[0];
			Assert.True(roof.GetCostSummary(ref ds, CostItemType.Projected, false).IsSuccess);
			// With false, the group's projected costs come as one total row, 1000 + 2205.
			Assert.Equal(3205m, ds.Tables[0].Rows.Cast<DataRow>().Single()[0]);
			Assert.True(roof.GetCostSummary(ref ds, CostItemType.ActualCost, true).IsSuccess);
			// With true, actual costs come one row per year, cost then year.
			Assert.Equal(new object[] { 300m, ThisYear }, ds.Tables[0].Rows[0].ItemArray);
		}

		[Fact]
		public void SavingChangedYearsKeepsEachCostItemsYearsInStep()
		{
			IScenario scenario = CostedScenario("In step");
			scenario.StartYear = ThisYear + 1;
			scenario.NPVYear = ThisYear + 1;
			scenario.ScenarioYears = 12;
			// The start moves one year later and the span grows to 12 years; each item's yearly
			// entries must follow.
			Assert.True(scenario.Update().IsSuccess);
			foreach (CostItemType type in new[] { CostItemType.CapitalProject, CostItemType.ActualCost })
			{
				ICostYearItem[] years = Item(scenario.CostGroups[0], "Membrane", type).YearlyCosts.Cast<ICostYearItem>().ToArray();
				// The years now run from ThisYear + 1 to ThisYear + 12.
				Assert.Equal(Enumerable.Range(ThisYear + 1, 12), years.Select(y => y.Year));
				// ThisYear fell out of the range, taking the projected 1000 and the actual 300
				// with it, while 2205 in ThisYear + 2 stays.
				Assert.Equal(type == CostItemType.ActualCost ? 0m : 2205m, years.Sum(y => y.Cost));
			}
		}

		[Fact]
		public void CloningCopiesGroupsItemsAndYearlyCosts()
		{
			IScenario scenario = CostedScenario("Clone");
			Assert.True(scenario.CloneScenario("Copy").IsSuccess);
			// The names differ only in case, so copy collides with Copy.
			Assert.True(scenario.CloneScenario("copy").HasCode(LCAMessageCode.DuplicateScenarioName));
			IScenario copy = scenario.Analysis.Scenarios[1];
			Assert.Equal(new object[] { "Copy", ThisYear, 10, 5m }, new object[] { copy.ScenarioName, copy.StartYear, copy.ScenarioYears, copy.DiscountRate });
			ICostGroup roof = copy.CostGroups.Cast<ICostGroup>().Single();
			// The copy gets its own group rather than sharing the original's key.
			Assert.NotEqual(scenario.CostGroups[0].CostGroupKey, roof.CostGroupKey);
			Assert.Equal(2205m, Item(roof, "Membrane", CostItemType.CapitalProject).YearlyCosts.Cast<ICostYearItem>().Single(y => y.Year == ThisYear + 2).Cost);
			Assert.Equal(300m, Item(roof, "Membrane", CostItemType.ActualCost).YearlyCosts.Cast<ICostYearItem>().Single(y => y.Year == ThisYear).Cost);
		}

		[Fact]
		public void ACostGroupFromATemplateHasItsItemsTwinnedForEveryYear()
		{
			IScenario scenario = NewScenario("From template");
			ICostGroupTemplate template = NewTemplate("Plant", "Boiler", "Pumps");
			Assert.True(scenario.AddNewCostGroup(template).IsSuccess);
			ICostGroup group = scenario.CostGroups[0];
			// The group takes the template's name and order 1 as the scenario's first group.
			Assert.Equal(new object[] { "Plant", 1 }, new object[] { group.GroupName, group.Order });
			foreach (CostItemType type in new[] { CostItemType.CapitalProject, CostItemType.ActualCost })
			{
				CostItemCollection items = new CostItemCollection();
				items.LoadByCostType(group, type);
				Assert.Equal(new[] { "Boiler", "Pumps" }, items.Cast<ICostItem>().Select(i => i.Name));
				// Yearly entries are filled for the whole span, ThisYear to ThisYear + 9.
				Assert.Equal(Enumerable.Range(ThisYear, 10), items.Cast<ICostItem>().First().YearlyCosts.Cast<ICostYearItem>().Select(y => y.Year));
			}
			Assert.True(scenario.AddNewCostGroup(template).HasCode(LCAMessageCode.DuplicateCostGroupName));
			// The refused second group adds nothing.
			Assert.Equal(1, scenario.CostGroups.Count);
		}

		[Fact]
		public void ProjectedItemsKeepTheirActualTwins()
		{
			IScenario scenario = NewScenario("Twins");
			Assert.True(scenario.AddNewCostGroup(NewTemplate("Twins group")).IsSuccess);
			ICostGroup group = scenario.CostGroups[0];
			ICostItem item = (ICostItem)group.CostItems.NewChild();
			item.Name = "Lift";
			item.Order = 1;
			((ICostYearItem)item.YearlyCosts.NewChild()).Year = ThisYear;
			// Adding a projected item also adds its actual twin with the same single year, so the
			// group holds two items.
			Assert.True(item.AddProjectedCostItem().IsSuccess);
			Assert.Equal(2, group.CostItems.Count);
			Assert.Equal(ThisYear, Item(group, "Lift", CostItemType.ActualCost).YearlyCosts.Cast<ICostYearItem>().Single().Year);

			ICostItem other = (ICostItem)group.CostItems.NewChild();
			other.Name = "lift";
			// Lift and lift collide whatever the case.
			Assert.True(other.AddProjectedCostItem().HasCode(LCAMessageCode.DuplicateCostItemName));

			item.Name = "Lifts";
			item.Order = 2;
			Assert.True(item.UpdateProjectedCostItem().IsSuccess);
			// Name and order changes reach the twin.
			Assert.Equal(2, Item(group, "Lifts", CostItemType.ActualCost).Order);

			Assert.True(item.DeleteProjectedCostItem().IsSuccess);
			CostItemCollection left = new CostItemCollection();
			// Deleting the projected item removes its twin, so no actual items are left.
			Assert.True(left.LoadByCostType(group, CostItemType.ActualCost).IsNoDataFound);
		}

		[Fact]
		public void RecurringCostsGrowEveryPeriodWithinTheYears()
		{
			IScenario scenario = CostedScenario("Recurring");
			ICostItem membrane = Item(scenario.CostGroups[0], "Membrane", CostItemType.CapitalProject);
			// The call is read as 100 from next year over 5 years, every 2 years, rising 10 % a
			// year. ThisYear + 1, 3 and 5 get 100, 121 and 146.41 (100 × 1.1² and 100 × 1.1⁴),
			// while ThisYear + 7 lies past the 5 years.
			Assert.True(membrane.AddRecurringCosts(100, ThisYear + 1, 5, 2, 10).IsSuccess);
			ICostItem stored = Item(scenario.CostGroups[0], "Membrane", CostItemType.CapitalProject);
			// The costs already set, 1000 and 2205, stay in the years the recurring costs skip.
			Assert.Equal(new[] { 1000m, 100m, 2205m, 121m, 0m, 146.41m, 0m, 0m, 0m, 0m }, stored.YearlyCosts.Cast<ICostYearItem>().Select(y => y.Cost));
		}

		[Fact]
		public void NamesOfAnalysesTemplatesAndTemplateItemsAreUnique()
		{
			NewScenario("Unique");
			ILifeCycleAnalysis analysis = new LifeCycleAnalysis();
			analysis.AnalysisName = "unique";
			// Analysis names are unique whatever the case.
			Assert.True(analysis.Add().HasCode(LCAMessageCode.DuplicateAnalysisName));
			analysis.AnalysisName = "Unique 2";
			Assert.True(analysis.Add().IsSuccess);
			analysis.AnalysisName = "Unique";
			// Update checks the rule too, against the other analysis.
			Assert.True(analysis.Update().HasCode(LCAMessageCode.DuplicateAnalysisName));

			ICostGroupTemplate template = NewTemplate("Unique template", "Doors", "Windows");
			ICostGroupTemplate copy = new CostGroupTemplate();
			copy.Name = "Unique Template";
			Assert.True(copy.Add().HasCode(LCAMessageCode.DuplicateTemplateName));
			// DuplicateItemExists also ignores case.
			Assert.True(template.DuplicateItemExists("doors"));
			Assert.False(template.DuplicateItemExists("Floors"));
			ICostItemTemplate item = new CostItemTemplate();
			Assert.True(item.LoadByNameAndGroupKey("Windows", template.CostGroupTemplateKey).IsSuccess);
			Assert.True(template.RemoveCostItemTemplate(template.CostItems.Cast<ICostItemTemplate>().First().CostItemTemplateKey).IsSuccess);
			Assert.True(item.LoadByKey().IsSuccess);
			// Removing the first item, Doors, moves Windows up from order 2 to 1.
			Assert.Equal(1, item.Order);
		}

		[Fact]
		public void DeletingAnAnalysisDeletesWhatItHolds()
		{
			IScenario scenario = CostedScenario("Delete");
			ICostGroup group = scenario.CostGroups[0];
			ICostItem item = Item(group, "Membrane", CostItemType.ActualCost);
			ICostYearItem year = item.YearlyCosts.Cast<ICostYearItem>().First();
			ILifeCycleAnalysis analysis = new LifeCycleAnalysis();
			analysis.AnalysisKey = scenario.Analysis.AnalysisKey;
			Assert.True(analysis.LoadByKey().IsSuccess);
			Assert.True(analysis.Delete().IsSuccess);
			// Deleting the analysis removes its scenario, group, item and yearly entry, so each of
			// them then loads as no data found.
			Assert.True(new Welririx.Core.Business.IBusinessComponent[] { analysis, scenario, group, item, year }.All(c => c.LoadByKey().IsNoDataFound));
		}
	}
}
