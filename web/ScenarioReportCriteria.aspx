<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.ScenarioReportCriteria" %>
<html>
<head><title>Summary report</title></head>
<body>
<form runat="server">
<w:DropDownBox ID="ddbChartType" runat="server" Label="Chart" Items="Bar,Line" />
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Build" Event="OnBuildChart" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
