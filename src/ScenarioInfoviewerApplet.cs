/*
 * Shows one scenario in an info-viewer window with a grid of its cost groups. SetDefaultValues
 * registers the scenario component under BO_Scenario and InitView loads it by key and opens the
 * window; loading, navigation, saving changes to the scenario figures, adding or deleting a cost
 * group and recalculating all rebuild the grid through RefreshScenarioGridData. Adding a cost
 * group takes two calls: OnAddCostGroup opens a search over cost group templates and
 * OnReturnFromAddCostGroup adds the selected template to the scenario. GridRearrangeClosed writes
 * the rearranged order back to each cost group.
 */
namespace Welririx.AssetManagement.LCA 
{
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using System;
    using System.Collections.Generic;

    public class ScenarioInfoviewerApplet : InfoViewerApplet
	{
        #region protected constants

        /// <summary>
        /// Id of the scenario component in CompList; every handler here looks the scenario up by
        /// it.
        /// </summary>
        protected const string BO_Scenario = "Scenario";

        #endregion

        protected override string PageUrl
        {
            get
            {
                return this.PagePath + @"/ScenarioInfoviewer.aspx";
            }
        }
        #region protected methods

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            if (CompList != null)
            {
                CompList.Add("Welririx.AssetManagement.LCA.Scenario", BO_Scenario);
            }
            return result;
        }

        protected override Result InitialLoad()
        {
			Result result = Result.Success;

            result += base.InitialLoad();

            result += RefreshScenarioGridData();
            
            
            return result;
        }
        
        #endregion

        #region public methods

        public Result InitView(int scenarioKey)
        {
            Result result = Result.Success;

            IScenario pScenario = CompList.GetById<IScenario>(BO_Scenario);
            // If the component was not registered loading is skipped, but the window still opens
            // and the info viewer is set up for the key.
            if (pScenario != null)
            {
                pScenario.ScenarioKey = scenarioKey;
                result += pScenario.LoadByKey();
            }

            result += this.OpenWindow(PageUrl, 1000, 636);

            result += this.InitInfoViewer(scenarioKey, BO_Scenario);
            
            return result;
        }
         
        public override Result InfoNextButtonClicked(object val, bool windowClosed)
        {
            Result result = Result.Success;
            result += base.InfoNextButtonClicked(val, windowClosed);
            result += this.RefreshScenarioGridData();
            return result;
        }

        public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
        {
            Result result = Result.Success;
            result += base.InfoPreviousButtonClicked(val, windowClosed);
            result += this.RefreshScenarioGridData();
            return result;
        }
        
        public override Result GridRearrangeClosed(params object[] args)
        {
            Result result = Result.Success;
            
            // Do the rearranging
            if (args != null && args.Length > 0 && args[0] is GridState)
            {
                GridState gridrearrange = (GridState)args[0];
                
                if (gridrearrange.DataSource is System.Data.DataView)
                {
                    System.Data.DataView data = (System.Data.DataView)gridrearrange.DataSource;
                    // One component is reused for every row, with its key reassigned before each
                    // load.
                    ICostGroup pCostGroup = this.NewComponent<ICostGroup>();
                    
                    // Rows come from the view's underlying table, so every row is written whatever
                    // filter or sort the view has.
                    foreach (System.Data.DataRow row in data.Table.Rows)
                    {
                        // The gcKey and gcOrder columns are found by name; they are the ones
                        // RefreshScenarioGridData puts in the table.
                        int key = Converter.CastToInt(row.ItemArray.GetValue(data.Table.Columns.IndexOf("gcKey")));
                        int order = Converter.CastToInt(row.ItemArray.GetValue(data.Table.Columns.IndexOf("gcOrder")));

                        pCostGroup.CostGroupKey = key;

                        // Once a load or update fails, result stays failed and the remaining rows
                        // are skipped; for example a failure on the second row leaves the order of
                        // the third and later rows unchanged.
                        if (result.IsSuccess == true)
                        {
                            result = pCostGroup.LoadByKey();
                            if (result.IsSuccess && result.IsNoDataFound == false)
                            {
                                pCostGroup.Order = order;
                                result += pCostGroup.Update();
                            }
                        }
                    }
                }
            }

            // The base handler runs whatever the outcome of the reordering.
            result += base.GridRearrangeClosed(args);

            return result;
        }
        
        public Result OnSaveScenario()
        {
            Result result = Result.Success;

            bool refreshScenarioGridData = false;
            IScenario pScenario = CompList.GetById<IScenario>(BO_Scenario);
            // Only changes to these four fields lead to a grid rebuild after saving; the dirty
            // flags are read before Update runs.
            if (pScenario.IsDirty("DiscountRate") || pScenario.IsDirty("NPVYear") || pScenario.IsDirty("ScenarioYears") || pScenario.IsDirty("StartYear"))
            {
                //We only need to refresh the data if these fields are updated.
                //Everything else does not affect the cost group data
                refreshScenarioGridData = true;
            }

            result += pScenario.Update();
            if (result.IsSuccess)
            {
                result += Page.AddCommand(new CmdUpdateRecordSuccess());
                if (refreshScenarioGridData)
                {
                    result += this.RefreshScenarioGridData();
                }
            }
            else
            {
                // Each known failure code is shown on its own edit box, and result is replaced
                // each time, so the returned result comes from the last matching code.
                Result[] results = result.GetFailedResults();

                foreach (Result subResult in results)
                {
                    if (subResult.Code == LCAMessageCode.ScenarioYearsMustBeAtLeast10)
                    {
                        result = SetValidationMessage("ebScenarioYears", subResult.Description);
                    }
                    if (subResult.Code == LCAMessageCode.DuplicateScenarioName)
                    {
                        result = SetValidationMessage("ebScenarioName", subResult.Description);
                    }
                    if (subResult.Code == LCAMessageCode.NPVYearMustBeBeforeStartYear)
                    {
                        result = SetValidationMessage("ebNPVYear", subResult.Description);
                    }
                    if (subResult.Code == LCAMessageCode.StartYearMustBeLaterThanCurrentYear)
                    {
                        result = SetValidationMessage("ebStartYear", subResult.Description);
                    }
                }
            }
            return result;
        }
     
        public Result OnAddCostGroup()
        {
            Result result = Result.Success;
            
            // OnReturnFromAddCostGroup receives the search result, which is looked up over
            // CostGroupTemplate keyed by its CostGroupTemplateKey.
            result += this.OpenGenericSearchWindow(OnReturnFromAddCostGroup, true, false, "Welririx.AssetManagement.LCA.CostGroupTemplate", "CostGroupTemplate.CostGroupTemplateKey");
            
            return result;
        }

        public Result OnReturnFromAddCostGroup(params object[] parameters)
        {
            Result result = Result.Success;

            // A single GridState parameter with exactly one selected row is required; anything
            // else returns Success and adds nothing.
            if (parameters != null && parameters.Length == 1 && parameters[0] is GridState)
            {
                GridState costGroupTemplateGrid = parameters[0] as GridState;

                if (costGroupTemplateGrid.SelectedRows.Count == 1)
                {
                    // The template key is read by its internal column id rather than a grid column
                    // name.
                    int costGroupTemplateKey = Converter.CastToInt(costGroupTemplateGrid.SelectedRows[0].Cells.GetByInternalColumnID("CostGroupTemplateKey").Value);

                    IScenario pScenario = CompList.GetById<IScenario>(BO_Scenario);

                    ICostGroupTemplate pCostGroupTemplate = NewComponent<ICostGroupTemplate>();
                    pCostGroupTemplate.CostGroupTemplateKey = costGroupTemplateKey;

                    result += pCostGroupTemplate.LoadByKey();
                    if (result.IsSuccess && result.IsNoDataFound == false)
                    {
                        result += pScenario.AddNewCostGroup(pCostGroupTemplate);
                        if (result.IsSuccess)
                        {
                            result += this.RefreshScenarioGridData();
                        }
                        else if (result.HasCode(LCAMessageCode.DuplicateCostGroupName))
                        {
                            // A duplicate cost group name replaces the failed result with a
                            // validation message on gbGrid.
                            result = SetValidationMessage("gbGrid", result.Description);
                        }
                    }
                }
            }

            return result;
        }
	
        public Result OnDeleteCostGroup()
        {
            Result result = Result.Success;
            
            ICostGroup pCostGroup = NewComponent<ICostGroup>();

            GridState control = GetControlValueContaining<GridState>("gScenario");
            // Only the first deleted key is used, even when several rows were deleted.
            if (control != null && control.DeletedKeys.Count > 0)
            {
                int costGroupKey = Converter.CastToInt(control.DeletedKeys[0]);
                pCostGroup.CostGroupKey = costGroupKey;

                result += pCostGroup.LoadByKey();
                if (result.IsSuccess && result.IsNoDataFound == false)
                {
                    result += pCostGroup.Delete();
                    if (result.IsSuccess)
                    {
                        result += this.RefreshScenarioGridData();
                    }
                }
            }

            return result;
        }

        public Result RefreshScenarioGridData()
        {
            Result result = Result.Success;

            IScenario pScenario = CompList.GetById<IScenario>(BO_Scenario);

            IList<CostGroupAggregateData> aggDataList = null;

            // The aggregate list is filled through the ref parameter from the scenario component
            // held in CompList.
            result += LCAUtil.LoadCostGroupAggregateData(ref aggDataList, pScenario);

            System.Data.DataTable data = new System.Data.DataTable();
            data.Columns.Add("gcKey", typeof(int));
            data.Columns.Add("gcOrder", typeof(int));
            data.Columns.Add("gcName", typeof(string));
            data.Columns.Add("gcDesc", typeof(string));
            data.Columns.Add("gcNPV", typeof(decimal));
            data.Columns.Add("gcProjectedCosts", typeof(decimal));
            data.Columns.Add("gcProjectedCostToDate", typeof(decimal));
            data.Columns.Add("gcActualCostToDate", typeof(decimal));
            data.Columns.Add("gcVariance", typeof(decimal));
            data.Columns.Add("gcPercentTotal", typeof(decimal));

            foreach (CostGroupAggregateData aggData in aggDataList)
            {
                // Rows.Add fills values by position, so the argument order must match the column
                // order above.
                data.Rows.Add(aggData.costGroupKey, aggData.order, aggData.name, aggData.description,
                                    aggData.totalNPV, aggData.totalProjectedCosts, aggData.projectedCostsToDate,
                                    aggData.actualCostsToDate, aggData.variance, aggData.percentTotal);
            }

            // When the server-side Grid control is found the table is bound to it; otherwise the
            // posted grid state is given the data and refreshed.
            Grid grid = this.FindControl<Grid>("gScenario");
            if (grid != null)
            {
                result += grid.AddData(data);
            }
            else
            {
                GridState gridstate = this.GetControlValueContaining<GridState>("gScenario");
                if (gridstate != null)
                {
                    result += gridstate.AddData(data, false);
                    result += gridstate.Refresh(true);
                }
            }
            return result;
        }

        public Result OnRecalculateScenario()
        {
            Result result = Result.Success;

            // Recalculating only rebuilds the grid; the figures come from the aggregate data
            // loader.
            result += RefreshScenarioGridData();

            return result;
        }

        public Result OnOpenReport(string reportType)
        {
            Result result = Result.Success;

            IScenario pScenario = CompList.GetById<IScenario>(BO_Scenario);

            // The summary report runs as a child applet, given the report type and the current
            // scenario key.
            result += base.CallChildApplet("Welririx.AssetManagement.LCA.SummaryReportApplet", null, reportType, pScenario.ScenarioKey);
               
            return result;
        }

        #endregion

    }
}
