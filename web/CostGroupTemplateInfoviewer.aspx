<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.CostGroupTemplateInfoviewer" %>
<html>
<head><title>Cost group template</title></head>
<body>
<form runat="server">
<w:GroupArea ID="gaTemplate" runat="server" Title="Cost group template">
<w:EditBox ID="ebName" runat="server" Label="Name" Binding="CostGroupTemplate.Name" Required="true" />
<w:EditBox ID="ebDescription" runat="server" Label="Description" Binding="CostGroupTemplate.Description" />
<w:EditBox ID="ebExpireDate" runat="server" Label="Expires (yyyy-mm-dd)" Binding="CostGroupTemplate.ExpireDate" />
</w:GroupArea>
<w:GroupArea ID="gaCostItems" runat="server" Title="Cost items">
<w:Grid ID="gCostItems" runat="server" Binding="CostGroupTemplate.CostItems" AddEvent="AddCostItemTemplate" UpdateEvent="UpdateCostItemTemplate" DeleteEvent="DeleteCostItemTemplate" AllowRearrange="true">
<w:GridColumn ColumnID="gcKey" Binding="CostItemTemplateKey" Title="Key" ReadOnly="true" />
<w:GridColumn ColumnID="gcOrder" Title="Order" ReadOnly="true" />
<w:GridColumn ColumnID="gcName" Binding="ItemName" Title="Cost item" />
</w:Grid>
</w:GroupArea>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Save" Event="OnUpdateCostGroupTemplate" />
<w:Button ID="btnPrevious" runat="server" Text="Previous" Predefined="Previous" />
<w:Button ID="btnNext" runat="server" Text="Next" Predefined="Next" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
