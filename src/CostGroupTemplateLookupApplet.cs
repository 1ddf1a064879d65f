/*
 * Provides a search form for cost group templates, with a filter on expiry and on cost item names,
 * plus deletion of the rows selected in the result grid. PerformSearch reads the expired check box
 * and the cost item edit box, turns them into database operatives and hands them to the base
 * search. Deletion takes two steps: OnDeleteCostGroupTemplate shows a yes/no prompt whose answer
 * is routed to DeleteCostGroupTemplate. That method deletes the selected rows inside one
 * transaction and then reruns the search.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Search;
using Welririx.AssetManagement.LCA;

namespace Welririx.AssetManagement.LCA
{
	/// <summary>
	///  Search form applet class
	/// </summary>
	public class CostGroupTemplateLookupApplet : SearchApplet
	{    	
		protected override string PageUrl
		{
			get { return PagePath + @"/CostGroupTemplateLookup.ascx"; }
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			try
			{
				result += base.InitialLoad();
				GetDecoratedName("SearchEdit_ebCostItem");
				// The edit box is given the plain ID ebCostItem here so that PerformSearch can
				// read its value under that name.
				EditBox eb = FindControl<EditBox>("SearchEdit_ebCostItem");
				if (eb != null)
				{
					eb.ID = "ebCostItem";
				}
			}
			catch (Exception exc)
			{
				// Exceptions are shown to the user instead of being rethrown, and the returned
				// result does not carry the exception.
				OpenErrorBox(exc);
			}
			return result;
		}

		public override Result InitView()
		{
			Result result = Result.Success;
			result = InitView(false, PageUrl);
			return result;
		}

		public override Result PerformSearch()
		{
			Result result = Result.Success;
			string ctrlName = GetDecoratedName("cbExpired");

			bool searchExpired = (bool) GetControlValueContaining(ctrlName);
			DBOperativeCollection includeExpiredOpColl = new DBOperativeCollection();
			DBOperativeCollection includeExpiredOrOpColl = new DBOperativeCollection();
			string appExtName = "AssetManagement.LCA";

			string commonID = "CostGroupTemplate.ExpireDate"; 
			// When expired templates are hidden, a template matches if its ExpireDate is today or
			// later or is null. The two tests are nested as an OR group, and that group is ANDed
			// with the outer filter.
			if (!searchExpired)
			{
				includeExpiredOrOpColl.Add(new IDOperativeByCommonID
					(appExtName, commonID, ComparisonOperator.GreaterThanEquals, ServerApplication.GetDateNow()));
				includeExpiredOrOpColl.Add(new IDOperativeByCommonID
					(appExtName, commonID, ComparisonOperator.IsNull, (string) null));
				includeExpiredOpColl.Add(new IDOpNestCollection(includeExpiredOrOpColl, 
					Concatinator.Or, Concatinator.And));
			}

			string costItem = GetControlValueContaining("ebCostItem").ToString();
			DBOperativeCollection searchOpCollection = new DBOperativeCollection();
			DBOperativeCollection costItemOpColl = new DBOperativeCollection();
			// A non-empty cost item text adds a subquery. It selects
			// CostItemTemplate.CostGroupTemplate from items whose ItemName is LIKE the text, and
			// the template key must be in that list. This filter is ANDed whether or not expired
			// templates are included.
			if (costItem != null && costItem.Length > 0)
			{
				// this allows the app to search based on a subquery query on the cost item templates
				commonID = "CostItemTemplate.CostGroupTemplate";
				costItemOpColl.Add(new IDOperativeByCommonID(appExtName, commonID));

				commonID = "CostItemTemplate.ItemName";
				searchOpCollection.Add(new IDOperativeByCommonID(appExtName, commonID, ComparisonOperator.Like, costItem));
				
				commonID = "CostGroupTemplate.CostGroupTemplateKey";
				includeExpiredOpColl.Add(new IDOperativeByCommonID(appExtName, commonID, ComparisonOperator.IsInTheList, 
					new DBSubQuery(costItemOpColl, searchOpCollection, (DBOperativeCollection) null, (DBOperativeCollection) null)));
			}

			result = PerformSearch(includeExpiredOpColl, false);
			if (Page != null)
			{
				// Moves the search tab pane to the List tab so the user sees the results.
				Page.AddCommand( new CmdSetCurrentTab("_ctl0_gdSearchTabPane", "List"));
			}
			return result;
		}

		public Result OnDeleteCostGroupTemplate()
		{
			Result result = Result.Success;
			GridState data = GetControlValueContaining<GridState>("gdSearch");
			if (data != null && data.SelectedRows.Count > 0)
			{
				string msg = LoadLocalString(@"DeleteCostGroupTemplatePrompt");
				result += OpenMessageBox(msg,
					new EventDelegate(DeleteCostGroupTemplate),
					CmdShowMessageBox.MessageBoxButton.YesNo);
			}
			return result;
		}

		public Result DeleteCostGroupTemplate(params object[] parameters)
		{
			Result result = Result.Success;
			// Only the YES button proceeds, compared case-insensitively; any other answer returns
			// success without deleting.
			if (parameters != null && parameters.Length > 0
				&& parameters[0] is string && String.Compare(parameters[0].ToString().ToUpper(), @"YES") == 0)
			{
				// One component instance is reused for every selected row, so Clear resets it
				// before each key is loaded.
				ICostGroupTemplate costGroupTemplate = NewComponent<ICostGroupTemplate>();
				GridState data = GetControlValueContaining<GridState>("gdSearch");
				if (data != null && data.SelectedRows.Count > 0)
				{
					result += costGroupTemplate.BeginTransaction("DelCstGrpTemplate");
					if (result.IsSuccess)
					{
						foreach (GridState.GridRow row in data.SelectedRows)
						{
							result += costGroupTemplate.Clear();
							costGroupTemplate.CostGroupTemplateKey = Converter.CastToInt
								(row.Cells["CostGroupTemplate.CostGroupTemplateKey"].Value);
							Result loaded = costGroupTemplate.LoadByKey();
							result += loaded;
							if (loaded.IsSuccess && !loaded.IsNoDataFound)
							{
								result += costGroupTemplate.Delete();
							}
						}
						// A single failed load or delete rolls back every deletion in the batch,
						// not just that row.
						if (result.IsSuccess)
						{
							result = costGroupTemplate.CommitTransaction("DelCstGrpTemplate");
						}
						else
						{
							result += costGroupTemplate.RollBackTransaction("DelCstGrpTemplate");
						}
					}
					// The search is rerun after both commit and rollback, so the grid shows the
					// rows that still exist.
					result += PerformSearch();
				}
			}
			return result;
		}
	}
}
