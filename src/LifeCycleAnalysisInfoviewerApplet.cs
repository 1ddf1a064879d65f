/*
 * Drives an info-viewer window for one life-cycle analysis and the grid of its scenarios.
 * SetDefaultValues registers the analysis component in CompList under BO_Analysis; InitView loads
 * it by key and opens the window; InitialLoad then either fills the scenario-name popup or
 * rebuilds the scenario grid from aggregate data. Cloning spans two requests: OnCloneScenario
 * stores the selected scenario key in m_scenarioKey and opens a modal popup, the key is carried
 * across through the state-setting overrides, and OnCopyScenario reloads that scenario and clones
 * it under the typed name. Results build up through +=, except where a validation message replaces
 * them.
 */
namespace Welririx.AssetManagement.LCA 
{

    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using System;
    using System.Collections.Generic;

    public class LifeCycleAnalysisInfoviewerApplet : InfoViewerApplet
	{
        #region protected constants

        /// <summary>
        /// Id under which the analysis component is registered in CompList; InitView,
        /// OnUpdateAnalysis, OnAddScenario and RefreshCalculatedFieldsScenarioGrid all look it up
        /// by this id, so SetDefaultValues must have added it first.
        /// </summary>
        protected const string BO_Analysis = "Analysis";

        #endregion

        #region protected fields

        /// <summary>
        /// Key of the scenario picked for cloning; OnCloneScenario sets it, while InitialLoad and
        /// OnCopyScenario read it in the popup request, so between requests it lives only in the
        /// "scenarioKey" state value.
        /// </summary>
        protected int m_scenarioKey;
        #endregion

        protected override string PageUrl
        {
            get
            {
                return this.PagePath + @"/LifeCycleAnalysisInfoviewer.aspx";
            }
        }
        #region protected methods

        protected override void SaveStateSettings()
        {
            // Saved under "scenarioKey", the same name RetrieveStateSettings reads and
            // CleanUpStateSettings clears; the three must stay in step.
            this.SaveStateValue("scenarioKey", m_scenarioKey);
            base.SaveStateSettings();
        }

        protected override Result RetrieveStateSettings()
        {
            m_scenarioKey = GetStateValue<int>("scenarioKey");
            return base.RetrieveStateSettings();
        }

        protected override void CleanUpStateSettings()
        {
            // Drops the stored key so a later request cannot read the key of an earlier clone.
            ClearStateValue("scenarioKey");
            base.CleanUpStateSettings();
        }

        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            // The analysis component is registered only when the component list exists after the
            // base defaults.
            if (CompList != null)
            {
                CompList.Add("Welririx.AssetManagement.LCA.LifeCycleAnalysis", BO_Analysis);
            }
            return result;
        }

        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            result += base.InitialLoad();
            // The same applet serves the main viewer page and the scenario-name popup; the view
            // page name decides which setup runs.
            if (this.Page.ViewPage.Contains("ScenarioNamePopup"))
            {
                // A new component is loaded with the key restored from state, so the popup's name
                // box starts with the current name of the scenario being cloned; if no row is
                // found the box keeps its value.
                IScenario pScenario = this.NewComponent<IScenario>();
                pScenario.ScenarioKey = m_scenarioKey;
                result += pScenario.LoadByKey();
                if (result.IsSuccess && result.IsNoDataFound == false)
                {
                    EditBox ebNameControl = FindControl<EditBox>("ebName");
                    if (ebNameControl != null)
                    {
                        ebNameControl.Text = pScenario.ScenarioName;
                    }
                }
            }
            else
            {
                // On the main page the validation mode is set to partial and the scenario grid is
                // rebuilt from current aggregate data.
                PageValidationMode = PageValidationMode.Partial;
                result += this.RefreshCalculatedFieldsScenarioGrid();
            }
            return result;
        }
        
        #endregion

        #region public methods

        public Result InitView(int analysisKey)
        {
            Result result = Result.Success;

			// If the component was never registered the lookup gives null and loading is skipped,
			// but the viewer is still initialised and opened for the key.
			ILifeCycleAnalysis pAnalysis = CompList.GetById<ILifeCycleAnalysis>(BO_Analysis);
            if (pAnalysis != null)
            {
                pAnalysis.AnalysisKey = analysisKey;
                result += pAnalysis.LoadByKey();
            }

            result += this.InitInfoViewer(analysisKey, BO_Analysis);

            // The viewer opens as a 1200 by 636 window after the info viewer has been set up for
            // the analysis key.
            result += this.OpenWindow(PageUrl, 1200, 636);

            return result;
        }

        public override Result InfoNextButtonClicked(object val, bool windowClosed)
        {
            Result result = Result.Success;
            // After the base navigation handler runs, the scenario grid is rebuilt from a fresh
            // load of the analysis component.
            result += base.InfoNextButtonClicked(val, windowClosed);
            result += this.RefreshCalculatedFieldsScenarioGrid();
            return result;
        }

        public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
        {
            Result result = Result.Success;
            result += base.InfoPreviousButtonClicked(val, windowClosed);
            result += this.RefreshCalculatedFieldsScenarioGrid();
            return result;
        }
 
        public Result OnUpdateAnalysis()
        {
            Result result = Result.Success;
            // Nothing is saved unless the page controls and all child applets validate; a failing
            // child result is returned without updating.
            if (ValidatePageControls())
            {
                result += ValidateChildApplets();
                if (result.IsSuccess)
                {
                    ILifeCycleAnalysis pAnalysis = CompList.GetById<ILifeCycleAnalysis>(BO_Analysis);
                    if (pAnalysis != null)   
                    {
                        result += pAnalysis.Update();
                        if (result.IsSuccess)
                        {
                            // On success a CmdUpdateRecordSuccess command is queued on the page.
                            result += Page.AddCommand(new CmdUpdateRecordSuccess());
                        }
                        else if (result.HasCode(LCAMessageCode.DuplicateAnalysisName))
                        {
                            string message = LoadLocalString("DuplicateName");

                            // A duplicate analysis name replaces the failed result with a
                            // validation message on ebAnalysisName instead of adding to it.
                            result = SetValidationMessage("ebAnalysisName", message);
                        }
                    }
                }
            }
            return result;
        }

        public Result OnCloneScenario()
        {
            Result result = Result.Success;

            GridState gdScenarios = GetControlValueContaining<GridState>("gdScenarios");
            if (gdScenarios != null)
            {
                // Only an int key counts as a selection; no selection or any other key type puts a
                // "MustSelectRow" message on the grid instead.
                if (gdScenarios.SelectedKey != null && gdScenarios.SelectedKey is int)
                {
                    // Kept in the field so SaveStateSettings persists it for the popup request
                    // that follows.
                    m_scenarioKey = Converter.CastToInt(gdScenarios.SelectedKey);

                    string title = LoadLocalString("ScenarioName");
                    // The popup page name contains "ScenarioNamePopup", so its InitialLoad takes
                    // the branch that fills ebName.
                    result += OpenModalWindow(PagePath + @"/ScenarioNamePopup.aspx", 400, 330, title);
                }
                else
                {
                    string message = LoadLocalString("MustSelectRow");
                    result += SetValidationMessage("gdScenarios", message);
                }
            }

            return result;
        }

        public Result OnCopyScenario()
        {
            Result result = Result.Success;
            // Runs in the popup request: the scenario is reloaded from the restored key, and if it
            // is not found nothing is cloned and the load result is returned.
            IScenario pScenario = NewComponent<IScenario>();
            pScenario.ScenarioKey = m_scenarioKey;
            result += pScenario.LoadByKey();
            if (result.IsSuccess && result.IsNoDataFound == false)
            {
                string name = GetControlValueContaining<string>("ebName");
                // The new copy gets the name typed into ebName.
                result += pScenario.CloneScenario(name);

                if (result.IsSuccess)
                {
                    // The modal closes passing the name of this class's grid refresh method,
                    // RefreshCalculatedFieldsScenarioGrid.
                    result += CloseModalView("RefreshCalculatedFieldsScenarioGrid", null);
                }
                else if (result.Code == LCAMessageCode.DuplicateScenarioName)
                {
                    // A duplicate name is matched by exact code here, and the failure is replaced
                    // by a validation message on ebName carrying its description.
                    result = SetValidationMessage("ebName", result.Description);
                }
            }
            return result;
        }

        public Result OnAddScenario()
        {
            Result result = Result.Success;
            ILifeCycleAnalysis pAnalysis = CompList.GetById<ILifeCycleAnalysis>(BO_Analysis);
            IScenario pScenario = NewComponent<IScenario>();
            GridState state = GetControlValueContaining<GridState>("gdScenarios");
            // Only the first added grid row is read; with no added rows nothing is saved and
            // Success is returned.
            if (state != null && state.AddedRows.Count > 0)
            {
                pScenario.Analysis.AnalysisKey = pAnalysis.AnalysisKey;
                pScenario.ScenarioName = state.AddedRows[0].Cells["gcName"].Value.ToString();
                pScenario.Description = state.AddedRows[0].Cells["gcDescription"].Value.ToString();
                // decimal.Parse works on the cell text with the current culture and throws on
                // empty or non-numeric text rather than giving a failed Result.
                pScenario.DiscountRate = decimal.Parse(state.AddedRows[0].Cells["gcDiscountRate"].Value.ToString());
                pScenario.ScenarioYears = Converter.CastToInt(state.AddedRows[0].Cells["gcScenarioYears"].Value);
                pScenario.StartYear = Converter.CastToInt(state.AddedRows[0].Cells["gcStartYear"].Value);
                pScenario.NPVYear = Converter.CastToInt(state.AddedRows[0].Cells["gcNPVYear"].Value);
                pScenario.DefaultCostIncrease = decimal.Parse(state.AddedRows[0].Cells["gcDefaultCostIncrease"].Value.ToString());

                result += pScenario.Add();

                if (!result.IsSuccess)
                {
                    Result[] results = result.GetFailedResults();

                    foreach (Result subResult in results)
                    {
                        // The six codes from NPVYearMustBeBeforeStartYear to
                        // ScenarioYearsMustBeAtLeast10 are treated as consecutive, so the offset
                        // picks the grid column; for example a code two past the first gives case
                        // 2 and marks gcDiscountRate.
                        if (subResult.Code >= LCAMessageCode.NPVYearMustBeBeforeStartYear && subResult.Code <= LCAMessageCode.ScenarioYearsMustBeAtLeast10)
                        {
                            switch (subResult.Code - LCAMessageCode.NPVYearMustBeBeforeStartYear)
                            {
                                case 0:
                                    {
                                        // Each matched failure replaces result, so with several
                                        // failures the returned result is the one from the last
                                        // match.
                                        result = SetValidationMessage("gdScenarios!gcNPVYear", subResult.Description);
                                        break;
                                    }
                                case 1:
                                    {
                                        result = SetValidationMessage("gdScenarios!gcDefaultCostIncrease", subResult.Description);
                                        break;
                                    }
                                case 2:
                                    {
                                        result = SetValidationMessage("gdScenarios!gcDiscountRate", subResult.Description);
                                        break;
                                    }
                                case 3:
                                    {
                                        result = SetValidationMessage("gdScenarios!gcName", subResult.Description);
                                        break;
                                    }
                                case 4:
                                    {
                                        result = SetValidationMessage("gdScenarios!gcStartYear", subResult.Description);
                                        break;
                                    }
                                case 5:
                                    {
                                        result = SetValidationMessage("gdScenarios!gcScenarioYears", subResult.Description);
                                        break;
                                    }
                            }
                        }
                    }
                }
                else
                {
                    // On success the grid edits are accepted, the grid is rebuilt with the new
                    // scenario and the page is marked clean.
                    result += state.AcceptEdits();
                    result += RefreshCalculatedFieldsScenarioGrid();
                    IsClean = true;
                }
            }

            return result;
        }

        public Result OnDeleteScenario()
        {
            Result result = Result.Success;
            GridState state = GetControlValueContaining<GridState>("gdScenarios");
            // Exactly one deleted key is required; zero or several deletions in one post do
            // nothing.
            if (state != null && state.DeletedKeys.Count == 1)
            {
                IScenario pScenario = NewComponent<IScenario>();
                // The key is converted from its string form.
                pScenario.ScenarioKey = Converter.CastToInt(state.DeletedKeys[0].ToString());

                result += pScenario.LoadByKey();
                if (result.IsSuccess && result.IsNoDataFound == false)
                {
                    result += pScenario.Delete();
                    // The page is marked clean whenever the scenario was found, whatever Delete
                    // returns.
                    IsClean = true;
                }
            }
            return result;
        }

        public Result RefreshCalculatedFieldsScenarioGrid()
        {
            Result result = Result.Success;

            ILifeCycleAnalysis pAnalysis = CompList.GetById<ILifeCycleAnalysis>(BO_Analysis);
            // The analysis is reloaded from its key before the scenario aggregates are read from
            // it.
            result += pAnalysis.LoadByKey();

            IList<ScenarioAggregateData> aggDataList = null;

            result += LCAUtil.LoadScenarioAggregateData(ref aggDataList, pAnalysis);

			System.Data.DataTable data = new System.Data.DataTable();
			// Column names match the grid column ids, so the table binds to gdScenarios by name.
			data.Columns.Add("gcKey", typeof(int));
			data.Columns.Add("gcName", typeof(string));
			data.Columns.Add("gcDescription", typeof(string));
			data.Columns.Add("gcLastUpdated", typeof(DateTime));
			data.Columns.Add("gcUpdatedBy", typeof(string));
			data.Columns.Add("gcTotalNPV", typeof(decimal));
			data.Columns.Add("gcDiscountRate", typeof(decimal));
			data.Columns.Add("gcScenarioYears", typeof(int));
			data.Columns.Add("gcStartYear", typeof(int));
			data.Columns.Add("gcEndYear", typeof(int));
			data.Columns.Add("gcNPVYear", typeof(int));
			data.Columns.Add("gcDefaultCostIncrease", typeof(decimal));

			foreach (ScenarioAggregateData aggData in aggDataList)
			{
				// Rows.Add fills values by position, so the argument order must match the column
				// order above; for example swapping startYear and endYear would swap those grid
				// columns.
				data.Rows.Add(aggData.scenarioKey, aggData.scenarioName, aggData.description,
                                    aggData.lastUpdated, aggData.updatedBy, aggData.totalNPV, aggData.discountRate,
                                    aggData.scenarioYears, aggData.startYear, aggData.endYear, aggData.NPVYear, 
									aggData.defaultCostIncrease);
			}

            Grid grid = this.FindControl<Grid>("gdScenarios");
            // When the server-side Grid control is found the table is bound to it; otherwise the
            // grid's posted state object is given the data and refreshed.
            if (grid != null)
            {
                result += grid.AddData(data);
            }
            else
            {
                GridState gridstate = this.GetControlValueContaining<GridState>("gdScenarios");
                if (gridstate != null)
                {
                    result += gridstate.AddData(data, false, false, true);
                    result += gridstate.Refresh(true);
                }
            }

            return result;
        }         
        #endregion

	}

}
