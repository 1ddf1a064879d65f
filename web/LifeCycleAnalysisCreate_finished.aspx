<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.LifeCycleAnalysisCreate_finished" %>
<html>
<head><title>Life cycle analysis created</title></head>
<body>
<form runat="server">
<p>The life cycle analysis was created.</p>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Open the analysis" Event="OpenInfoviewer" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
