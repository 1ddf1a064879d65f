/*
 * Search applet for life cycle analyses. PerformSearch builds a criteria collection. Unless the
 * expired checkbox is ticked, it keeps only analyses that have not expired. When scenario or cost
 * group edit boxes hold text, it adds join conditions linking analysis to scenario, and scenario
 * to cost group. It then runs a distinct search and switches to the list tab. The popup methods
 * open scenario and cost group pickers with the current names, and their callbacks write the
 * picked name back. Deletion asks for confirmation, deletes the selected analyses in one
 * transaction, and then runs the search again.
 */
using System;
using System.Collections.Generic;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.AssetManagement.LCA
{
    /// <summary>
    /// Search item applet used to search life cycle analyses
    /// </summary>
    public class LifeCycleAnalysisLookupApplet : SearchApplet
    {
        protected override string PageUrl
        {
            get { return PagePath + "/LifeCycleAnalysisLookup.ascx"; }
        }

        public override Result InitView()
        {
            return base.InitView(false, this.PageUrl);
        }

        /// <summary>
        /// Perform Search for life cycle analyses
        /// </summary>
        /// <returns></returns>
        public override Result PerformSearch()
        {
            Result rResult = Result.Success;
            // Expired analyses are excluded by default; the checkbox value overrides this only
            // when it is a bool.
            bool bIncludeExpiredAnalyses = false;

            // Get the values
            object cbExpVal = GetControlValueContaining("cbExpired");

            if (cbExpVal != null && cbExpVal is bool)
            {
                bIncludeExpiredAnalyses = (bool)cbExpVal;
            }

            DBOperativeCollection dbc = new DBOperativeCollection();
            DBOperativeCollection dbcExpire = new DBOperativeCollection();

            string sApp = "AssetManagement.LCA";

            if (!bIncludeExpiredAnalyses)
            {
                string fieldToFind = "LifeCycleAnalysis.ExpireDate";

                // With the Or group, an analysis passes when its expire date is null or is on or
                // after today. An analysis that expired yesterday is left out; one expiring today
                // is kept.
                dbcExpire.Add(new IDOperativeByCommonID(sApp, fieldToFind, ComparisonOperator.IsNull));
                dbcExpire.Add(new IDOperativeByCommonID(sApp, fieldToFind, ComparisonOperator.GreaterThanEquals, ServerApplication.GetDateToday()));
                dbc.Add(new IDOpNestCollection(dbcExpire, Concatinator.Or, Concatinator.And));
            }

            // These flags only decide which joins are added; the text of the edit boxes is not
            // placed in dbc here.
            bool bScenarioCriteria = CheckEditBoxForData("ebScenarioName") || CheckEditBoxForData("ebScenarioDescription");
            bool bCostGroupCriteria = CheckEditBoxForData("ebCostGroupName") || CheckEditBoxForData("ebCostGroupDescription");

            // Cost groups are reached through scenarios, so cost group criteria also need this
            // analysis-to-scenario link before the link added below.
            if (bScenarioCriteria || bCostGroupCriteria)
            {
                string fieldToFind = "LifeCycleAnalysis.AnalysisKey";
                string fieldToCompareWith = "Scenario.Analysis.AnalysisKey";
                dbc.Add(new IDOperativeByCommonID(sApp, fieldToFind, ComparisonOperator.Equals, new IDOperativeByCommonID(sApp, fieldToCompareWith)));
            }

            // This links scenario to cost group, completing the chain analysis, scenario, cost
            // group.
            if (bCostGroupCriteria)
            {
                string fieldToFind = "Scenario.ScenarioKey";
                string fieldToCompareWith = "CostGroup.Scenario.ScenarioKey";
                dbc.Add(new IDOperativeByCommonID(sApp, fieldToFind, ComparisonOperator.Equals, new IDOperativeByCommonID(sApp, fieldToCompareWith)));
            }

            // A distinct select is requested because the joins can return an analysis once for
            // each matching scenario or cost group row.
            this.UseDistinctSelect = true;
            this.ApplyDistinctIfNeeded = false;
            rResult += base.PerformSearch(dbc, false);

            if (this.Page != null)
            {
                // After a search, the search tab pane is switched to its List tab, but only when a
                // page is present.
                this.Page.AddCommand(new CmdSetCurrentTab("_ctl0_gdSearchTabPane", "List"));
            }

            return rResult;
        }
        #region Utilities
        /// <summary>
        /// Returns true for any non-empty text, including whitespace; null and empty both count as
        /// no data.
        /// </summary>
        public bool CheckEditBoxForData(string ebName)
        {
            bool hasData = false;

            if (!String.IsNullOrEmpty(GetControlValueContaining<String>(ebName)))
            {
                hasData = true;
            }

            return hasData;
        }
        #endregion

        #region Open Item Booklets
        public Result OpenScenario()
        {
            Result rResult = Result.Success;

            string sAnalysisName = GetControlValueContaining<String>("ebAnalysisName");
            string sScenarioName = GetControlValueContaining<String>("ebScenarioName");

            // The current analysis and scenario names are passed to the scenario popup, and
            // ReturnFromScenarioPopup receives its answer.
            rResult += CallChildApplet(typeof(ScenarioPopupApplet).FullName, new EventDelegate(ReturnFromScenarioPopup), sAnalysisName, sScenarioName);

            return rResult;
        }

        public Result ReturnFromScenarioPopup(params object[] parameters)
        {
            Result rResult = Result.Success;

            // Only the first returned value is used, written as text into ebScenarioName; an empty
            // or null array leaves the box unchanged.
            if (parameters != null && parameters.Length > 0)
            {
                string sParam = parameters[0].ToString();
                rResult += this.SetControlValueContaining("ebScenarioName", sParam);
            }

            return rResult;
        }

        public Result OpenCostGroupPopup()
        {
            Result rResult = Result.Success;

            string sAnalysisName = GetControlValueContaining<String>("ebAnalysisName");
            string sScenarioName = GetControlValueContaining<String>("ebScenarioName");
            string sCostGroupName = GetControlValueContaining<String>("ebCostGroupName");

            // The analysis, scenario and cost group names are passed so the popup can start from
            // what is already typed.
            rResult += CallChildApplet(typeof(CostGroupPopupApplet).FullName, new EventDelegate(ReturnFromCostGroupPopup), sAnalysisName, sScenarioName, sCostGroupName);

            return rResult;
        }

        public Result ReturnFromCostGroupPopup(params object[] parameters)
        {
            Result rResult = Result.Success;

            if (parameters != null && parameters.Length > 0)
            {
                // The first returned value becomes the cost group name; any further values are
                // ignored.
                string sParam = parameters[0].ToString();
                rResult += this.SetControlValueContaining("ebCostGroupName", sParam);
            }

            return rResult;
        }

        #endregion

        #region Deletion

        public Result OnDeleteAnalysis()
        {
            Result r = Result.Success;
            GridState gridState = GetControlValueContaining<GridState>("gdSearch");

            // Without a selected row, no prompt opens and nothing is deleted. DeleteAnalysis is
            // the message box callback and receives the button pressed.
            if (gridState != null && gridState.SelectedRows.Count > 0)
            {
                string msg = LoadLocalString("DeleteAnalysisPrompt");
                r += OpenMessageBox(msg, new EventDelegate(DeleteAnalysis), CmdShowMessageBox.MessageBoxButton.YesNo);
            }

            return r;
        }

        public Result DeleteAnalysis(params object[] parameters)
        {
            Result r = Result.Success;

            // Deletion goes ahead only for exactly one parameter that reads "YES" in any letter
            // case.
            if (parameters != null && parameters.Length == 1 && String.Compare(parameters[0].ToString().ToUpper(), "YES") == 0)
            {
                // One component is reused for every row; Clear runs before setting each key so
                // values from the previous row do not carry over.
                ILifeCycleAnalysis lifeCycleAnalysis = NewComponent<ILifeCycleAnalysis>();
                GridState gridState = GetControlValueContaining<GridState>("gdSearch");

                if(gridState != null && gridState.SelectedRows.Count > 0)
                {
                    // All deletions share one named transaction, and the same name is used for
                    // commit and rollback. Any failed step, including a failed load, rolls back
                    // every deletion.
                    r += lifeCycleAnalysis.BeginTransaction("DelCstGrpTemplate");
                    if (r.IsSuccess)
                    {
                        foreach (GridState.GridRow analysisRow in gridState.SelectedRows)
                        {
                            r += lifeCycleAnalysis.Clear();
                            lifeCycleAnalysis.AnalysisKey = Converter.CastToInt(analysisRow.Cells["LifeCycleAnalysis.AnalysisKey"].Value);
                            Result loaded = lifeCycleAnalysis.LoadByKey();
                            r += loaded;
                            // A row whose key no longer loads (no data found) is skipped without a
                            // delete.
                            if (loaded.IsSuccess && (!loaded.IsNoDataFound))
                            {
                                r += lifeCycleAnalysis.Delete();
                            }
                        }
                        if (r.IsSuccess)
                        {
                           // The commit result replaces r, so earlier results are dropped once the
                           // commit succeeds.
                           r = lifeCycleAnalysis.CommitTransaction("DelCstGrpTemplate");
                        }
                        else
                        {
                            r += lifeCycleAnalysis.RollBackTransaction("DelCstGrpTemplate");
                        }
                    }
                    // The search runs again whether the transaction committed, rolled back or
                    // never began, so the grid shows the current data.
                    r += PerformSearch();
                }
            }

            return r;
        }

        #endregion
    }
}
