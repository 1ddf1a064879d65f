namespace Welririx.AssetManagement.LCA
{
	/// <summary>
	/// The codes of the module's rules; the scenario codes run in the order of the switch in OnAddScenario.
	/// </summary>
	public static class LCAMessageCode
	{
		public const long NPVYearMustBeBeforeStartYear = 59714424663611994L;
		public const long DefaultCostIncreaseOutOfRange = 59714424663611995L;
		public const long DiscountRateOutOfRange = 59714424663611996L;
		public const long DuplicateScenarioName = 59714424663611997L;
		public const long StartYearMustBeLaterThanCurrentYear = 59714424663611998L;
		public const long ScenarioYearsMustBeAtLeast10 = 59714424663611999L;
		public const long DuplicateAnalysisName = 597142034429963999L;
		public const long DuplicateCostGroupName = 59714405180297999L;
		public const long DuplicateCostItemName = 59714107120983998L;
		public const long DuplicateTemplateName = 59714250296192999L;
	}
}
