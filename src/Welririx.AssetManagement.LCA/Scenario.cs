/*
 * Defines the scenario business component and its collection: a span of years from StartYear with
 * EndYear derived from it, discount and cost increase rates, and cost groups held as children
 * linked back through "Scenario". BeforeSave runs ValidateScenario and stamps the time and user.
 * For a stored scenario whose span changed, it rewrites each cost item's yearly rows to match.
 * CloneScenario and AddNewCostGroup build new child trees with NewChild. GetCostSummary puts
 * projected and actual costs side by side per year, indexing rows by Year - StartYear.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.AssetManagement.LCA
{
	public interface IScenario : IBusinessComponent
	{
		int ScenarioKey { get; set; }
		ILifeCycleAnalysis Analysis { get; }
		string ScenarioName { get; set; }
		string Description { get; set; }
		decimal DiscountRate { get; set; }
		int ScenarioYears { get; set; }
		int StartYear { get; set; }
		int EndYear { get; }
		int NPVYear { get; set; }
		decimal DefaultCostIncrease { get; set; }
		DateTime LastUpdated { get; set; }
		string UpdatedBy { get; set; }
		CostGroupCollection CostGroups { get; }
		Result ValidateScenario();
		Result CloneScenario(string name);
		Result AddNewCostGroup(ICostGroupTemplate template);
		Result GetCostSummary(ref DataSet ds);
	}

	public interface IScenarioCollection : IBusinessCollection
	{
		IScenario this[int index] { get; }
	}

	public class ScenarioCollection : BusinessCollection<IScenario>, IScenarioCollection
	{
	}

	/// <summary>
	/// A scenario of an analysis: its years, discount rate and default cost increase (both %), and its cost groups.
	/// </summary>
	public class Scenario : BusinessComponent, IScenario
	{
		public Scenario() : base("ScenarioKey")
		{
		}

		public int ScenarioKey { get { return Get<int>("ScenarioKey"); } set { Set("ScenarioKey", value); } }
		public ILifeCycleAnalysis Analysis { get { return Reference<ILifeCycleAnalysis>("Analysis"); } }
		public string ScenarioName { get { return Get<string>("ScenarioName"); } set { Set("ScenarioName", value); } }
		public string Description { get { return Get<string>("Description"); } set { Set("Description", value); } }
		public decimal DiscountRate { get { return Get<decimal>("DiscountRate"); } set { Set("DiscountRate", value); } }
		public int ScenarioYears { get { return Get<int>("ScenarioYears"); } set { Set("ScenarioYears", value); } }
		public int StartYear { get { return Get<int>("StartYear"); } set { Set("StartYear", value); } }
		/// <summary>
		/// Both ends are inclusive. For example, StartYear 2030 with 10 ScenarioYears ends in 2039.
		/// </summary>
		public int EndYear { get { return StartYear + ScenarioYears - 1; } }
		public int NPVYear { get { return Get<int>("NPVYear"); } set { Set("NPVYear", value); } }
		public decimal DefaultCostIncrease { get { return Get<decimal>("DefaultCostIncrease"); } set { Set("DefaultCostIncrease", value); } }
		public DateTime LastUpdated { get { return Get<DateTime>("LastUpdated"); } set { Set("LastUpdated", value); } }
		public string UpdatedBy { get { return Get<string>("UpdatedBy"); } set { Set("UpdatedBy", value); } }
		public CostGroupCollection CostGroups { get { return Children<CostGroupCollection>("CostGroups", "Scenario"); } }

		/// <summary>Add and Update save a valid scenario, stamped with when and by whom.</summary>
		protected override Result BeforeSave()
		{
			Result result = ValidateScenario();
			if (result.IsSuccess)
			{
				LastUpdated = ServerApplication.GetDateNow();
				UpdatedBy = Environment.UserName;
				// ScenarioKey > 0 limits the year sync to a scenario that is already stored, and
				// only when IsDirty reports a change to StartYear or ScenarioYears.
				if (ScenarioKey > 0 && (IsDirty("StartYear") || IsDirty("ScenarioYears")))
				{
					result += KeepCostItemYearsInStep();
				}
			}
			return result;
		}

		/// <summary>Gives each cost item of the scenario's groups a yearly cost for every scenario year (0 where it had none), and none outside them.</summary>
		protected Result KeepCostItemYearsInStep()
		{
			Result result = Result.Success;
			CostGroups.Load();
			foreach (ICostGroup group in CostGroups)
			{
				foreach (ICostItem item in group.CostItems)
				{
					// The list starts with every scenario year, and each year found on the item is
					// crossed off. Whatever is left is missing.
					List<int> missingYears = Enumerable.Range(StartYear, ScenarioYears).ToList();
					// The loop runs over a ToList snapshot because RemoveByKey changes YearlyCosts
					// while it is running.
					foreach (ICostYearItem yearItem in item.YearlyCosts.Cast<ICostYearItem>().ToList())
					{
						// Remove returns false for a year outside the span, or for a second row
						// with a year already crossed off, and that row is deleted. For example,
						// when the span 2030 to 2039 replaces 2028 to 2037, the 2028 and 2029 rows
						// go and 2038 and 2039 are added.
						if (!missingYears.Remove(yearItem.Year))
						{
							result += item.YearlyCosts.RemoveByKey(yearItem.CostYearItemKey);
						}
					}
					foreach (int year in missingYears)
					{
						((ICostYearItem)item.YearlyCosts.NewChild()).Year = year;
					}
					// The removals and the new rows for each item are saved together through
					// Update.
					result += item.YearlyCosts.Update();
				}
			}
			return result;
		}

		public Result ValidateScenario()
		{
			Result result = Result.Success;
			// Every rule is checked and each failure is added to the result, so one call reports
			// all the problems. An NPV year equal to the start year passes.
			if (NPVYear > StartYear)
			{
				result += new Result(LCAMessageCode.NPVYearMustBeBeforeStartYear, "The NPV year must not be after the start year.");
			}
			// Both rate ranges are inclusive, so 0 and 100 pass.
			if (DefaultCostIncrease < 0 || DefaultCostIncrease > 100)
			{
				result += new Result(LCAMessageCode.DefaultCostIncreaseOutOfRange, "The default cost increase must be between 0 and 100 %.");
			}
			if (DiscountRate < 0 || DiscountRate > 100)
			{
				result += new Result(LCAMessageCode.DiscountRateOutOfRange, "The discount rate must be between 0 and 100 %.");
			}
			// The name check runs only when an Analysis key is set, so a scenario with no analysis
			// skips it.
			if (Get<int>("Analysis") > 0 && IsDuplicate("Analysis", "ScenarioName"))
			{
				result += new Result(LCAMessageCode.DuplicateScenarioName, "The analysis already has a scenario named " + ScenarioName + ".");
			}
			if (StartYear < ServerApplication.GetDateToday().Year)
			{
				result += new Result(LCAMessageCode.StartYearMustBeLaterThanCurrentYear, "The start year must not be before the current year.");
			}
			// A span of exactly 10 years passes.
			if (ScenarioYears < 10)
			{
				result += new Result(LCAMessageCode.ScenarioYearsMustBeAtLeast10, "A scenario must span at least 10 years.");
			}
			return result;
		}

		/// <summary>Adds a copy of the scenario under the name, with copies of its cost groups, items and yearly costs.</summary>
		public Result CloneScenario(string name)
		{
			Result result = Result.Success;
			Scenario copy = new Scenario();
			// The copy joins the same analysis through the raw key. LastUpdated and UpdatedBy are
			// not copied.
			copy.Set("Analysis", Get<int>("Analysis"));
			copy.ScenarioName = name;
			copy.Description = Description;
			copy.DiscountRate = DiscountRate;
			copy.ScenarioYears = ScenarioYears;
			copy.StartYear = StartYear;
			copy.NPVYear = NPVYear;
			copy.DefaultCostIncrease = DefaultCostIncrease;
			foreach (ICostGroup group in CostGroups)
			{
				ICostGroup groupCopy = (ICostGroup)copy.CostGroups.NewChild();
				groupCopy.GroupName = group.GroupName;
				groupCopy.Description = group.Description;
				groupCopy.Order = group.Order;
				foreach (ICostItem item in group.CostItems)
				{
					ICostItem itemCopy = (ICostItem)groupCopy.CostItems.NewChild();
					itemCopy.Name = item.Name;
					itemCopy.Order = item.Order;
					itemCopy.CostItemType = item.CostItemType;
					foreach (ICostYearItem yearItem in item.YearlyCosts)
					{
						ICostYearItem yearCopy = (ICostYearItem)itemCopy.YearlyCosts.NewChild();
						yearCopy.Year = yearItem.Year;
						yearCopy.Cost = yearItem.Cost;
					}
				}
			}
			// The groups, items and yearly costs are only created here as new children. The single
			// Add of the copy below is the only save call in this method.
			copy.ProcessCollectionsRecursively = true;
			result += copy.Add();
			return result;
		}

		/// <summary>Adds a cost group named as the template, with the template's items, each with a row for every scenario year.</summary>
		public Result AddNewCostGroup(ICostGroupTemplate template)
		{
			Result result = Result.Success;
			ICostGroup group = (ICostGroup)CostGroups.NewChild();
			group.GroupName = template.Name;
			group.Description = template.Description;
			group.Order = CostGroups.Count;
			result += group.Add();
			// If the group fails to save, CostGroups is reloaded and the method returns before any
			// items are created.
			if (!result.IsSuccess)
			{
				CostGroups.Load();
				return result;
			}
			foreach (ICostItemTemplate itemTemplate in template.CostItems)
			{
				ICostItem item = (ICostItem)group.CostItems.NewChild();
				item.Name = itemTemplate.ItemName;
				item.Order = itemTemplate.Order;
				// Each item gets one yearly row per scenario year, StartYear to EndYear inclusive.
				// Only Year is set on these rows.
				for (int year = StartYear; year <= EndYear; year++)
				{
					((ICostYearItem)item.YearlyCosts.NewChild()).Year = year;
				}
				// Results are accumulated, so one item that fails does not stop the remaining
				// items from being added.
				result += item.AddProjectedCostItem();
			}
			return result;
		}

		/// <summary>A row for each scenario year: the projected costs, the actual costs, the year.</summary>
		public Result GetCostSummary(ref DataSet ds)
		{
			Result result = Result.Success;
			DataTable table = new DataTable();
			table.Columns.Add("Projected", typeof(decimal));
			table.Columns.Add("Actual", typeof(decimal));
			table.Columns.Add("Year", typeof(int));
			// The rows are created first, in year order, so the row at index Year - StartYear is
			// that year's row. For example, with StartYear 2030, a cost for 2033 goes to row 3.
			for (int year = StartYear; year <= EndYear; year++)
			{
				table.Rows.Add(0m, 0m, year);
			}
			foreach (ICostGroup group in CostGroups)
			{
				foreach (ICostItem item in group.CostItems)
				{
					foreach (ICostYearItem yearItem in item.YearlyCosts)
					{
						if (yearItem.Year >= StartYear && yearItem.Year <= EndYear)
						{
							DataRow row = table.Rows[yearItem.Year - StartYear];
							// ActualCost items go into the Actual column, and every other type
							// goes into Projected.
							int column = item.CostItemType == CostItemType.ActualCost ? 1 : 0;
							row[column] = (decimal)row[column] + yearItem.Cost;
						}
					}
				}
			}
			ds = new DataSet();
			ds.Tables.Add(table);
			return result;
		}
	}
}
