/*
 * Provides a modal scenario search popup. InitView records the analysis and scenario name filters
 * and opens ScenarioPopup.aspx in a modal window, and the names are carried to the next request
 * through the applet's saved state. When the page loads, InitialLoad copies the names into the
 * search edit boxes and runs a distinct search with a "contains" condition for each non-empty
 * name. OnSelect closes the popup and passes the selected grid key back to the caller.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Search;

namespace Welririx.AssetManagement.LCA
{
	public class ScenarioPopupApplet : SearchApplet
	{	
		#region constructors etc.

		/// <summary>
		/// Filter texts set by InitView and read back in InitialLoad; an empty value adds no search
		/// condition for that name.
		/// </summary>
		protected string m_analysisName = "";
		protected string m_scenarioName = "";

		///The applet's constructor
		public ScenarioPopupApplet () : base ()
		{
		}

		protected override string PageUrl
		{
			get
			{
				return PagePath + "/ScenarioPopup.aspx";
			}
		}

		/// <summary>
		/// The state keys written here must match those read in RetrieveStateSettings and cleared
		/// in CleanUpStateSettings, or the filters are lost between requests.
		/// </summary>
		protected override void SaveStateSettings()
		{
			SaveStateValue("AnalysisName", m_analysisName);
			SaveStateValue("ScenarioName", m_scenarioName);
			base.SaveStateSettings();
		}

		protected override Result RetrieveStateSettings()
		{
			m_analysisName = GetStateValue<string>("AnalysisName");
			m_scenarioName = GetStateValue<string>("ScenarioName");
			return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue("AnalysisName");
			ClearStateValue("ScenarioName");
			base.CleanUpStateSettings();
		}
		#endregion

		#region Init and Load methods

		#region Init

		/// <summary>
		/// Opens the scenario search popup, prefilled with the given scenario name.
		/// </summary>
		/// <returns>Result object containing success flag or errors</returns>
		public Result InitView(string scenarioName)
		{
			Result result = Result.Success;

			m_scenarioName = scenarioName;

			string epTitle = LoadLocalString("ScenarioPopupTitle");

			result += OpenModalWindow(PageUrl, 600, 436, epTitle);
			return result;
		}

		/// <summary>
		/// Sets the analysis filter before delegating. The single-argument overload does not reset
		/// m_analysisName, so calling it alone keeps any analysis name already held.
		/// </summary>
		public Result InitView(string analysisName, string scenarioName)
		{
			Result result = Result.Success;

			m_analysisName = analysisName;

			result += InitView(scenarioName);
			return result;
		}

		#endregion

		#region Load

		/// <summary>
		/// This method is called after the applets rendered page is loaded
		/// and it's events processed.
		/// </summary>
		/// <returns>Result object containing success flag or errors</returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			// Each edit box is filled only when the control is found on the page.
			EditBox eb = FindControl<EditBox>("SearchEdit_ebScenarioName");

			if (eb != null)
			{
				eb.Text = m_scenarioName;
			}

			eb = FindControl<EditBox>("SearchEdit_ebAnalysisName");

			if (eb != null)
			{
				eb.Text = m_analysisName;
			}

			result += base.InitialLoad();

			string termType;
			string termName;
			// Search Where Clause
			DBOperativeCollection ops = new DBOperativeCollection();

			termType = "AssetManagement.LCA";

			termName = "Scenario.ScenarioName";

			// A condition is added only for a non-empty name; with both names empty, an empty
			// collection is passed to the search.
			if (!string.IsNullOrEmpty(m_scenarioName))
			{
				ops.Add(new IDOperativeByCommonID(termType, termName, ComparisonOperator.Contains, m_scenarioName));
			}

			termName = "Scenario.Analysis.AnalysisName";

			if (!string.IsNullOrEmpty(m_analysisName))
			{
				ops.Add(new IDOperativeByCommonID(termType, termName, ComparisonOperator.Contains, m_analysisName));
			}

			// Same settings as the PerformSearch override below, so the first search and later
			// searches run alike.
			UseDistinctSelect = true;
			ApplyDistinctIfNeeded = false;
			MaxRecords = 0;

            result += base.PerformSearch(ops, false);

			return result;
		}
		#endregion
		#endregion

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

			//Get the selected row
			GridState gs = GetControlValueContaining<GridState>("sGrid");

			// With no selected row nothing is returned and the popup stays open.
			if ((gs != null) && (gs.SelectedKey != null))
			{
				// The selected key is the only element of the returned array;
				// SummaryReportApplet.ReturnFromScenarioPopup reads it as parameters[0].
				result += CloseModalView(true, new object[] { gs.SelectedKey });
			}

			return result;
		}
	}
}
