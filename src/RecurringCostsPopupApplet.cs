/*
 * Modal popup that fills one cost item with a run of recurring costs. SetDefaultValues registers
 * the cost item component under BO_CostItem, InitView loads it by key and opens
 * RecurringCosts.aspx as a 350 by 470 modal, and InitialLoad seeds the cost increase, start year
 * and year count boxes from the scenario that owns the item. OnPopulateCostItem reads the boxes,
 * hands them to AddRecurringCosts and closes the modal only when that succeeds.
 */
namespace Welririx.AssetManagement.LCA 
{
    using Welririx.Core.Business;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using System;
    using Welririx.Core;

    public class RecurringCostsPopupApplet : ChildVisualApplet
	{
		#region private constants

        private const string BO_CostItem = "CostItem";		
     
		#endregion

		#region protected methods	

        protected override string PageUrl
        {
            get
            {
                return this.PagePath + @"/RecurringCosts.aspx";
            }
        }
        
        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
            if (CompList != null)
            {
                CompList.Add("Welririx.AssetManagement.LCA.CostItem", BO_CostItem);
            }
            return result;
        }       
		#endregion

        #region public methods

        public Result InitView(int costItemKey)
        {
			Result result = Result.Success;

            ICostItem pCostItem = CompList.GetById<ICostItem>(BO_CostItem);
            pCostItem.CostItemKey = costItemKey;
            result += pCostItem.LoadByKey();

            string title = LoadLocalString("RecurringCosts");
            result += OpenModalWindow(PageUrl, 350, 470, title);          
            return result;
        }

        protected override Result InitialLoad()
        {
            EditBox editBox = FindControl<EditBox>("ebCostIncrease");
            ICostItem pCostItem = CompList.GetById<ICostItem>(BO_CostItem);
            // Defaults come from the owning scenario through CostGroup.Scenario; each box is set
            // only when it is found on the page.
            if (editBox != null) editBox.Value = pCostItem.CostGroup.Scenario.DefaultCostIncrease;
            editBox = FindControl<EditBox>("ebStartYear");
            if (editBox != null) editBox.Value = pCostItem.CostGroup.Scenario.StartYear;
            editBox = FindControl<EditBox>("ebNumYears");
            if (editBox != null) editBox.Value = pCostItem.CostGroup.Scenario.ScenarioYears;
            return base.InitialLoad();
        }

        public Result OnPopulateCostItem()
        {
            Result result = Result.Success;

            // Amount and cost increase are converted from the raw control values, while the year,
            // count and period boxes are read as typed ints.
            decimal amount = Converter.ConvertToDecimal(GetControlValueContaining("ebAmount"));
            int startYear = GetControlValueContaining<int>("ebStartYear");
            int numYears = GetControlValueContaining<int>("ebNumYears");
            int period = GetControlValueContaining<int>("ebPeriod");

            decimal costIncrease = Converter.ConvertToDecimal(GetControlValueContaining("ebCostIncrease"));

            ICostItem pCostItem = CompList.GetById<ICostItem>(BO_CostItem);
            result += pCostItem.AddRecurringCosts(amount, startYear, numYears, period, costIncrease);
            
            if (result.IsSuccess)
            {
                // On success the modal closes returning the cost item key as text; on failure it
                // stays open with the failed result.
                result += CloseModalView(true, pCostItem.CostItemKey.ToString(), "close");
            }
            return result;
        }
        #endregion

    }

}
