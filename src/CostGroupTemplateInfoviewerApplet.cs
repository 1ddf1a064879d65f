using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.AssetManagement.LCA;

namespace Welririx.AssetManagement.LCA
{
	/// <summary>
	/// CostGroupTemplateInfoviewer applet class
	/// </summary>
	public class CostGroupTemplateInfoviewerApplet : InfoViewerApplet
	{ 
		/// <summary>
		/// Registry id under which the template is stored in CompList, and looked up by every
		/// handler here.
		/// </summary>
		protected const string BO_CostGroupTemplate = "CostGroupTemplate";
		/// <summary>
		/// Result code compared with the update result. When they match, the description is shown
		/// against the name box.
		/// </summary>
		private const long DuplicateNameCode = 59714250296192999L;
		protected override string PageUrl
		{
			get { return PagePath + @"/CostGroupTemplateInfoviewer.aspx"; }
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
		
		public Result InitView(int key)
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);
			costGroupTemplate.CostGroupTemplateKey = key;
			result += costGroupTemplate.LoadByKey();
			result += InitInfoViewer(key, BO_CostGroupTemplate);
			result += OpenWindow(PageUrl, 700, 536);
			return result;
		}

		public Result OnUpdateCostGroupTemplate()
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);

			// Nothing is saved unless the page controls pass validation.
			if (ValidatePageControls())
			{
				result += costGroupTemplate.Update();
				if (result.Code == DuplicateNameCode)
				{
					result += SetValidationMessage("ebName", result.Description);
				}
				else if (result.IsSuccess)
				{
					result += Page.AddCommand(new CmdUpdateRecordSuccess());
				}
			}
			return result;
		}

		public Result AddCostItemTemplate()
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);
			GridState data = GetControlValueContaining<GridState>("gCostItems");
			// Exactly one added row is required; any other count is ignored.
			if (data != null && data.AddedRows.Count == 1)
			{
				string itemName = data.AddedRows[0].Cells.GetByInternalColumnID("Name").Value.ToString();
				ICostItemTemplate costItemTemplate = NewComponent<ICostItemTemplate>();
				// The name is looked up within this template only. The item is added only when no
				// match is found.
				result = costItemTemplate.LoadByNameAndGroupKey(itemName,
					costGroupTemplate.CostGroupTemplateKey);
				if (result.IsSuccess && result.IsNoDataFound)
				{
					costItemTemplate.Clear();
					costItemTemplate.CostGroupTemplate.CostGroupTemplateKey =
						costGroupTemplate.CostGroupTemplateKey;
					costItemTemplate.ItemName = itemName;
					// Appends at the end. Example: a template with 3 items gets order 4.
					costItemTemplate.Order = costGroupTemplate.CostItems.Count + 1;
					result += costItemTemplate.Add();
					// The collection is reloaded so the refreshed grid includes the new item.
					result += costGroupTemplate.CostItems.Load();
					result += data.AcceptEdits();
					result += data.Refresh(true);
				}
				else
				{
					string msg = LoadLocalString("DuplicateItemName");
					result += SetValidationMessage("gCostItems!gcName", msg);
				}
			}
			return result;
		}

		public Result DeleteCostItemTemplate()
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);
			GridState data = GetControlValueContaining<GridState>("gCostItems");
			if (data != null && data.DeletedKeys.Count == 1)
			{
				int key = Converter.CastToInt(data.DeletedKeys[0]);
				result += costGroupTemplate.RemoveCostItemTemplate(key);
				result += data.Refresh(true);
			}
			return result;
		}

		public Result UpdateCostItemTemplate()
		{
			Result result = Result.Success;
			ICostGroupTemplate costGroupTemplate = CompList.GetById<ICostGroupTemplate>(BO_CostGroupTemplate);
			GridState data = GetControlValueContaining<GridState>("gCostItems");
			if (data != null && data.UpdatedRows.Count == 1)
			{
				int key = Converter.CastToInt(data.UpdatedRows[0].Cells.GetByInternalColumnID("Key").Value);
				string itemName = data.UpdatedRows[0].Cells.GetByInternalColumnID("Name").Value.ToString();
				ICostItemTemplate costItemTemplate = NewComponent<ICostItemTemplate>();
				result = costItemTemplate.LoadByNameAndGroupKey(itemName,
					costGroupTemplate.CostGroupTemplateKey);
				if (result.IsSuccess)
				{
					// A rename is allowed when the name is unused, or when it already belongs to
					// this same item.
					if (result.IsNoDataFound || costItemTemplate.CostItemTemplateKey == key)
					{
						costItemTemplate.CostItemTemplateKey = key;
						// The item is reloaded by key, because the name lookup may have loaded a
						// different record or none at all.
						result = costItemTemplate.Load();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							costItemTemplate.ItemName = itemName;
							result += costItemTemplate.Update();
							result += costGroupTemplate.CostItems.Load();
							result += data.AcceptEdits();
							result += data.Refresh(true);
						}
					}
					else
					{
						string msg = LoadLocalString("DuplicateItemName");
						result += SetValidationMessage("gCostItems!gcName", msg);
					}
				}
			}
			return result;
		}

		public override Result GridRearrangeClosed(params object[] args)
		{
			Result result = Result.Success;
			if (args != null && args.Length > 0 && args[0] is GridState)
			{
				GridState data = (GridState) args[0];
				// A rearranged grid is bound to the item collection itself, so Update saves the
				// new orders.
				if (data.DataSource is ICostItemTemplateCollection)
				{
					ICostItemTemplateCollection itemColl = data.DataSource as ICostItemTemplateCollection;
					result += itemColl.Update();
				}
			}
			result += base.GridRearrangeClosed(args);
			return result;
		}

	}
}
