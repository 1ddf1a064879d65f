<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.CostGroupTemplateCreate_finished" %>
<html>
<head><title>Cost group template created</title></head>
<body>
<form runat="server">
<p>The cost group template was created.</p>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Open the template" Event="OpenInfoviewer" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
