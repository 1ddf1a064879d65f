/*
 * Defines the analysis business component. Its fields are stored by name, and its scenarios are a
 * child collection linked back through their "Analysis" field. BeforeSave turns a name already
 * used by another analysis into a DuplicateAnalysisName result.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.AssetManagement.LCA
{
	public interface ILifeCycleAnalysis : IBusinessComponent
	{
		int AnalysisKey { get; set; }
		string AnalysisName { get; set; }
		string Description { get; set; }
		DateTime? ExpireDate { get; set; }
		IScenarioCollection Scenarios { get; }
	}

	/// <summary>
	/// A life cycle analysis: its name is unique; it holds scenarios, and deleting it deletes them.
	/// </summary>
	public class LifeCycleAnalysis : BusinessComponent, ILifeCycleAnalysis
	{
		public LifeCycleAnalysis() : base("AnalysisKey")
		{
		}

		public int AnalysisKey { get { return Get<int>("AnalysisKey"); } set { Set("AnalysisKey", value); } }
		public string AnalysisName { get { return Get<string>("AnalysisName"); } set { Set("AnalysisName", value); } }
		public string Description { get { return Get<string>("Description"); } set { Set("Description", value); } }
		public DateTime? ExpireDate { get { return Get<DateTime?>("ExpireDate"); } set { Set("ExpireDate", value); } }
		public IScenarioCollection Scenarios { get { return Children<ScenarioCollection>("Scenarios", "Analysis"); } }

		protected override Result BeforeSave()
		{
			Result result = Result.Success;
			// IsDuplicate is given only AnalysisName, so names must differ across all analyses.
			// Scenario and cost group names only need to differ within their parent.
			if (IsDuplicate("AnalysisName"))
			{
				result += new Result(LCAMessageCode.DuplicateAnalysisName, "An analysis named " + AnalysisName + " already exists.");
			}
			return result;
		}
	}
}
