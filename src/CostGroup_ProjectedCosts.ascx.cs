using System;
using Welririx.Core;

namespace Welririx.AssetManagement.LCA {
	public abstract partial class CostGroup_ProjectedCosts : System.Web.UI.UserControl
	{
        /// <summary>
        /// Private is enough here, since this method is reached only through the delegate added in
        /// InitializeComponent.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
	}
}
