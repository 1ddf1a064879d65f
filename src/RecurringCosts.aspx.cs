using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;


namespace Welririx.AssetManagement.LCA
{
    public class RecurringCosts : InfoViewerPage
    {
        /// <summary>
        /// Protected so the page class built from markup can assign these controls; a field is
        /// bound only while its name matches a control ID.
        /// </summary>
        protected NavigationBar NavBar;
        protected Button btnSave;
        protected Button btnSpace;
        protected Button btnClose;
        protected GroupArea GARecalculateRisk;
        protected DropDownBox ddbMethod;
        protected DropDownBox ddbAssetType;
        protected Button butAddAssetType;
        protected Grid gCriteria;
        protected GridColumn gcRecalRiskCritKey;
        protected GridColumn gcKey;
        protected GridColumn gcName;
        protected GridColumn gcDesc;

        protected void Page_Load(object sender, EventArgs e)
        {            
            
        }

        #region Web Forms Designer generated code

        /// <summary>
        /// Raise OnInit event.
        /// </summary>
        /// <remarks>
        /// Overrides OnInit in the base class.
        /// </remarks>
        protected override void OnInit(EventArgs e)
        {
            // required method for design time support since the designer 
            // cannot support event name mangling in VS.NET
            InitializeComponent();
            // Handlers are attached before the base raises Init, so Page_Load is subscribed before
            // the Load event fires.
            base.OnInit(e);
        }
        
        #endregion

        #region Web Forms Designer generated code

        /// <summary>
        /// Install event handlers.
        /// Add additional event handler declarations here.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);  
        }

        #endregion



        
    }
}
