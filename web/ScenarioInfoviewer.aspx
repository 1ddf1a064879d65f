<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.ScenarioInfoviewer" %>
<html>
<head><title>Scenario</title></head>
<body>
<form runat="server">
<w:GroupArea ID="gaScenario" runat="server" Title="Scenario">
<w:EditBox ID="ebScenarioName" runat="server" Label="Name" Binding="Scenario.ScenarioName" Required="true" />
<w:EditBox ID="ebDescription" runat="server" Label="Description" Binding="Scenario.Description" />
<w:EditBox ID="ebDiscountRate" runat="server" Label="Discount rate %" Binding="Scenario.DiscountRate" />
<w:EditBox ID="ebStartYear" runat="server" Label="Start year" Binding="Scenario.StartYear" />
<w:EditBox ID="ebScenarioYears" runat="server" Label="Years" Binding="Scenario.ScenarioYears" />
<w:EditBox ID="ebEndYear" runat="server" Label="End year" Binding="Scenario.EndYear" ReadOnly="true" />
<w:EditBox ID="ebNPVYear" runat="server" Label="NPV year" Binding="Scenario.NPVYear" />
<w:EditBox ID="ebDefaultCostIncrease" runat="server" Label="Default cost increase %" Binding="Scenario.DefaultCostIncrease" />
</w:GroupArea>
<w:GroupArea ID="gaCostGroups" runat="server" Title="Cost groups">
<w:Grid ID="gScenario" runat="server" DeleteEvent="OnDeleteCostGroup" AllowRearrange="true" OpenApplet="Welririx.AssetManagement.LCA.CostGroupInfoviewerApplet">
<w:GridColumn ColumnID="gcKey" Title="Key" ReadOnly="true" />
<w:GridColumn ColumnID="gcOrder" Title="Order" ReadOnly="true" />
<w:GridColumn ColumnID="gcName" Title="Cost group" ReadOnly="true" />
<w:GridColumn ColumnID="gcDesc" Title="Description" ReadOnly="true" />
<w:GridColumn ColumnID="gcNPV" Title="NPV" DecimalPlaces="2" Format="Currency" />
<w:GridColumn ColumnID="gcProjectedCosts" Title="Projected costs" DecimalPlaces="2" Format="Currency" />
<w:GridColumn ColumnID="gcProjectedCostToDate" Title="Projected to date" DecimalPlaces="2" Format="Currency" />
<w:GridColumn ColumnID="gcActualCostToDate" Title="Actual to date" DecimalPlaces="2" Format="Currency" />
<w:GridColumn ColumnID="gcVariance" Title="Variance" DecimalPlaces="2" Format="Currency" />
<w:GridColumn ColumnID="gcPercentTotal" Title="% of total" DecimalPlaces="2" />
</w:Grid>
<w:Button ID="btnAddCostGroup" runat="server" Text="Add cost group" Event="OnAddCostGroup" />
<w:Button ID="btnRecalculate" runat="server" Text="Recalculate" Event="OnRecalculateScenario" />
</w:GroupArea>
<w:GroupArea ID="gaReports" runat="server" Title="Reports">
<w:Button ID="btnAnalysisCostSummary" runat="server" Text="Analysis cost summary" Event="OnOpenReport" Argument="AnalysisCostSummary" />
<w:Button ID="btnCashFlowSummary" runat="server" Text="Cash flow summary" Event="OnOpenReport" Argument="CashFlowSummary" />
<w:Button ID="btnCostGroupSummary" runat="server" Text="Cost group summary" Event="OnOpenReport" Argument="CostGroupSummary" />
</w:GroupArea>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Save" Event="OnSaveScenario" />
<w:Button ID="btnPrevious" runat="server" Text="Previous" Predefined="Previous" />
<w:Button ID="btnNext" runat="server" Text="Next" Predefined="Next" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
