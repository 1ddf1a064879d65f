/*
 * Runs a modal cost-group search popup. InitView stores the analysis, scenario and cost group
 * names and opens the popup page. InitialLoad copies those names into the search edit boxes and
 * runs a search filtered by each non-empty name. The names survive between requests through the
 * save, retrieve and clean-up overrides, which handle their own keys and then defer to the base
 * class. OnSelect closes the popup, passing back the selected grid row's key.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using Welririx.Core;
using System.Web;
using System.Web.Configuration;

namespace Welririx.AssetManagement.LCA
{
    public class CostGroupPopupApplet : SearchApplet
    {
        protected string m_analysisName = "";
        protected string m_scenarioName = "";
        protected string m_costGroupName = "";


        protected override string PageUrl
        {
            get
            {
                return PagePath + "/CostGroupPopup.aspx";
            }
        }

        /// <summary>
        /// The three keys here must match those read in RetrieveStateSettings and cleared in
        /// CleanUpStateSettings, or a name is lost between requests.
        /// </summary>
        protected override void SaveStateSettings()
        {
            SaveStateValue("AnalysisName", m_analysisName);
            SaveStateValue("ScenarioName", m_scenarioName);
            SaveStateValue("CostGroupName", m_costGroupName);

            base.SaveStateSettings();
        }

        protected override Result RetrieveStateSettings()
        {
            m_analysisName = GetStateValue<string>("AnalysisName");
            m_scenarioName = GetStateValue<string>("ScenarioName");
            m_costGroupName = GetStateValue<string>("CostGroupName");

            return base.RetrieveStateSettings();
        }

        protected override void CleanUpStateSettings()
        {
            ClearStateValue("AnalysisName");
            ClearStateValue("ScenarioName");
            ClearStateValue("CostGroupName");

            base.CleanUpStateSettings();
        }

        public Result InitView(string analysisName, string scenarioName, string costGroupName)
        {
            Result result = Result.Success;
            m_analysisName = analysisName;
            m_scenarioName = scenarioName;
            m_costGroupName = costGroupName;

            string primaryText = LoadLocalString("CostGroupPopupTitle");
            // Results are combined with +=, so a failure to open the window is carried in the
            // returned result rather than thrown.
            result += OpenModalWindow(PageUrl, 600, 436, primaryText);

            return result;
        }

        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            result += base.InitialLoad();

            // A missing edit box only leaves its text unset; the search below still filters on the
            // stored name.
            EditBox tb = FindControl<EditBox>("SearchEdit_ebScenarioName");

            if (tb != null)
            {
                tb.Text = m_scenarioName;
                
            }

            tb = FindControl<EditBox>("SearchEdit_ebAnalysisName");
            if (tb != null)
            {
                tb.Text = m_analysisName;                
            }
            tb = FindControl<EditBox>("SearchEdit_ebCostGroupName");
            if (tb != null)
            {
                tb.Text = m_costGroupName;

            }
            // Conditions are added only for non-empty names, so a null or empty name does not
            // filter that field. For example, scenario "S1" with the other two empty adds one
            // condition, matching every cost group in scenario "S1".
            DBOperativeCollection searchWhereClause = new DBOperativeCollection();

            if (!String.IsNullOrEmpty(m_scenarioName))
                searchWhereClause.Add<ICostGroup>(p => (p.Scenario.ScenarioName == m_scenarioName));
            if (!String.IsNullOrEmpty(m_analysisName))
                searchWhereClause.Add<ICostGroup>(p => (p.Scenario.Analysis.AnalysisName == m_analysisName));
            if (!String.IsNullOrEmpty(m_costGroupName))
                searchWhereClause.Add<ICostGroup>(p => (p.GroupName == m_costGroupName));

            // These are the same settings the PerformSearch override applies, so the first search
            // and later searches run alike.
            UseDistinctSelect = true;
            ApplyDistinctIfNeeded = false;
            MaxRecords = 0;

            result += PerformSearch(searchWhereClause, true);

            return result;
        }

        public override Result PerformSearch()
        {
            UseDistinctSelect = true;
            ApplyDistinctIfNeeded = false;
            MaxRecords = 0;
            return base.PerformSearch();
        }

        public Result OnSelect()
        {
            Result result = Result.Success;

            // With no grid state or no selected row, the popup stays open and Success is returned.
            GridState gs = GetControlValueContaining<GridState>("sGrid");
            if (gs != null && gs.SelectedKey != null)
            {
                result += CloseModalView(true, gs.SelectedKey);
            }

            return result;
        }

    }
}
