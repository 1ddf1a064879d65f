<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.AnalysisSummaryReport" %>
<html>
<head><title>Summary report</title></head>
<body>
<form runat="server">
<w:ChartControl ID="cc1" runat="server" />
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Preferences" Predefined="Preferences" Event="OnReturnToCriteria" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
