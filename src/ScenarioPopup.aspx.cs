/*
 * Code-behind for a popup page built on the info viewer page base. It declares the navigation bar,
 * the buttons, a group area, two drop-down boxes and a criteria grid with its columns, and its
 * load handler is empty.
 */
using System;
using Welririx.UI.Web.Controls;

namespace Welririx.AssetManagement.LCA
{
	public class ScenarioPopup : Welririx.UI.Web.Controls.InfoViewerPage
	{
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

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
			// InitializeComponent runs before base.OnInit, so the empty Page_Load handler is
			// attached before the Load event fires.
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

	}
}
