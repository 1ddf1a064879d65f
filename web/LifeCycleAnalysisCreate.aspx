<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.LifeCycleAnalysisCreate" %>
<html>
<head><title>Create life cycle analysis</title></head>
<body>
<form runat="server">
<w:GroupArea ID="gaAnalysis" runat="server" Title="Analysis">
<w:EditBox ID="ebAnalysisName" runat="server" Label="Name" Binding="Analysis.AnalysisName" Required="true" />
<w:EditBox ID="ebDescription" runat="server" Label="Description" Binding="Analysis.Description" />
</w:GroupArea>
<w:GroupArea ID="gaScenarios" runat="server" Title="Scenarios">
<w:Grid ID="gScenario" runat="server" Binding="Analysis.Scenarios">
<w:GridColumn ColumnID="gcScenarioName" Title="Scenario" />
<w:GridColumn ColumnID="gcDescription" Title="Description" />
<w:GridColumn ColumnID="gcStartYear" Title="Start year" />
<w:GridColumn ColumnID="gcScenarioYears" Title="Years" />
<w:GridColumn ColumnID="gcNPVYear" Title="NPV year" />
<w:GridColumn ColumnID="gcDiscountRate" Title="Discount rate %" />
<w:GridColumn ColumnID="gcDefaultCostIncrease" Title="Default cost increase %" />
</w:Grid>
</w:GroupArea>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Save" Event="OnSaveLifeCycleAnalysis" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
