/*
 * Collects the data for a new cost group template and its cost items, then saves it.
 * SetDefaultValues registers the business component in CompList under the id CostGroupTemplate.
 * Every handler fetches that same instance, so grid edits build up in its CostItems collection
 * until SaveCostGroupTemplate calls Add. Each grid handler acts on exactly one changed row,
 * rejects duplicate item names, and redraws the grid from the component. After a successful save
 * the view switches to the finished page.
 */
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.AssetManagement.LCA;

namespace Welririx.AssetManagement.LCA
{
	/// <summary>
	/// CreateCostGroupTemplate applet class
	/// </summary>
	public class CreateCostGroupTemplateApplet : VisualApplet
	{
		private const string BO_CostGroupTemplate = "CostGroupTemplate";
		/// <summary>
		/// SaveCostGroupTemplate treats a failure with this result code as a name clash and reports
		/// it at the name box.
		/// </summary>
		private const long DuplicateNameCode = 59714250296192999L;

		protected override string PageUrl
		{
			get { return PagePath + @"/CostGroupTemplateCreate.aspx"; }
		}
		
		protected override Result SetDefaultValues()
		{
			Result result = base.SetDefaultValues();
			if (CompList != null)
			{
				CompList.Add("Welririx.AssetManagement.LCA.CostGroupTemplate", BO_CostGroupTemplate);
			}
			return result;
		}

		public override Result InitView()
		{
			Result result = Result.Success;
			result = SetViewPage(PageUrl);
			return result;
		}
		
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad();
			// Once the view is on the finished page, the tab title set by the create page is left
			// unchanged.
			if (!Page.ViewPage.Contains("CostGroupTemplateCreate_finished.aspx"))
			{
				string msg = LoadLocalString("Title");
				result += SetViewTabTitle(msg);
			}
			return result;
		}

		public Result SaveCostGroupTemplate()
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);
		 	// If page validation fails, nothing is saved and success is returned, leaving the
		 	// validation messages on screen.
		 	if (ValidatePageControls())
			{
				result += costGroupTemplate.Add();
				if (result.IsSuccess)
				{
					result += SetViewPage(PagePath + @"/CostGroupTemplateCreate_finished.aspx");
				}
				else if (result.Code == DuplicateNameCode)
				{
					// The failure result is replaced by the validation message result, so the
					// description appears next to ebName and not as a general error.
					result = SetValidationMessage("ebName", result.Description);
				}
			}
			return result;
		}

		public Result OnGridAddCostItem()
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);
			GridState data = GetControlValueContaining<GridState>("gCostItems");
			// Only a grid postback carrying exactly one added row is handled; any other count is
			// ignored.
			if (data != null && data.AddedRows.Count == 1)
			{
				string itemName = data.AddedRows[0].Cells.GetByInternalColumnID("ItemName").Value.ToString();
				if (!costGroupTemplate.DuplicateItemExists(itemName))
				{
					ICostItemTemplate costItemTemplate = 
						(ICostItemTemplate) costGroupTemplate.CostItems.NewChild();
					// The new key is one above the largest key present; for example, keys 1, 2 and
					// 5 give 6.
					costItemTemplate.CostItemTemplateKey = costGroupTemplate.CostItems.Cast<ICostItemTemplate>().Max(i => i.CostItemTemplateKey) + 1;
					costItemTemplate.Order = costGroupTemplate.CostItems.Count;
					costItemTemplate.ItemName = itemName;
					// The edits are accepted and the grid is refreshed from the component, so it
					// shows the key and order assigned above.
					result += data.AcceptEdits();
					result += data.Refresh(true);
				}
				else
				{
					string msg = LoadLocalString("DuplicateCostItemName");
					result += SetValidationMessage("gCostItems!gcName", msg);
				}
			}
			return result;
		}

		public Result OnGridUpdateCostItem()
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);
			GridState data = GetControlValueContaining<GridState>("gCostItems");
			if (data != null && data.UpdatedRows.Count == 1)
			{
				int costItemTemplateKey = Converter.CastToInt
					(data.UpdatedRows[0].Cells.GetByInternalColumnID("CostItemTemplateKey").Value);
				string itemName = data.UpdatedRows[0].Cells.GetByInternalColumnID("ItemName").Value.ToString();
				// Passing the item's own key lets a row keep its current name without being
				// flagged as a duplicate of itself.
				if (!costGroupTemplate.DuplicateItemExists(itemName, costItemTemplateKey))
				{
					ICostItemTemplate costItemTemplate = null;
					result += costGroupTemplate.CostItems.FindByKey<ICostItemTemplate>
						(costItemTemplateKey, ref costItemTemplate);
					// If the key is not found, the name is not changed, but the grid edits are
					// still accepted.
					if (costItemTemplate != null)
					{
						costItemTemplate.ItemName = itemName;
					}
					result += data.AcceptEdits();
					result += data.Refresh(true);
				}
				else
				{
					string msg = LoadLocalString("DuplicateCostItemName");
					result += SetValidationMessage("gCostItems!gcName", msg);
				}
			}
			return result;
		}

		public Result OnGridDeleteCostItem()
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);
			GridState data = GetControlValueContaining<GridState>("gCostItems");
			if (data != null && data.DeletedKeys.Count == 1)
			{
				int costItemTemplateKey = Converter.CastToInt(data.DeletedKeys[0].ToString());
				ICostItemTemplate costItemTemplate = null;
				result += costGroupTemplate.CostItems.FindByKey<ICostItemTemplate>
					(costItemTemplateKey, ref costItemTemplate);
				int order = 0;
				if (costItemTemplate != null)
				{
					order = costItemTemplate.Order;
					costGroupTemplate.CostItems.RemoveByKey(costItemTemplateKey);
				}
				// The items after the removed one are closed up so that orders stay contiguous.
				// For example, orders 1, 2, 3, 4 with 2 removed become 1, 2, 3. An order of 0 or
				// an item not found skips this step.
				if (order > 0)
				{
					foreach (ICostItemTemplate item in costGroupTemplate.CostItems)
					{
						if (item.Order > order)
						{
							item.Order -= 1;
						}
					}
				}
			}
			// The grid is refreshed even when the postback did not carry exactly one deleted key.
			if (data != null)
			{
				result += data.Refresh(true);
			}
			return result;
		}

		public Result OpenInfoviewer()
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);
			// The infoviewer applet is opened by type name and receives the template's key.
			result += OpenApplet(@"Welririx.AssetManagement.LCA.CostGroupTemplateInfoviewerApplet",
				costGroupTemplate.CostGroupTemplateKey);
			return result;
		}
	}
}
