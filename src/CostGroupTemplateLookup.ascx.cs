/*
 * Code-behind for a lookup user control. It declares a search layout, an asset type drop-down,
 * edit boxes for failure definition, PoF type and description, criticality and risk rating, and a
 * risk event result grid with its columns. It also declares the navigation bar and the select,
 * search, print, clear and close buttons. Its load handler is empty, so searching is driven from
 * elsewhere.
 */
using System;
using Welririx.UI.Web.Controls;

namespace Welririx.AssetManagement.LCA {
	public class CostGroupTemplateLookup : System.Web.UI.UserControl {
		protected SearchGridLayout sglRiskEvent;
		protected DropDownBox ddbAssetType;
		protected EditBox EBFailureDefinition;
		protected EditBox EBPoFType;
		protected EditBox EBPoFDescription;
		protected EditBox EBCriticality;
		protected EditBox EBRiskRating;
		protected Grid gRiskEvent;
		protected GridColumn gcRiskEventKey;
		protected GridColumn gcAsset;
		protected GridColumn gcFailureDefinition;
		protected GridColumn gcPoFType;
		protected GridColumn gcPoFMultiplier;
		protected GridColumn gcPoFDescription;
		protected GridColumn gcTotalCoF;
		protected GridColumn gcCoFMultiplier;
		protected GridColumn gcCriticality;
		protected GridColumn gcMaximumRiskScore;
		protected GridColumn gcMitScore;
		protected GridColumn gcRiskScore;
		protected GridColumn gcRiskCost;
		protected GridColumn gcRiskRating;
		protected NavigationBar NavBar;
		protected Button btnSelect;
		protected Button btnSearch;
		protected Button btnPrint;
		protected Button btnSpace;
		protected Button btnClear;
		protected Button btnClose;

		protected void Page_Load(object sender, EventArgs e) {
		}

		override protected void OnInit(EventArgs e) {
			// The Load handler is wired here, before base.OnInit, so it is in place before the
			// control's Load event is raised.
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent() {
			this.Load += new EventHandler(Page_Load);
		}
	}
}
