<%@ Control Language="C#" Inherits="Welririx.AssetManagement.LCA.LifeCycleAnalysisLookup" %>
<h2>Life cycle analyses</h2>
<w:EditBox ID="SearchEdit_ebAnalysisName" runat="server" Label="Analysis" Binding="LifeCycleAnalysis.AnalysisName" />
<w:EditBox ID="SearchEdit_ebScenarioName" runat="server" Label="Scenario" Binding="Scenario.ScenarioName" />
<w:Button ID="btnScenario" runat="server" Text="Choose scenario" Event="OpenScenario" /><br />
<w:EditBox ID="SearchEdit_ebScenarioDescription" runat="server" Label="Scenario description" Binding="Scenario.Description" />
<w:EditBox ID="SearchEdit_ebCostGroupName" runat="server" Label="Cost group" Binding="CostGroup.GroupName" />
<w:Button ID="btnCostGroup" runat="server" Text="Choose cost group" Event="OpenCostGroupPopup" /><br />
<w:EditBox ID="SearchEdit_ebCostGroupDescription" runat="server" Label="Cost group description" Binding="CostGroup.Description" />
<asp:CheckBox ID="cbExpired" runat="server" Text="Include expired analyses" /><br />
<w:SearchGridLayout ID="sglSearch" runat="server">
<w:Grid ID="gdSearch" runat="server" OpenApplet="Welririx.AssetManagement.LCA.LifeCycleAnalysisInfoviewerApplet">
<w:GridColumn ColumnID="LifeCycleAnalysis.AnalysisKey" Title="Key" />
<w:GridColumn ColumnID="LifeCycleAnalysis.AnalysisName" Title="Analysis" />
<w:GridColumn ColumnID="LifeCycleAnalysis.Description" Title="Description" />
<w:GridColumn ColumnID="LifeCycleAnalysis.ExpireDate" Title="Expires" />
</w:Grid>
</w:SearchGridLayout>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSearch" runat="server" Text="Search" Event="PerformSearch" />
<w:Button ID="btnDelete" runat="server" Text="Delete" Event="OnDeleteAnalysis" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
