<%@ Control Language="C#" Inherits="Welririx.AssetManagement.LCA.CostGroupTemplateLookup" %>
<h2>Cost group templates</h2>
<w:EditBox ID="SearchEdit_ebName" runat="server" Label="Name" Binding="CostGroupTemplate.Name" />
<w:EditBox ID="SearchEdit_ebCostItem" runat="server" Label="Holds a cost item" />
<asp:CheckBox ID="cbExpired" runat="server" Text="Include expired templates" /><br />
<w:SearchGridLayout ID="sglSearch" runat="server">
<w:Grid ID="gdSearch" runat="server" OpenApplet="Welririx.AssetManagement.LCA.CostGroupTemplateInfoviewerApplet">
<w:GridColumn ColumnID="CostGroupTemplate.CostGroupTemplateKey" Title="Key" />
<w:GridColumn ColumnID="CostGroupTemplate.Name" Title="Name" />
<w:GridColumn ColumnID="CostGroupTemplate.Description" Title="Description" />
<w:GridColumn ColumnID="CostGroupTemplate.ExpireDate" Title="Expires" />
</w:Grid>
</w:SearchGridLayout>
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSearch" runat="server" Text="Search" Event="PerformSearch" />
<w:Button ID="btnDelete" runat="server" Text="Delete" Event="OnDeleteCostGroupTemplate" />
<w:Button ID="btnClose" runat="server" Text="Close" Predefined="Close" />
</w:NavigationBar>
