namespace Welririx.AssetManagement.LCA
{
    using Welririx.Core.Business;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using System;
    using Welririx.Core;

    /// <summary>
    /// Abstract, so it is only instantiated through a derived class.
    /// </summary>
    public abstract class CostGroup_ActualCosts : System.Web.UI.UserControl
    {
        protected GridColumn gdTaskKey;
        protected GridColumn gridColumn1;
        protected GridColumn gridColumn2;
        protected GridColumn gridColumn3;
        protected GridColumn gcKey;
        protected Grid gWarranty;
        protected GridColumn gcComments;

        private void Page_Load(object sender, EventArgs e)
        {
        }

		#region Web Forms Designer generated code

		//Raise OnInit event.
		//Overrides OnInit in the base class.

        protected override void OnInit(EventArgs e)
		{
			// required method for design time support since the designer 
			// cannot support event name mangling in VS.NET
			InitializeComponent();
			// Handlers are attached before the base raises Init, so Page_Load is subscribed before
			// Load fires.
			base.OnInit(e);
        }
        
        #endregion

        #region Web Forms Designer generated code

		//Install event handlers.
		//Add additional event handler declarations here.
        private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);  
		}

        #endregion
    }
}
