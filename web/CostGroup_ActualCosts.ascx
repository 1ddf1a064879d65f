<%@ Control Language="C#" Inherits="Welririx.AssetManagement.LCA.CostGroup_ActualCosts" %>
<w:Grid ID="gActualCosts" runat="server" UpdateEvent="OnUpdateActualCostItem">
<w:GridColumn ColumnID="gcKey" Title="Key" ReadOnly="true" />
<w:GridColumn ColumnID="gcOrder" Title="Order" ReadOnly="true" />
<w:GridColumn ColumnID="gcName" Title="Cost item" ReadOnly="true" />
</w:Grid>
<w:Button ID="btnRecurringCosts" runat="server" Text="Recurring costs" Event="OnEnterRecurringCosts" />
