<%@ Control Language="C#" Inherits="Welririx.AssetManagement.LCA.CostGroup_ProjectedCosts" %>
<w:Grid ID="gProjectedCosts" runat="server" AddEvent="OnAddCostItem" UpdateEvent="OnUpdateProjectedCostItem" DeleteEvent="OnDeleteCostItem" AllowRearrange="true">
<w:GridColumn ColumnID="gcKey" Title="Key" ReadOnly="true" />
<w:GridColumn ColumnID="gcOrder" Title="Order" ReadOnly="true" />
<w:GridColumn ColumnID="gcName" Title="Cost item" />
</w:Grid>
<w:Button ID="btnRecurringCosts" runat="server" Text="Recurring costs" Event="OnEnterRecurringCosts" />
