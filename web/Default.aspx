<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.InfoViewerPage" %>
<html>
<head><title>Welririx Asset Management: Life Cycle Analysis</title></head>
<body>
<h1>Life Cycle Analysis</h1>
<ul>
<li><a href="Default.aspx?start=Welririx.AssetManagement.LCA.CreateLifeCycleAnalysisApplet">Create life cycle analysis</a></li>
<li><a href="Default.aspx?start=Welririx.AssetManagement.LCA.LifeCycleAnalysisLookupApplet">Find life cycle analyses</a></li>
<li><a href="Default.aspx?start=Welririx.AssetManagement.LCA.CreateCostGroupTemplateApplet">Create cost group template</a></li>
<li><a href="Default.aspx?start=Welririx.AssetManagement.LCA.CostGroupTemplateLookupApplet">Find cost group templates</a></li>
<li><a href="Default.aspx?start=Welririx.AssetManagement.LCA.SummaryReportApplet&amp;arg=AnalysisCostSummary">Analysis cost summary</a></li>
<li><a href="Default.aspx?start=Welririx.AssetManagement.LCA.SummaryReportApplet&amp;arg=CashFlowSummary">Cash flow summary</a></li>
<li><a href="Default.aspx?start=Welririx.AssetManagement.LCA.SummaryReportApplet&amp;arg=CostGroupSummary">Cost group summary</a></li>
</ul>
<form runat="server">
</form>
</body>
</html>
