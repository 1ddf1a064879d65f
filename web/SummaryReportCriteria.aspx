<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<html>
<head><title>Summary report</title></head>
<body>
<form runat="server">
<w:EditBox ID="ebAnalysisName" runat="server" Label="Analysis" />
<w:EditBox ID="ebScenarioName" runat="server" Label="Scenario" />
<w:Button ID="btnScenario" runat="server" Text="Choose scenario" Event="OpenScenarioPopup" /><br />
<w:DropDownBox ID="ddbChartType" runat="server" Label="Chart" Items="Bar,Line" />
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSearch" runat="server" Text="Search" Event="OnSearch" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
