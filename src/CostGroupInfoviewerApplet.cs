/*
 * Shows one cost group in an info viewer with two grids: projected (capital project) costs and
 * actual costs. InitView loads the cost group component that SetDefaultValues registers under
 * BO_CostGroup, and every later handler reads that same instance. BuildCostGrid defines the
 * columns and PopulateCostTable fills rows from the group's cost items, so both must agree on
 * column positions. The edit, add, delete and reorder handlers write grid changes back to cost
 * items and then redraw through RefreshCostGrid or RefreshGridRow. The currentTab field is kept in
 * page state and decides which grid the recurring-cost handlers use.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.AssetManagement.LCA
{
	public class CostGroupInfoviewerApplet : InfoViewerApplet 
	{
		/// <summary>
		/// Set to "Projected" or "Actual" by the tab handlers; the recurring-cost handlers test it
		/// with Contains("Actual"), and any other value falls back to the projected grid.
		/// </summary>
		protected string currentTab = "Projected";
		protected const string BO_CostGroup = "CostGroup";
		
		protected override string PageUrl { get { return PagePath + "/CostGroupInfoviewer.aspx"; } }

		/// <summary>
		/// The "CurrentTab" key must stay the same here, in RetrieveStateSettings and in
		/// CleanUpStateSettings, or the selected tab is lost between requests.
		/// </summary>
		protected override void SaveStateSettings()
		{
			// store value, save state
			SaveStateValue("CurrentTab", currentTab);

			base.SaveStateSettings();
		}

		protected override Result RetrieveStateSettings()
		{
			// retrieve state
			currentTab = GetStateValue<string>("CurrentTab");

			return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue("CurrentTab");
			base.CleanUpStateSettings();
		}

		/// <summary>
		/// Registers the cost group component under BO_CostGroup; every CompList.GetById call in
		/// this class depends on that registration.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result res = base.SetDefaultValues();

			if (CompList != null)
			{
				CompList.Add("Welririx.AssetManagement.LCA.CostGroup",BO_CostGroup);
			}
			return res;
		}
		/// <summary>
		/// Results are accumulated with +=, so a failed load does not stop the window from opening
		/// or the viewer from initialising.
		/// </summary>
		public Result InitView(int costGroupKey)
		{
			Result res = Result.Success;
						
			ICostGroup cg = CompList.GetById<ICostGroup>(BO_CostGroup);
			cg.CostGroupKey = costGroupKey;

			res += cg.LoadByKey();			

			res += OpenWindow(this.PageUrl, 1000, 636);
			res += InitInfoViewer(costGroupKey, BO_CostGroup);

			PageValidationMode = PageValidationMode.One;


			return res;
		}

		/// <summary>
		/// After the base handling, both grids are rebuilt from the cost group component so they
		/// match the record now shown.
		/// </summary>
		public override Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			Result res = Result.Success;

			res += base.InfoNextButtonClicked(val, windowClosed);

			res += RefreshCostGrid(CostItemType.CapitalProject);
			res += RefreshCostGrid(CostItemType.ActualCost);			

			return res;
		}

		public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			Result res = Result.Success;

			res += base.InfoPreviousButtonClicked(val, windowClosed);

			res += RefreshCostGrid(CostItemType.CapitalProject);
			res += RefreshCostGrid(CostItemType.ActualCost);			
			
			return res;
		}

		/// <summary>
		/// Saves the new row order after the rearrange dialog closes, using one reused ICostItem
		/// for every row. res is assigned, not added, at each load, so once a load or update fails,
		/// the remaining rows are skipped. Only the projected grid is refreshed afterwards.
		/// </summary>
		public override Result GridRearrangeClosed(params Object[] args)
		{
			Result res = Result.Success;

			if (args != null && args.Length > 0 && args[0] is GridState)
			{
				GridState gs = (GridState)args[0];

				if (gs.DataSource is DataView)
				{
					DataView view = (DataView)gs.DataSource;
					ICostItem ci = NewComponent<ICostItem>(); 
					
					int key;
					int order;
					// Iterates the view's underlying table rows; each row's new position comes
					// from its gcOrder value, not from the order in which the loop visits it.
					foreach (DataRow row in view.Table.Rows)
					{
						key = Converter.CastToInt(row.ItemArray.GetValue(view.Table.Columns.IndexOf("gcKey")));
						order = Converter.CastToInt(row.ItemArray.GetValue(view.Table.Columns.IndexOf("gcOrder")));
						ci.CostItemKey = key;
						if (res.IsSuccess)
						{
							res = ci.LoadByKey();

							if (res.IsSuccess && !res.IsNoDataFound)
							{
								ci.Order = order;
								res += ci.UpdateProjectedCostItem();
							}
						}
					}	

					if (res.IsSuccess)
					{	
						ICostGroup cg = CompList.GetById<ICostGroup>(BO_CostGroup);
					
						res += cg.Load();
						res += RefreshCostGrid(CostItemType.CapitalProject);
					}				
				}
			}

			res += base.GridRearrangeClosed(args);

			return res;
		}

		/// <summary>
		/// The success command is queued only when the update succeeds, but both grids are
		/// refreshed either way.
		/// </summary>
		public Result OnUpdateCostGroup()
		{
			Result res = Result.Success;

			ICostGroup cg = CompList.GetById<ICostGroup>(BO_CostGroup);

			res += cg.Update();
			if (res.IsSuccess)
				res += Page.AddCommand(new CmdUpdateRecordSuccess());

			res += RefreshCostGrid(CostItemType.CapitalProject);
			res += RefreshCostGrid(CostItemType.ActualCost);			

			return res;
		}

		/// <summary>
		/// keys[0] is cast to string and names the tab to fill; the grid is then found inside the
		/// loaded control and filled with freshly built columns and data.
		/// </summary>
		public Result SwapActualCosts(params Object[] keys)
		{
			Result res = Result.Success;

			res += FillTab(VContext.SourceID, (string)keys[0], PagePath + "/CostGroup_ActualCosts.ascx");
		
			Grid g = FindControl<Grid>("gActualCosts");

			DataTable dt;
			res += BuildCostGrid(g, out dt, CostItemType.ActualCost); 
						
			res += PopulateCostTable(ref dt, CostItemType.ActualCost);
			res += g.AddData(dt);

			return res;
		}

		public Result SwapProjectedCosts(params Object[] keys)
		{
			Result res = Result.Success;

			res += FillTab(VContext.SourceID, (string)keys[0], PagePath + "/CostGroup_ProjectedCosts.ascx");
		
			Grid g = FindControl<Grid>("gProjectedCosts");

			DataTable dt;
			res += BuildCostGrid(g, out dt, CostItemType.CapitalProject); 
						
			res += PopulateCostTable(ref dt, CostItemType.CapitalProject);
			res += g.AddData(dt);

			return res;
		}

		/// <summary>
		/// Builds a new table and replaces the data of the existing grid's state; if that grid's
		/// state cannot be found, the table is discarded.
		/// </summary>
		public Result RefreshCostGrid(CostItemType costType)
		{
			Result res = Result.Success;

			DataTable dt;
			res += BuildDataTableForCostGrid(out dt, costType);

			res += PopulateCostTable(ref dt, costType);

			GridState gs = null;
			if (costType == CostItemType.ActualCost)
			{
				gs = GetControlValueContaining<GridState>("gActualCosts");
			}
			else if (costType == CostItemType.CapitalProject)
			{
				gs = GetControlValueContaining<GridState>("gProjectedCosts");
			}

			if (gs != null)
			{
				res += gs.AddData(dt, false);
			}

			return res;
		}	
		
		/// <summary>
		/// The Grid created here only lets BuildCostGrid be reused; its column definitions are
		/// thrown away and only the table is kept.
		/// </summary>
		protected Result BuildDataTableForCostGrid(out DataTable dt, CostItemType costType)
		{
			Result res = Result.Success;

			Grid g = new Grid();

			res += BuildCostGrid(g, out dt, costType);

			return res;
		}

		/// <summary>
		/// The table layout is fixed: 0 key, 1 order, 2 name; for projected costs 3 is NPV and 4 is
		/// the total, with years from 5; for actual costs 3 is the total, with years from 4.
		/// PopulateCostTable depends on these positions.
		/// </summary>
		protected Result BuildCostGrid(Grid g, out DataTable dt, CostItemType costType)
		{
			Result res = Result.Success;
			
			ICostGroup cg = CompList.GetById<ICostGroup>(BO_CostGroup);	

			dt = new DataTable();
			dt.Columns.Add(new DataColumn("gcKey", typeof(int)));
			dt.Columns.Add(new DataColumn("gcOrder", typeof(int)));
			dt.Columns.Add(new DataColumn("gcName", typeof(string)));

			string title;
            if (costType == CostItemType.CapitalProject)
			{
				title = LoadLocalString("NPV");
				g.Columns.Add(AddNewGridColumn("gcNPVTotal",title));
				
				title = LoadLocalString("Total");
				g.Columns.Add(AddNewGridColumn("gcTotalProjected", title));
				
				dt.Columns.Add(new DataColumn("gcNPVTotal", typeof(decimal)));
				dt.Columns.Add(new DataColumn("gcTotalProjected", typeof(decimal)));
			}
            else if (costType == CostItemType.ActualCost)
			{
				title = LoadLocalString("Total");
				g.Columns.Add(AddNewGridColumn("gcTotalActual", title));

				dt.Columns.Add(new DataColumn("gcTotalActual", typeof(decimal)));
				
			}


			int numYears = cg.Scenario.ScenarioYears;
			int startYear = cg.Scenario.StartYear;

			// With a start year of 5 and 3 scenario years, the loop adds gcCost5, gcCost6 and
			// gcCost7. When the start year is zero or below, no year columns are added.
			if (startYear > 0)
			{
				GridColumn c;
				for (int i=startYear; i<numYears+startYear; i++)
				{					
					c = new GridColumn("gcCost" + i.ToString(),i.ToString());					
					c.DecimalPlaces = 2;
					c.Format = TextFormats.Currency;
					c.Width = new Unit(100, UnitType.Pixel);
					g.Columns.Add(c);

					dt.Columns.Add(new DataColumn("gcCost"+i.ToString(), typeof(decimal)));
				}
			}

			return res;
		}

		/// <summary>
		/// Used for the total and NPV columns; unlike the year columns built in BuildCostGrid,
		/// these are marked read-only and are 120 pixels wide.
		/// </summary>
		protected GridColumn AddNewGridColumn(string columnName, string title)
		{
			GridColumn gc = new GridColumn(columnName, title);
			gc.ReadOnly = true;
			gc.DecimalPlaces = 2;
			gc.Width = new Unit(120, UnitType.Pixel);
			gc.Format = TextFormats.Currency;

			return gc;
		}
		
		protected Result PopulateCostTable(ref DataTable dt, CostItemType costType) 
		{
			Result res = Result.Success;
			// Index of the first year column in the table, matching the layout BuildCostGrid
			// creates for each cost type.
			int arrayStartIndex = 0;

            if (costType == CostItemType.CapitalProject)
			{
				arrayStartIndex = 5;
			}
            else if (costType == CostItemType.ActualCost)
			{
				arrayStartIndex = 4;
			}

			ICostGroup cg = CompList.GetById<ICostGroup>(BO_CostGroup);

			int npvYear = cg.Scenario.NPVYear;
			int startYear = cg.Scenario.StartYear;

			ICostItemCollection costCollection = (ICostItemCollection)NewComponent("Welririx.AssetManagement.LCA.CostItemCollection");
			res += costCollection.LoadByCostType(cg, costType);

			// When the load fails or finds no items, the table is left with columns but no rows.
			if (res.IsSuccess && !res.IsNoDataFound)
			{
				foreach (ICostItem costItem in costCollection)
				{
				    // The array is sized to the table, so the fixed indices below only work with a
				    // table built by BuildCostGrid.
				    object[] values = new object[dt.Columns.Count];
				    DataRow rowData = dt.NewRow();

					values[0] = costItem.CostItemKey;
					values[1] = costItem.Order;
                    values[2] = costItem.Name;

					decimal npv = 0;
					decimal totalProjected = 0;

					foreach (ICostYearItem yearItem in costItem.YearlyCosts)
					{
						// For example, a projected item with start year 5 puts the cost for year 7
						// at index 7 - 5 + 5 = 7, which is the gcCost7 column. Years with no year
						// item stay unset.
						values[yearItem.Year - startYear + arrayStartIndex] = yearItem.Cost;

						totalProjected += yearItem.Cost;
						// NPV is summed for both cost types but is written to the row only for
						// projected costs.
						npv += LCAUtil.CalculateNPV(yearItem.Year - npvYear, yearItem.Cost, cg.Scenario.DiscountRate);
					}

					if (costType == CostItemType.CapitalProject)
					{
						values[3] = npv;
						values[4] = totalProjected;
					}
                    else if (costType == CostItemType.ActualCost)
					{
						values[3] = totalProjected;
					}

					rowData.ItemArray = values;

					dt.Rows.Add(rowData);
				}
			}

			return res;
		}

		public Result OnSelectProjectedCostTab()
		{
			Result res = Result.Success;
			this.currentTab = "Projected";
			return res; 
		}
		public Result OnSelectActualCostTab()
		{
			Result res = Result.Success;
			this.currentTab = "Actual";
			return res;
		}

		/// <summary>
		/// Takes the first selected row's internal "Key" cell and opens the recurring costs popup
		/// for it, with OnReturnFromRecurringCosts as the callback. With no row selected, a
		/// localized message is shown instead.
		/// </summary>
		public Result OnEnterRecurringCosts()
		{
			Result res = Result.Success;
			
			GridState gs;
			int costItemKey = 0;

			if (currentTab.Contains("Actual"))
			{
				gs = GetControlValueContaining<GridState>("gActualCosts");
			}
			else
			{
				gs = GetControlValueContaining<GridState>("gProjectedCosts");
			}

			if (gs != null && gs.SelectedRows.Count > 0)
			{
				costItemKey = Converter.CastToInt(gs.SelectedRows[0].Cells.GetByInternalColumnID("Key").Value);

				res += CallChildApplet("Welririx.AssetManagement.LCA.RecurringCostsPopupApplet", new EventDelegate(OnReturnFromRecurringCosts), costItemKey);
			}
			else
			{
				string s = LoadLocalString("SelectARow");
				res += OpenMessageBox(s);
			}
			
			return res;
		}

		public Result OnReturnFromRecurringCosts(params object[] parameters)
		{
			Result res = Result.Success;

			// Acts only when exactly two parameters come back; only the first, the cost item key,
			// is used here.
			if (parameters != null && parameters.Length == 2)
			{
				int costItemKey = Converter.CastToInt(parameters[0]);
				GridState gs = null;

				if (currentTab.Contains("Actual"))
				{
					gs = GetControlValueContaining<GridState>("gActualCosts");
				}
				else
				{
					gs = GetControlValueContaining<GridState>("gProjectedCosts");
				}				

				if (gs != null)
				{
					res += RefreshGridRow(costItemKey, gs);
				}
			}

			return res;
		}

		/// <summary>
		/// Cells are addressed by the cost item key as a string, so the grid's row IDs must be cost
		/// item keys. Only years that have a year item are overwritten, and NPV is computed only
		/// for capital project items.
		/// </summary>
		public Result RefreshGridRow(int costItemKey, GridState gs)
		{
			Result res = Result.Success;
			
			ICostItem ci = NewComponent<ICostItem>();
			ci.CostItemKey = costItemKey;
			res += ci.LoadByKey();			

			decimal discountRate = ci.CostGroup.Scenario.DiscountRate;
			int npvYear = ci.CostGroup.Scenario.NPVYear;
			
			if (res.IsSuccess && !res.IsNoDataFound)
			{
				decimal total = 0;
				decimal npv = 0;

				foreach (ICostYearItem yearItem in ci.YearlyCosts)
				{
					res += gs.SetCellData(costItemKey.ToString(), "gcCost" + yearItem.Year, yearItem.Cost);
					total += yearItem.Cost;

					if (ci.CostItemType == CostItemType.CapitalProject)
					{
						npv += LCAUtil.CalculateNPV(yearItem.Year - npvYear, yearItem.Cost, discountRate);
					}
				}
				res += gs.SetCellData(costItemKey.ToString(), "gcName", ci.Name);
				if (ci.CostItemType == CostItemType.ActualCost)
				{
					res += gs.SetCellData(costItemKey.ToString(), "gcTotalActual", total);
				}
                else if (ci.CostItemType == CostItemType.CapitalProject)
				{
					res += gs.SetCellData(costItemKey.ToString(), "gcTotalProjected", total);
					res += gs.SetCellData(costItemKey.ToString(), "gcNPVTotal", npv);
				}

				res += gs.Refresh(true);
			}	

			return res;
		}

		/// <summary>
		/// Handles only the first added row of the projected grid. Every scenario year gets a year
		/// item, and blank cells leave that item's cost unset.
		/// </summary>
		public Result OnAddCostItem()
		{
			Result res = Result.Success;
			
			GridState gs = GetControlValueContaining<GridState>("gProjectedCosts");
			if (gs != null && gs.AddedRows.Count > 0)
			{
				ICostGroup cg = CompList.GetById<ICostGroup>(BO_CostGroup);	

				// Integer division: with 6 existing cost items the new order is 6/2 + 1 = 4.
				int order = cg.CostItems.Count/2+1;

				ICostItem ci = (ICostItem)cg.CostItems.NewChild();
				ci.Order = order;
				ci.CollectionMaxRecords = 0;
				ci.Name = gs.AddedRows[0].Cells["gcName"].Value.ToString();

				int numYears = cg.Scenario.ScenarioYears;
				int startYear = cg.Scenario.StartYear;

				for (int i=0; i<numYears; i++)
				{
					ICostYearItem cyi = (ICostYearItem)ci.YearlyCosts.NewChild();
					cyi.Year = startYear + i;
					string columnName = "gcCost" + (startYear + i).ToString();
					string cost = gs.AddedRows[0].Cells[columnName].Value.ToString();
					if (!string.IsNullOrEmpty(cost))
						cyi.Cost = Converter.ConvertToDecimal(cost);

				}

				res += ci.AddProjectedCostItem();							

				if (res.IsSuccess)
				{
					res += gs.AcceptEdits();
					res += RefreshCostGrid(CostItemType.CapitalProject);
					res += gs.Refresh(true);
					res += RefreshCostGrid(CostItemType.ActualCost);
					IsClean = true;
				}
				else if (res.HasCode(LCAMessageCode.DuplicateCostItemName))
				{
					// Replaces the result with a validation message attached to the name column of
					// the projected grid.
					res = SetValidationMessage("gProjectedCosts!gcName", res.Description);
				}
			}

			return res;
		}

		/// <summary>
		/// For each updated row, the item is reloaded and the cell values are copied over its
		/// stored year items; year columns with no stored year item are ignored. Yearly costs and
		/// the name are saved in one "UpdateCost" transaction, which is rolled back on failure. res
		/// carries over between rows, so once it is unsuccessful, later rows are loaded but not
		/// saved.
		/// </summary>
		public Result OnUpdateProjectedCostItem()
		{
			Result res = Result.Success;
			
			GridState gs = GetControlValueContaining<GridState>("gProjectedCosts");

			if (gs != null && gs.UpdatedRows.Count > 0)
			{
				int costItemKey;

				ICostItem ci = NewComponent<ICostItem>();
				
				foreach (GridState.GridRow gr in gs.UpdatedRows)
				{
					costItemKey = Converter.CastToInt(gr.Cells.GetByInternalColumnID("Key").Value);
					ci.CostItemKey = costItemKey;

					ci.CollectionMaxRecords = 0;
					res += ci.LoadByKey();

					foreach (ICostYearItem cyi in ci.YearlyCosts)
					{
						string columnName = "gcCost" + cyi.Year.ToString();
						string cost = gr.Cells[columnName].Value.ToString();
						
						if (!string.IsNullOrEmpty(cost))
							cyi.Cost = Converter.ConvertToDecimal(cost);
					}

					string name = gr.Cells["gcName"].Value.ToString();

					if (res.IsSuccess)
						res += ci.BeginTransaction("UpdateCost");

					if (res.IsSuccess)
					{

						res += ci.YearlyCosts.Update();
					
						ci.Name = name;
						res += ci.UpdateProjectedCostItem();

						if (res.IsSuccess)
						{
							res += ci.CommitTransaction("UpdateCost");

							res += gs.AcceptEdits();
							res += RefreshGridRow(ci.CostItemKey, gs);
							res += RefreshCostGrid(CostItemType.ActualCost);
							IsClean = true;
						}
						else
						{
							if (res.HasCode(LCAMessageCode.DuplicateCostItemName))
							{
								res = SetValidationMessage("gProjectedCosts!gcName", res.Description);
							}

							res += ci.RollBackTransaction("UpdateCost");
						}
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Unlike the projected handler, this one uses no transaction and saves only the yearly
		/// costs, not the name. Each row is refreshed whatever the save result.
		/// </summary>
		public Result OnUpdateActualCostItem()
		{
			Result res = Result.Success;

			GridState gs = GetControlValueContaining<GridState>("gActualCosts");

			if (gs != null && gs.UpdatedRows.Count > 0)
			{
				int costItemKey;

				ICostItem ci = NewComponent<ICostItem>();
				
				foreach (GridState.GridRow gr in gs.UpdatedRows)
				{
					costItemKey = Converter.CastToInt(gr.Cells.GetByInternalColumnID("Key").Value);
					ci.CostItemKey = costItemKey;

					ci.CollectionMaxRecords = 0;
					res += ci.LoadByKey();

					foreach (ICostYearItem cyi in ci.YearlyCosts)
					{
						string columnName = "gcCost" + cyi.Year.ToString();
						string cost = gr.Cells[columnName].Value.ToString();
						
						if (!string.IsNullOrEmpty(cost))
							cyi.Cost = Converter.ConvertToDecimal(cost);
					}

					res += ci.YearlyCosts.Update();
					res += gs.AcceptEdits();
					res += RefreshGridRow(costItemKey, gs);
					IsClean = true;
				}
			}

			return res;
		}

		/// <summary>
		/// Deletes only the first deleted key; the projected grid is not rebuilt here, only the
		/// actual costs grid is refreshed.
		/// </summary>
		public Result OnDeleteCostItem()
		{
			Result res = Result.Success;
			GridState gs = GetControlValueContaining<GridState>("gProjectedCosts");
			
			if (gs != null && gs.DeletedKeys.Count > 0)
			{
				ICostItem ci = NewComponent<ICostItem>();
				int ciKey = Converter.CastToInt(gs.DeletedKeys[0]);
				ci.CostItemKey= ciKey;
				res += ci.LoadByKey();

				res += ci.DeleteProjectedCostItem();
				res += RefreshCostGrid(CostItemType.ActualCost);
				IsClean = true;
			}

			return res;
		}
	}
}
