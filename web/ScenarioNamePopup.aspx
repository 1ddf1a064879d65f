<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.ScenarioNamePopup" %>
<html>
<head><title>Scenario name</title></head>
<body>
<form runat="server">
<w:EditBox ID="ebName" runat="server" Label="Name of the copy" />
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="OK" Event="OnCopyScenario" />
<w:Button ID="btnClose" runat="server" Text="Cancel" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
