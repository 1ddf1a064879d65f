/*
 * Drives the page that creates a life cycle analysis. SetDefaultValues registers a
 * LifeCycleAnalysis component in CompList under the id "Analysis". The save and open-infoviewer
 * handlers later fetch that same component by this id. Saving validates the page controls and the
 * child applets, adds the analysis together with its nested collections, and then switches to the
 * finished page. Rows added to or changed in the scenario grid are first checked through a
 * throwaway scenario component, and each failing code becomes a validation message on its grid
 * cell.
 */
using System;

using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.AssetManagement.LCA
{
    public class CreateLifeCycleAnalysisApplet : Welririx.UI.Web.VisualApplet
    {
        /// <summary>
        /// Id under which the analysis component is stored in CompList; SetDefaultValues,
        /// OnSaveLifeCycleAnalysis and OpenInfoviewer must all use the same id.
        /// </summary>
        private const string BO_Analysis = "Analysis";

        /// <summary>
        /// Result codes matched against failed results: the first against the result of Add, the
        /// rest in ValidateScenario, where each one is mapped to one scenario grid column.
        /// </summary>
        private const long ErrAnalysisAlreadyExists = 597142034429963999L;
        private const long ErrStartYear = 59714424663611998L;
        private const long ErrScenarioYears = 59714424663611999L;
        private const long ErrScenarioName = 59714424663611997L;
        private const long ErrDiscountRate = 59714424663611996L;
        private const long ErrDefaultCostIncrease = 59714424663611995L;
        private const long ErrNpvYear = 59714424663611994L;

        protected override string PageUrl
        {
            get { return PagePath + "/LifeCycleAnalysisCreate.aspx"; }
        }

        protected override Result SetDefaultValues()
        {
            Result rResult = base.SetDefaultValues();

            // The analysis is registered only when the component list exists; the save and open
            // methods then find it by BO_Analysis.
            if (CompList != null)
            {
                CompList.Add(typeof(LifeCycleAnalysis).FullName, BO_Analysis);
            }

            return rResult;
        }

        protected override Result InitialLoad()
        {
            Result rResult = Result.Success;
            // The tab title is set only while the create page is shown. It is left alone once the
            // view is the finished page that a successful save switches to.
            if (!this.Page.ViewPage.Contains("LifeCycleAnalysisCreate_finished.aspx"))
            {
                string title = LoadLocalString("CreateAnalysisTitle");
                rResult += SetViewTabTitle(title);
            }

            return rResult;
        }

        public override Result InitView()
        {
            Result r = Result.Success;

            r = base.SetViewPage(this.PageUrl);

            return r;
        }

        #region Save

        public Result OnSaveLifeCycleAnalysis()
        {
            Result rResult = Result.Success;
 
            // If the page controls fail validation, nothing is saved and the untouched Success
            // result is returned.
            if (this.ValidatePageControls())
            {
                rResult = this.ValidateChildApplets();
                if (rResult.IsSuccess)
                {
                    ILifeCycleAnalysis lca = CompList.GetById<ILifeCycleAnalysis>(BO_Analysis);
                    // Set before Add so that the add also works through the analysis's nested
                    // collections, not just the analysis record.
                    lca.ProcessCollectionsRecursively = true;
                    rResult += lca.Add();

                    if (rResult.IsSuccess)
                    {
                        rResult += SetViewPage(PagePath + "/LifeCycleAnalysisCreate_finished.aspx");
                    }
                    else if (rResult.HasCode(ErrAnalysisAlreadyExists))
                    {
                        string s = LoadLocalString("DuplicateName");
                        rResult = SetValidationMessage("ebAnalysisName", s);
                    }
                }
            }

            return rResult;
        }

        // informs the server to open the Analysis infoviewer using the key of the Analysis component that was created
        public Result OpenInfoviewer()
        {
            Result rResult = Result.Success;

            // This relies on the component registered in SetDefaultValues carrying the key of the
            // saved analysis, so it is meant to be called after a successful save.
            ILifeCycleAnalysis lca = CompList.GetById<ILifeCycleAnalysis>(BO_Analysis);

            rResult += this.OpenApplet("Welririx.AssetManagement.LCA.LifeCycleAnalysisInfoviewerApplet", lca.AnalysisKey);

            return rResult;
        }

        #endregion Save

        #region Scenario grid validation before add/change row

        protected override Result BindAddedGridRows(GridState grid, out bool bContinue)
        {
            Result r = Result.Success;
            bool validRow = true;

            // Only grids whose ID contains "gScenario" are checked, and only their first added
            // row; every other grid goes straight to the base binding because validRow stays true.
            if (grid.ID.Contains("gScenario")
                && (grid.AddedRows.Count > 0))
            {
                // Cell values are read by column name and converted to int or decimal before being
                // passed to ValidateScenario.
                r += ValidateScenario(Converter.CastToInt(grid.AddedRows[0].Cells["gcStartYear"].Value), Converter.CastToInt(grid.AddedRows[0].Cells["gcScenarioYears"].Value), Converter.CastToInt(grid.AddedRows[0].Cells["gcNPVYear"].Value), Converter.ConvertToDecimal(grid.AddedRows[0].Cells["gcDiscountRate"].Value), Converter.ConvertToDecimal(grid.AddedRows[0].Cells["gcDefaultCostIncrease"].Value), out validRow);
            }

            if (validRow)
            {
                r += base.BindAddedGridRows(grid, out bContinue);
            }
            else
            {
                // A rejected row is never handed to the base binding, and bContinue false tells
                // the caller to stop.
                bContinue = false;
            }

            return r;
        }

        protected override Result BindUpdatedGridRows(GridState grid, out bool bContinue)
        {
            Result r = Result.Success;
            bool validRow = true;

            // Same rule as for added rows: only the first updated row of a scenario grid is
            // validated before binding.
            if (grid.ID.Contains("gScenario")
                && (grid.UpdatedRows.Count > 0))
            {
                r += ValidateScenario(Converter.CastToInt(grid.UpdatedRows[0].Cells["gcStartYear"].Value), Converter.CastToInt(grid.UpdatedRows[0].Cells["gcScenarioYears"].Value), Converter.CastToInt(grid.UpdatedRows[0].Cells["gcNPVYear"].Value), Converter.ConvertToDecimal(grid.UpdatedRows[0].Cells["gcDiscountRate"].Value), Converter.ConvertToDecimal(grid.UpdatedRows[0].Cells["gcDefaultCostIncrease"].Value), out validRow);
            }

            if (validRow)
            {
                r += base.BindUpdatedGridRows(grid, out bContinue);
            }
            else
            {
                bContinue = false;
            }

            return r;
        }

        /// <summary>
        /// Validates the new Scenario grid row and returns error messages
        /// </summary>
        protected Result ValidateScenario(int startYear, int scenarioYears, int NPVyear, decimal discountRate, decimal defaultcostIncrease, out bool validScenario)
        {
            Result r = Result.Success;
            validScenario = true;

            // A new scenario component is created only to run its validation with the row's
            // values; it is not saved.
            IScenario s = NewComponent<IScenario>();
            s.StartYear = startYear;
            s.ScenarioYears = scenarioYears;
            s.DiscountRate = discountRate;
            s.DefaultCostIncrease = defaultcostIncrease;
            s.NPVYear = NPVyear;

            r += s.ValidateScenario();

            // Each failed result is examined on its own, so several cells can receive messages in
            // one pass.
            Result[] failedResults = r.GetFailedResults();

            if (failedResults.Length > 0)
            {
                foreach (Result result in failedResults)
                {
                    if (result.Code == ErrStartYear)
                    {
                        // Cells are addressed as "grid!column". Each match replaces r, so r ends
                        // as the result of the last message set. For example, if both the start
                        // year and the NPV year fail, both cells get messages and r holds the NPV
                        // year result.
                        r = SetValidationMessage("gScenario!gcStartYear", result.Description);
                    }
                    if (result.Code == ErrScenarioYears)
                    {
                        r = SetValidationMessage("gScenario!gcScenarioYears", result.Description);
                    }
                    if (result.Code == ErrScenarioName)
                    {
                        r = SetValidationMessage("gScenario!gcScenarioName", result.Description);
                    }
                    if (result.Code == ErrDefaultCostIncrease)
                    {
                        r = SetValidationMessage("gScenario!gcDefaultCostIncrease", result.Description);
                    }
                    if (result.Code == ErrDiscountRate)
                    {
                        r = SetValidationMessage("gScenario!gcDiscountRate", result.Description);
                    }
                    if (result.Code == ErrNpvYear)
                    {
                        r = SetValidationMessage("gScenario!gcNPVYear", result.Description);
                    }
                }

                // Any failure marks the row invalid, even one whose code matches none of the
                // constants above.
                validScenario = false;
            }

            return r;
        }

        #endregion Scenario grid validation before add/change row

    }
}
