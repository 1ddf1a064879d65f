using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.AssetManagement.LCA
{
	public enum CostItemType
	{
		CapitalProject = 1,
		ActualCost = 2,
		/// <summary>
		/// Projected is the same value as CapitalProject, 1, so the two names cannot be told apart
		/// once stored, and a switch cannot have a case for each.
		/// </summary>
		Projected = CapitalProject
	}

	public interface ICostItem : IBusinessComponent
	{
		int CostItemKey { get; set; }
		ICostGroup CostGroup { get; }
		string Name { get; set; }
		int Order { get; set; }
		CostItemType CostItemType { get; set; }
		IBusinessCollection YearlyCosts { get; }
		Result AddProjectedCostItem();
		Result UpdateProjectedCostItem();
		Result DeleteProjectedCostItem();
		Result AddRecurringCosts(decimal amount, int startYear, int numYears, int period, decimal costIncrease);
	}

	public interface ICostItemCollection : IBusinessCollection
	{
		Result LoadByCostType(ICostGroup costGroup, CostItemType costType);
	}

	public interface ICostYearItem : IBusinessComponent
	{
		int CostYearItemKey { get; set; }
		ICostItem CostItem { get; }
		int Year { get; set; }
		decimal Cost { get; set; }
	}

	public class CostItemCollection : BusinessCollection<ICostItem>, ICostItemCollection
	{
		protected override string OrderField { get { return "Order"; } }

		/// <summary>Loads the group's items of the type, by order.</summary>
		public Result LoadByCostType(ICostGroup costGroup, CostItemType costType)
		{
			DBOperativeCollection operatives = new DBOperativeCollection();
			operatives.Add(new IDOperativeByCommonID("AssetManagement.LCA", "CostItem.CostGroup", ComparisonOperator.Equal, costGroup.CostGroupKey));
			operatives.Add(new IDOperativeByCommonID("AssetManagement.LCA", "CostItem.CostItemType", ComparisonOperator.Equal, costType));
			return Load(operatives);
		}
	}

	public class CostYearItemCollection : BusinessCollection<ICostYearItem>
	{
		protected override string OrderField { get { return "Year"; } }
	}

	/// <summary>
	/// A cost item of a cost group with a cost for each year; each projected item has an actual twin of the same name and order.
	/// </summary>
	public class CostItem : BusinessComponent, ICostItem
	{
		public CostItem() : base("CostItemKey")
		{
		}

		public int CostItemKey { get { return Get<int>("CostItemKey"); } set { Set("CostItemKey", value); } }
		public ICostGroup CostGroup { get { return Reference<ICostGroup>("CostGroup"); } }
		public string Name { get { return Get<string>("Name"); } set { Set("Name", value); } }
		public int Order { get { return Get<int>("Order"); } set { Set("Order", value); } }
		public CostItemType CostItemType { get { return Get<CostItemType>("CostItemType"); } set { Set("CostItemType", value); } }
		public IBusinessCollection YearlyCosts { get { return Children<CostYearItemCollection>("YearlyCosts", "CostItem"); } }

		protected Result ValidateName()
		{
			Result result = Result.Success;
			// Names are unique only within a group and a type, so a projected item and its actual
			// twin can share a name.
			if (IsDuplicate("CostGroup", "CostItemType", "Name"))
			{
				result += new Result(LCAMessageCode.DuplicateCostItemName, "The cost group already has a cost item named " + Name + ".");
			}
			return result;
		}

		/// <summary>The actual item of the group with this item's name.</summary>
		protected ICostItem FindActualTwin()
		{
			CostItemCollection actualItems = new CostItemCollection();
			actualItems.LoadByCostType(CostGroup, CostItemType.ActualCost);
			// This is the first actual item whose name matches, ignoring case, or null when there
			// is none.
			return actualItems.Cast<ICostItem>().FirstOrDefault(i => string.Equals(i.Name, Name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Adds the item as projected, with its yearly costs, and its actual twin with a zero cost for the same years, beside it in its collection.
		/// </summary>
		public Result AddProjectedCostItem()
		{
			// The type is set before ValidateName because the duplicate check includes
			// CostItemType.
			CostItemType = CostItemType.CapitalProject;
			Result result = ValidateName();
			if (result.IsSuccess)
			{
				ProcessCollectionsRecursively = true;
				result += Add();
				if (result.IsSuccess)
				{
					// The twin is built only once this item has been added.
					CostItem twin = NewSibling<CostItem>();
					// This copies the group's raw key rather than the loaded group.
					twin.Set("CostGroup", Get<int>("CostGroup"));
					twin.Name = Name;
					twin.Order = Order;
					twin.CostItemType = CostItemType.ActualCost;
					// The twin gets the same years but no costs.
					foreach (ICostYearItem yearItem in YearlyCosts)
					{
						((ICostYearItem)twin.YearlyCosts.NewChild()).Year = yearItem.Year;
					}
					twin.ProcessCollectionsRecursively = true;
					result += twin.Add();
				}
			}
			return result;
		}

		/// <summary>Updates the item, and its twin's name and order.</summary>
		public Result UpdateProjectedCostItem()
		{
			Result result = ValidateName();
			if (result.IsSuccess)
			{
				// The twin is looked up through the stored copy, before Update, because this
				// instance may already carry the new name. A lookup by that name would miss the
				// twin.
				CostItem stored = new CostItem();
				stored.CostItemKey = CostItemKey;
				stored.LoadByKey();
				ICostItem twin = stored.FindActualTwin();
				result += Update();
				// When there is no twin, only this item is updated.
				if (twin != null)
				{
					twin.Name = Name;
					twin.Order = Order;
					result += twin.Update();
				}
			}
			return result;
		}

		/// <summary>Deletes the item and its twin, with their yearly costs.</summary>
		public Result DeleteProjectedCostItem()
		{
			Result result = Result.Success;
			ICostItem twin = FindActualTwin();
			// Both deletes are attempted, and their results are summed.
			result += Delete();
			if (twin != null)
			{
				result += twin.Delete();
			}
			return result;
		}

		/// <summary>
		/// Every period-th year from the start year, within the number of years, costs the amount grown by the cost increase (%) a year.
		/// </summary>
		public Result AddRecurringCosts(decimal amount, int startYear, int numYears, int period, decimal costIncrease)
		{
			// Only years already in YearlyCosts are set, and the rest keep their costs. A period
			// of 0 throws DivideByZeroException, and a numYears of 0 or less sets nothing. Growth
			// counts years since the start, not occurrences. For example, 1000 from 2020 every 5
			// years at 3% gives 1000.00 in 2020 and 1159.27 in 2025.
			Result result = Result.Success;
			foreach (ICostYearItem yearItem in YearlyCosts)
			{
				int offset = yearItem.Year - startYear;
				if (offset >= 0 && offset < numYears && offset % period == 0)
				{
					yearItem.Cost = Math.Round(amount * (decimal)Math.Pow(1 + (double)costIncrease / 100, offset), 2);
				}
			}
			// All yearly costs are saved, changed or not.
			result += YearlyCosts.Update();
			return result;
		}
	}

	public class CostYearItem : BusinessComponent, ICostYearItem
	{
		public CostYearItem() : base("CostYearItemKey")
		{
		}

		public int CostYearItemKey { get { return Get<int>("CostYearItemKey"); } set { Set("CostYearItemKey", value); } }
		public ICostItem CostItem { get { return Reference<ICostItem>("CostItem"); } }
		public int Year { get { return Get<int>("Year"); } set { Set("Year", value); } }
		public decimal Cost { get { return Get<decimal>("Cost"); } set { Set("Cost", value); } }
	}
}
