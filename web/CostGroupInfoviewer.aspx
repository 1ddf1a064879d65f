<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.CostGroupInfoviewer" %>
<html>
<head><title>Cost group</title></head>
<body>
<form runat="server">
<w:GroupArea ID="gaCostGroup" runat="server" Title="Cost group">
<w:EditBox ID="ebGroupName" runat="server" Label="Name" Binding="CostGroup.GroupName" Required="true" />
<w:EditBox ID="ebDescription" runat="server" Label="Description" Binding="CostGroup.Description" />
</w:GroupArea>
<w:TabControl ID="tabCosts" runat="server">
<w:Tab Key="Projected" Title="Projected costs" SwapEvent="SwapProjectedCosts" SelectEvent="OnSelectProjectedCostTab" />
<w:Tab Key="Actual" Title="Actual costs" SwapEvent="SwapActualCosts" SelectEvent="OnSelectActualCostTab" />
</w:TabControl>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Save" Event="OnUpdateCostGroup" />
<w:Button ID="btnPrevious" runat="server" Text="Previous" Predefined="Previous" />
<w:Button ID="btnNext" runat="server" Text="Next" Predefined="Next" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
