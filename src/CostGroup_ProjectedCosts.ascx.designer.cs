using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.AssetManagement.LCA
{
    public partial class CostGroup_ProjectedCosts
	{
		protected GridColumn gdTaskKey, gridColumn1, gridColumn2, gridColumn3;
		protected GridColumn gcKey;
		protected Grid gWarranty;
		protected GridColumn gcComments;
	}
}
