/*
 * Defines a scenario's cost group as a business component whose fields are read and written by
 * name through Get, Set, Reference and Children, with its cost items held as a child collection
 * linked back through their "CostGroup" field. Saving is refused with a DuplicateCostGroupName
 * result when another group of the same scenario has the same name. GetCostSummary adds up the
 * yearly costs of the group's items of one type, either as one total or as one row per scenario
 * year. The collection names Order as its order field.
 */
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.AssetManagement.LCA
{
	public interface ICostGroup : IBusinessComponent
	{
		int CostGroupKey { get; set; }
		IScenario Scenario { get; }
		string GroupName { get; set; }
		string Description { get; set; }
		int Order { get; set; }
		ICostItemCollection CostItems { get; }
		Result GetCostSummary(ref DataSet ds, CostItemType costType, bool byYear);
	}

	public class CostGroupCollection : BusinessCollection<ICostGroup>
	{
		protected override string OrderField { get { return "Order"; } }
	}

	/// <summary>
	/// A cost group of a scenario, its name unique in the scenario; it holds cost items, each projected item with an actual twin.
	/// </summary>
	public class CostGroup : BusinessComponent, ICostGroup
	{
		public CostGroup() : base("CostGroupKey")
		{
		}

		public int CostGroupKey { get { return Get<int>("CostGroupKey"); } set { Set("CostGroupKey", value); } }
		public IScenario Scenario { get { return Reference<IScenario>("Scenario"); } }
		public string GroupName { get { return Get<string>("GroupName"); } set { Set("GroupName", value); } }
		public string Description { get { return Get<string>("Description"); } set { Set("Description", value); } }
		public int Order { get { return Get<int>("Order"); } set { Set("Order", value); } }
		public ICostItemCollection CostItems { get { return Children<CostItemCollection>("CostItems", "CostGroup"); } }

		protected override Result BeforeSave()
		{
			Result result = Result.Success;
			// The check covers the pair of Scenario and GroupName, so the same name may be reused
			// in another scenario.
			if (IsDuplicate("Scenario", "GroupName"))
			{
				result += new Result(LCAMessageCode.DuplicateCostGroupName, "The scenario already has a cost group named " + GroupName + ".");
			}
			return result;
		}

		/// <summary>The costs of the group's items of the type: one row with the total, or a row per scenario year (cost, year).</summary>
		public Result GetCostSummary(ref DataSet ds, CostItemType costType, bool byYear)
		{
			Result result = Result.Success;
			IScenario scenario = Scenario;
			// There is one slot per scenario year, and slot 0 is StartYear. For example, StartYear
			// 2030 with 10 years gives slots for 2030 to 2039.
			decimal[] costs = new decimal[scenario.ScenarioYears];
			foreach (ICostItem item in CostItems.Cast<ICostItem>().Where(i => i.CostItemType == costType))
			{
				foreach (ICostYearItem yearItem in item.YearlyCosts)
				{
					// Years outside the scenario are skipped, so the index below stays within the
					// array. A cost for 2041 in a 2030 to 2039 scenario is ignored.
					if (yearItem.Year >= scenario.StartYear && yearItem.Year <= scenario.EndYear)
					{
						costs[yearItem.Year - scenario.StartYear] += yearItem.Cost;
					}
				}
			}
			DataTable table = new DataTable();
			table.Columns.Add("Cost", typeof(decimal));
			// When byYear is set, every scenario year gets a row, and a year with no costs has 0.
			// Otherwise the table has a single row holding the sum of all the slots.
			if (byYear)
			{
				table.Columns.Add("Year", typeof(int));
				for (int i = 0; i < costs.Length; i++)
				{
					table.Rows.Add(costs[i], scenario.StartYear + i);
				}
			}
			else
			{
				table.Rows.Add(costs.Sum());
			}
			ds = new DataSet();
			ds.Tables.Add(table);
			return result;
		}
	}
}
