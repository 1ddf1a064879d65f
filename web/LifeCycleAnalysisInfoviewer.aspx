<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.LifeCycleAnalysisInfoviewer" %>
<html>
<head><title>Life cycle analysis</title></head>
<body>
<form runat="server">
<w:GroupArea ID="gaAnalysis" runat="server" Title="Analysis">
<w:EditBox ID="ebAnalysisName" runat="server" Label="Name" Binding="Analysis.AnalysisName" Required="true" />
<w:EditBox ID="ebDescription" runat="server" Label="Description" Binding="Analysis.Description" />
<w:EditBox ID="ebExpireDate" runat="server" Label="Expires (yyyy-mm-dd)" Binding="Analysis.ExpireDate" />
</w:GroupArea>
<w:GroupArea ID="gaScenarios" runat="server" Title="Scenarios">
<w:Grid ID="gdScenarios" runat="server" AddEvent="OnAddScenario" DeleteEvent="OnDeleteScenario" OpenApplet="Welririx.AssetManagement.LCA.ScenarioInfoviewerApplet">
<w:GridColumn ColumnID="gcKey" Title="Key" ReadOnly="true" />
<w:GridColumn ColumnID="gcName" Title="Scenario" />
<w:GridColumn ColumnID="gcDescription" Title="Description" />
<w:GridColumn ColumnID="gcLastUpdated" Title="Last updated" ReadOnly="true" />
<w:GridColumn ColumnID="gcUpdatedBy" Title="Updated by" ReadOnly="true" />
<w:GridColumn ColumnID="gcTotalNPV" Title="Total NPV" ReadOnly="true" DecimalPlaces="2" Format="Currency" />
<w:GridColumn ColumnID="gcDiscountRate" Title="Discount rate %" />
<w:GridColumn ColumnID="gcScenarioYears" Title="Years" />
<w:GridColumn ColumnID="gcStartYear" Title="Start year" />
<w:GridColumn ColumnID="gcEndYear" Title="End year" ReadOnly="true" />
<w:GridColumn ColumnID="gcNPVYear" Title="NPV year" />
<w:GridColumn ColumnID="gcDefaultCostIncrease" Title="Default cost increase %" />
</w:Grid>
<w:Button ID="btnCopy" runat="server" Text="Copy" Event="OnCloneScenario" />
</w:GroupArea>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Save" Event="OnUpdateAnalysis" />
<w:Button ID="btnPrevious" runat="server" Text="Previous" Predefined="Previous" />
<w:Button ID="btnNext" runat="server" Text="Next" Predefined="Next" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
