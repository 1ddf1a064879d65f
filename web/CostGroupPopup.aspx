<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.CostGroupPopup" %>
<html>
<head><title>Cost groups</title></head>
<body>
<form runat="server">
<w:EditBox ID="SearchEdit_ebAnalysisName" runat="server" Label="Analysis" Binding="CostGroup.Scenario.Analysis.AnalysisName" />
<w:EditBox ID="SearchEdit_ebScenarioName" runat="server" Label="Scenario" Binding="CostGroup.Scenario.ScenarioName" />
<w:EditBox ID="SearchEdit_ebCostGroupName" runat="server" Label="Cost group" Binding="CostGroup.GroupName" />
<w:SearchGridLayout ID="sglSearch" runat="server">
<w:Grid ID="sGrid" runat="server">
<w:GridColumn ColumnID="CostGroup.GroupName" Title="Cost group" />
<w:GridColumn ColumnID="CostGroup.Scenario.ScenarioName" Title="Scenario" />
<w:GridColumn ColumnID="CostGroup.Scenario.Analysis.AnalysisName" Title="Analysis" />
<w:GridColumn ColumnID="CostGroup.Description" Title="Description" />
</w:Grid>
</w:SearchGridLayout>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSearch" runat="server" Text="Search" Event="PerformSearch" />
<w:Button ID="btnSave" runat="server" Text="Select" Event="OnSelect" />
<w:Button ID="btnClose" runat="server" Text="Cancel" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
