/*
 * Holds cost group templates and their ordered cost item templates, each a business component
 * whose properties read and write named fields. A group template refuses to save under a name
 * already taken. It checks item names against the items it holds, ignoring case. Removing an item
 * deletes it and moves each later item's Order down by one. An item template finds itself within a
 * group through a filtered query, takes the first match's key and reloads by that key.
 */
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.AssetManagement.LCA
{
	public interface ICostGroupTemplate : IBusinessComponent
	{
		int CostGroupTemplateKey { get; set; }
		string Name { get; set; }
		string Description { get; set; }
		DateTime? ExpireDate { get; set; }
		ICostItemTemplateCollection CostItems { get; }
		bool DuplicateItemExists(string itemName, int ownKey = 0);
		Result RemoveCostItemTemplate(int costItemTemplateKey);
	}

	public interface ICostItemTemplate : IBusinessComponent
	{
		int CostItemTemplateKey { get; set; }
		ICostGroupTemplate CostGroupTemplate { get; }
		string ItemName { get; set; }
		int Order { get; set; }
		Result LoadByNameAndGroupKey(string itemName, int costGroupTemplateKey);
	}

	public interface ICostItemTemplateCollection : IBusinessCollection
	{
	}

	public class CostItemTemplateCollection : BusinessCollection<ICostItemTemplate>, ICostItemTemplateCollection
	{
		protected override string OrderField { get { return "Order"; } }
	}

	/// <summary>
	/// A template that seeds cost groups: its name is unique; it holds the cost item templates, saved with it.
	/// </summary>
	public class CostGroupTemplate : BusinessComponent, ICostGroupTemplate
	{
		public CostGroupTemplate() : base("CostGroupTemplateKey")
		{
			// Set so that saving the group takes its CostItems collection along with it.
			ProcessCollectionsRecursively = true;
		}

		public int CostGroupTemplateKey { get { return Get<int>("CostGroupTemplateKey"); } set { Set("CostGroupTemplateKey", value); } }
		public string Name { get { return Get<string>("Name"); } set { Set("Name", value); } }
		public string Description { get { return Get<string>("Description"); } set { Set("Description", value); } }
		public DateTime? ExpireDate { get { return Get<DateTime?>("ExpireDate"); } set { Set("ExpireDate", value); } }
		/// <summary>
		/// The items are those whose CostGroupTemplate field refers to this group, ordered by their
		/// Order field.
		/// </summary>
		public ICostItemTemplateCollection CostItems { get { return Children<CostItemTemplateCollection>("CostItems", "CostGroupTemplate"); } }

		protected override Result BeforeSave()
		{
			Result result = Result.Success;
			if (IsDuplicate("Name"))
			{
				// The result stays Success unless the name is taken; then it carries the
				// DuplicateTemplateName code.
				result += new Result(LCAMessageCode.DuplicateTemplateName, "A cost group template named " + Name + " already exists.");
			}
			return result;
		}

		/// <summary>Whether an item other than the one keyed ownKey bears the name, ignoring case.</summary>
		public bool DuplicateItemExists(string itemName, int ownKey = 0)
		{
			// ownKey keeps the item being renamed from matching itself. With Roof (key 3) and HVAC
			// (key 5), checking "roof" with ownKey 3 gives false and with 5 gives true. With the
			// default 0, items with key 0 are skipped too.
			return CostItems.Cast<ICostItemTemplate>().Any(i => i.CostItemTemplateKey != ownKey && string.Equals(i.ItemName, itemName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Deletes the item template; the items after it move up one.</summary>
		public Result RemoveCostItemTemplate(int costItemTemplateKey)
		{
			Result result = Result.Success;
			ICostItemTemplate removed = null;
			result += CostItems.FindByKey(costItemTemplateKey, ref removed);
			if (removed != null)
			{
				result += removed.Delete();
				// The item leaves the collection after its delete, so the loop below does not find
				// it among the later items.
				result += CostItems.RemoveByKey(costItemTemplateKey);
				// removed.Order can still be read after removal. With orders 1, 2, 3 and 4 and
				// order 2 removed, 3 and 4 become 2 and 3, each updated on its own; failures add
				// to the result without stopping the loop.
				foreach (ICostItemTemplate item in CostItems.Cast<ICostItemTemplate>().Where(i => i.Order > removed.Order))
				{
					item.Order -= 1;
					result += item.Update();
				}
			}
			return result;
		}
	}

	public class CostItemTemplate : BusinessComponent, ICostItemTemplate
	{
		public CostItemTemplate() : base("CostItemTemplateKey")
		{
		}

		public int CostItemTemplateKey { get { return Get<int>("CostItemTemplateKey"); } set { Set("CostItemTemplateKey", value); } }
		public ICostGroupTemplate CostGroupTemplate { get { return Reference<ICostGroupTemplate>("CostGroupTemplate"); } }
		public string ItemName { get { return Get<string>("ItemName"); } set { Set("ItemName", value); } }
		public int Order { get { return Get<int>("Order"); } set { Set("Order", value); } }

		/// <summary>Loads the item template of that name in the template; no data found when there is none.</summary>
		public Result LoadByNameAndGroupKey(string itemName, int costGroupTemplateKey)
		{
			Result result = Result.Success;
			DBOperativeCollection operatives = new DBOperativeCollection();
			operatives.Add(new IDOperativeByCommonID("AssetManagement.LCA", "CostItemTemplate.ItemName", ComparisonOperator.Equal, itemName));
			operatives.Add(new IDOperativeByCommonID("AssetManagement.LCA", "CostItemTemplate.CostGroupTemplate", ComparisonOperator.Equal, costGroupTemplateKey));
			CostItemTemplateCollection found = new CostItemTemplateCollection();
			result += found.Load(operatives);
			// Only the first match counts. Its key is set and the item reloaded, and the reload's
			// result replaces the query's, which is returned only when nothing matched.
			if (found.Count > 0)
			{
				CostItemTemplateKey = found[0].CostItemTemplateKey;
				result = LoadByKey();
			}
			return result;
		}
	}
}
