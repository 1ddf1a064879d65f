<%@ Page Language="C#" Inherits="Welririx.AssetManagement.LCA.RecurringCosts" %>
<html>
<head><title>Recurring costs</title></head>
<body>
<form runat="server">
<w:EditBox ID="ebAmount" runat="server" Label="Amount" />
<w:EditBox ID="ebStartYear" runat="server" Label="Start year" />
<w:EditBox ID="ebNumYears" runat="server" Label="Number of years" />
<w:EditBox ID="ebPeriod" runat="server" Label="Every how many years" Text="1" />
<w:EditBox ID="ebCostIncrease" runat="server" Label="Cost increase % a year" />
<w:NavigationBar ID="NavBar" runat="server">
<w:Button ID="btnSave" runat="server" Text="OK" Event="OnPopulateCostItem" />
<w:Button ID="btnClose" runat="server" Text="Cancel" Predefined="Close" />
</w:NavigationBar>
</form>
</body>
</html>
