<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.ScenarioPopup" %>
<html>
<head><title>Scenarios</title></head>
<body>
<form runat="server">
<w:EditBox ID="SearchEdit_ebAnalysisName" runat="server" Label="Analysis" Binding="Scenario.Analysis.AnalysisName" />
<w:EditBox ID="SearchEdit_ebScenarioName" runat="server" Label="Scenario" Binding="Scenario.ScenarioName" />
<w:SearchGridLayout ID="sglSearch" runat="server">
<w:Grid ID="sGrid" runat="server">
<w:GridColumn ColumnID="Scenario.ScenarioName" Title="Scenario" />
<w:GridColumn ColumnID="Scenario.Analysis.AnalysisName" Title="Analysis" />
<w:GridColumn ColumnID="Scenario.Description" Title="Description" />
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
