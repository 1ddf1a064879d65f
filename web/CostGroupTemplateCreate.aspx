<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.CostGroupTemplateCreate" %>
<html>
<head><title>Create cost group template</title></head>
<body>
<form runat="server">
<w:GroupArea ID="gaTemplate" runat="server" Title="Cost group template">
<w:EditBox ID="ebName" runat="server" Label="Name" Binding="CostGroupTemplate.Name" Required="true" />
<w:EditBox ID="ebDescription" runat="server" Label="Description" Binding="CostGroupTemplate.Description" />
<w:EditBox ID="ebExpireDate" runat="server" Label="Expires (yyyy-mm-dd)" Binding="CostGroupTemplate.ExpireDate" />
</w:GroupArea>
<w:GroupArea ID="gaCostItems" runat="server" Title="Cost items">
<w:Grid ID="gCostItems" runat="server" Binding="CostGroupTemplate.CostItems" AddEvent="OnGridAddCostItem" UpdateEvent="OnGridUpdateCostItem" DeleteEvent="OnGridDeleteCostItem">
<w:GridColumn ColumnID="gcKey" InternalID="CostItemTemplateKey" Title="Key" ReadOnly="true" />
<w:GridColumn ColumnID="gcOrder" Title="Order" ReadOnly="true" />
<w:GridColumn ColumnID="gcName" InternalID="ItemName" Title="Cost item" />
</w:Grid>
</w:GroupArea>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="Save" Event="SaveCostGroupTemplate" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
