<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<%-- The stand-in's generic search window: the components of a type, one column per field. --%>
<html>
<head><title>Search</title></head>
<body>
<form runat="server">
<w:SearchGridLayout ID="sglSearch" runat="server">
<w:Grid ID="gdSearch" runat="server" />
</w:SearchGridLayout>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSelect" runat="server" Text="Select" Event="OnSelect" />
<w:Button ID="btnClose" runat="server" Text="Cancel" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
