/*
 * Drives the module's pages end to end through a Browser over the shared Site fixture: each test
 * opens a menu entry, posts field values with Press, and checks the rendered text or HTML. The
 * private helpers build a chain of known state that later tests start from: a template, an
 * analysis with one Base scenario, a cost group from the template, and then projected and actual
 * costs. Unique gives every created name a random suffix, so no two records share a name and the
 * duplicate-name rules don't reject them. Money is asserted as formatted strings, so most expected
 * figures are worked from 5 % discounting of yearly costs.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.AssetManagement.LCA.Tests
{
	/// <summary>Each job of the module, run in the served site from the menu as a user would.</summary>
	public class JobTests : IClassFixture<Site>
	{
		/// <summary>
		/// This is read once. Every year column name and expected year figure is built from it; for
		/// example, gcCost plus Year + 2 names the column two years into a scenario that starts
		/// this year.
		/// </summary>
		private static readonly int Year = DateTime.Today.Year;
		private readonly Site site;

		public JobTests(Site site)
		{
			this.site = site;
		}

		private static string Unique(string name)
		{
			// Appends the first six hex digits of a new GUID, since the "N" format has no dashes;
			// this gives a name such as "Roof 3fa9c1". The find tests also use the result as a
			// search prefix shared by several records.
			return name + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
		}

		/// <summary>The fields of a grid's new row: "gcName=Base;gcStartYear=2026".</summary>
		private static string[] New(string grid, string cells, params string[] more)
		{
			// Each cell becomes grid$new$cell, and the extra fields pass through unchanged. For
			// example, New("gScenario", "gcName=Base;gcScenarioYears=10", "ebAnalysisName=X")
			// gives gScenario$new$gcName=Base, gScenario$new$gcScenarioYears=10 and
			// ebAnalysisName=X.
			return cells.Split(';').Select(c => grid + "$new$" + c).Concat(more).ToArray();
		}

		/// <summary>Ticks the row of the grid that shows the text in a cell.</summary>
		private static string Tick(Browser b, string grid, string text)
		{
			// The pattern captures the checkbox value of each row whose first cell holds a
			// grid$sel checkbox, and the row must sit on one line because . does not cross line
			// breaks without Singleline. A row matches on a plain cell holding exactly the text or
			// on an input whose value is the text, which covers rows in edit mode. First throws
			// when no row matches, so the test fails here.
			Match row = Regex.Matches(b.Html, "<tr><td><input type=\"checkbox\" name=\"" + Regex.Escape(grid) + "\\$sel\" value=\"(\\d+)\".*?</tr>").Cast<Match>()
				.First(r => r.Value.Contains("<td>" + text + "</td>") || r.Value.Contains("value=\"" + text + "\""));
			// Gives a field such as +gdScenarios$sel=3 for the row whose checkbox value is 3, sent
			// to Press along with the name=value fields.
			return "+" + grid + "$sel=" + row.Groups[1].Value;
		}

		/// <summary>An analysis created from the menu with one scenario (this year, 10 years, 5 %, 3 %), then opened in its infoviewer.</summary>
		private Browser Analysis(string name, string scenario = "Base")
		{
			Browser b = new Browser(site.Root).Menu("Create life cycle analysis");
			// Ten years is the least the scenario rule accepts, as CreateAnAnalysis shows with 5.
			// An NPV year equal to the start year is allowed.
			b.Press("gScenario$cmd", "Add", New("gScenario", "gcScenarioName=" + scenario + ";gcStartYear=" + Year + ";gcScenarioYears=10;gcNPVYear=" + Year
				+ ";gcDiscountRate=5;gcDefaultCostIncrease=3", "ebAnalysisName=" + name));
			// The same btnSave control is pressed twice with different captions: first to save,
			// then on the resulting page to open the new analysis in its infoviewer.
			return b.Press("btnSave", "Save").Press("btnSave", "Open the analysis");
		}

		/// <summary>A template created from the menu with its items.</summary>
		private Browser Template(string name, string expires, params string[] items)
		{
			Browser b = new Browser(site.Root).Menu("Create cost group template");
			foreach (string item in items)
			{
				b.Press("gCostItems$cmd", "Add", "ebName=" + name, "ebExpireDate=" + expires, "gCostItems$new$gcName=" + item);
			}
			// Tests pass an empty expires for a template with no expiry date.
			// FindAndDeleteCostGroupTemplates shows that such a template is listed while expired
			// ones are hidden.
			return b.Press("btnSave", "Save", "ebName=" + name, "ebExpireDate=" + expires);
		}

		/// <summary>From the analysis infoviewer: the scenario opened and a group added from the template.</summary>
		private Browser CostGroup(Browser b, string template)
		{
			// Tick looks for a row named Base, which is the name Analysis gives its only scenario
			// by default, so this helper needs a scenario of that name.
			b.Press("gdScenarios$cmd", "Open", Tick(b, "gdScenarios", "Base")).Press("btnAddCostGroup", "Add cost group");
			// The picker lists templates in gdSearch; selecting one adds a group named after it,
			// which WorkOnAScenario checks as row 1.
			return b.Press("btnSelect", "Select", Tick(b, "gdSearch", template));
		}

		/// <summary>The cost group infoviewer: a group from a template holding Membrane, opened from the scenario infoviewer.</summary>
		private Browser CostGroupPage(out string group, string analysis = null)
		{
			group = Unique("Roof");
			// The template gets the group's unique name, so the group added from it carries that
			// name and Tick can find it in the scenario's grid.
			Template(group, "", "Membrane");
			Browser b = CostGroup(Analysis(analysis ?? Unique("Store")), group);
			// Opening the group's row in gScenario leads to its cost group infoviewer, where
			// Membrane, the only item, is row r0.
			return b.Press("gScenario$cmd", "Open", Tick(b, "gScenario", group));
		}

		/// <summary>The scenario infoviewer of a scenario whose group costs 1000 this year and 2205 in two years, 300 actually this year.</summary>
		private Browser CostedScenario(out string group, string analysis = null)
		{
			// Membrane gets 1000 this year and 2205 in two years: 3205 in total and, at 5 %, an
			// NPV of 1000 + 2205 / 1.05² = 3000.
			Browser b = CostGroupPage(out group, analysis).Press("gProjectedCosts$cmd", "Update", "gProjectedCosts$r0$gcCost" + Year + "=1000", "gProjectedCosts$r0$gcCost" + (Year + 2) + "=2205");
			// Actual costs sit on a second tab with their own grid. Close returns to the scenario
			// infoviewer, which the report tests start from.
			return b.Press("tabCosts$tab$Actual", "Actual costs").Press("gActualCosts$cmd", "Update", "gActualCosts$r0$gcCost" + Year + "=300").Press("btnClose", "Close");
		}

		[Fact]
		public void CreateAnAnalysis()
		{
			string name = Unique("Bridge");
			Browser b = new Browser(site.Root).Menu("Create life cycle analysis");
			// Five years breaks the ten-year minimum, so the Add is refused with a message and no
			// r0 row appears.
			b.Press("gScenario$cmd", "Add", New("gScenario", "gcScenarioName=Base;gcStartYear=" + Year + ";gcScenarioYears=5;gcNPVYear=" + Year
				+ ";gcDiscountRate=5;gcDefaultCostIncrease=3", "ebAnalysisName=" + name));
			Assert.Contains("Years: A scenario must span at least 10 years.", b.Text);
			Assert.DoesNotContain("gScenario$r0$", b.Html);
			// Only the years field is resent, with 10. The row checked below shows the other
			// new-row values were kept.
			b.Press("gScenario$cmd", "Add", "gScenario$new$gcScenarioYears=10").Press("btnSave", "Save");
			Assert.Contains("The life cycle analysis was created.", b.Text);
			b.Press("btnSave", "Open the analysis");
			Assert.Contains("LifeCycleAnalysisInfoviewer.aspx", b.Url);
			Assert.Contains("| Base | |", b.Text);
			// The columns read discount rate 5, years 10, start year, end year, NPV year and cost
			// increase 3. The end year is start + years − 1, so 10 years from Year end at Year +
			// 9.
			Assert.Contains("| 5 | 10 | " + Year + " | " + (Year + 9) + " | " + Year + " | 3 |", b.Text);

			// A second analysis with the same name fails on Save, with the error placed under the
			// Name field.
			b = new Browser(site.Root).Menu("Create life cycle analysis").Press("btnSave", "Save", "ebAnalysisName=" + name);
			Assert.Contains("Name " + name + "\nAn analysis with this name already exists.", b.Text);
		}

		[Fact]
		public void EditAnAnalysisAndItsScenarios()
		{
			Browser b = Analysis(Unique("Depot"));
			// An NPV year two years after the start year breaks the rule that it must not come
			// after the start year.
			b.Press("gdScenarios$cmd", "Add", New("gdScenarios", "gcName=Late;gcStartYear=" + (Year + 1) + ";gcScenarioYears=12;gcNPVYear=" + (Year + 2)
				+ ";gcDiscountRate=4;gcDefaultCostIncrease=2"));
			Assert.Contains("NPV year: The NPV year must not be after the start year.", b.Text);
			b.Press("gdScenarios$cmd", "Add", "gdScenarios$new$gcNPVYear=" + (Year + 1));
			Assert.Contains("| Late | | ", b.Text);
			// Twelve years from Year + 1 end at Year + 12.
			Assert.Contains("| 4 | 12 | " + (Year + 1) + " | " + (Year + 12) + " | " + (Year + 1) + " | 2 |", b.Text);
			b.Press("btnSave", "Save", "ebDescription=Two scenarios");
			Assert.Contains("The record was saved.", b.Text);
			// The description saved earlier must survive deleting the Late row.
			b.Press("gdScenarios$cmd", "Delete", Tick(b, "gdScenarios", "Late"));
			Assert.DoesNotContain("Late", b.Text);
			Assert.Contains("Description Two scenarios", b.Text);
		}

		[Fact]
		public void CopyAScenario()
		{
			string template = Unique("Roof");
			Template(template, "", "Membrane");
			Browser b = Analysis(Unique("School"));
			CostGroup(b, template).Press("gScenario$cmd", "Open", Tick(b, "gScenario", template));
			// 1050 due one year after the NPV year discounts at 5 % to 1050 / 1.05 = 1000, which
			// is the 1,000.00 both scenario rows show below.
			b.Press("gProjectedCosts$cmd", "Update", "gProjectedCosts$r0$gcCost" + (Year + 1) + "=1050");
			// The two Closes lead back from the cost group to the scenario, then on to the
			// analysis infoviewer.
			b.Press("btnClose", "Close").Press("btnClose", "Close");
			b.Press("btnCopy", "Copy", "-gdScenarios$sel");
			// With -gdScenarios$sel sent, Copy answers with this message instead of asking for a
			// name.
			Assert.Contains("Select a scenario first.", b.Text);
			b.Press("btnCopy", "Copy", Tick(b, "gdScenarios", "Base"));
			Assert.Contains("Name of the copy Base", b.Text);
			// base differs from Base only in case, yet it is taken as a duplicate.
			b.Press("btnSave", "OK", "ebName=base");
			Assert.Contains("The analysis already has a scenario named base.", b.Text);
			b.Press("btnSave", "OK", "ebName=Copy");
			Assert.Contains("LifeCycleAnalysisInfoviewer.aspx", b.Url);
			Assert.Matches("\\| Base \\| \\|[^\\n]*\\| 1,000.00 \\|", b.Text);
			// The copy shows the same NPV as the original, so it kept the group and its yearly
			// costs.
			Assert.Matches("\\| Copy \\| \\|[^\\n]*\\| 1,000.00 \\|", b.Text);
		}

		[Fact]
		public void WorkOnAScenario()
		{
			string roof = Unique("Roof");
			string walls = Unique("Walls");
			Template(roof, "", "Membrane");
			Template(walls, "", "Render");
			Browser b = CostGroup(Analysis(Unique("Hall")), roof);
			Assert.Contains("| 1 | " + roof + " | |", b.Text);
			// Adding the same template again is refused, because the group name would repeat.
			b.Press("btnAddCostGroup", "Add cost group").Press("btnSelect", "Select", Tick(b, "gdSearch", roof));
			Assert.Contains("The scenario already has a cost group named " + roof + ".", b.Text);
			b.Press("btnAddCostGroup", "Add cost group").Press("btnSelect", "Select", Tick(b, "gdSearch", walls));
			// ord1=0 moves the second row, the walls group, to the front. After Recalculate it is
			// listed as 1 and the roof as 2.
			b.Press("gScenario$cmd", "Rearrange", "gScenario$ord1=0").Press("btnRecalculate", "Recalculate");
			Assert.Matches("\\| 1 \\| " + walls + " \\|[^\\n]*\\n[^\\n]*\\| 2 \\| " + roof + " \\|", b.Text);
			b.Press("gScenario$cmd", "Delete", Tick(b, "gScenario", walls));
			Assert.DoesNotContain(walls, b.Press("btnRecalculate", "Recalculate").Text);
			b.Press("btnSave", "Save", "ebScenarioYears=5");
			Assert.Contains("Years 5\nA scenario must span at least 10 years.", b.Text);
			b.Press("btnSave", "Save", "ebScenarioYears=12");
			Assert.Contains("The record was saved.", b.Text);
			// Twelve years from Year end at Year + 11.
			Assert.Contains("End year " + (Year + 11), b.Text);
		}

		[Fact]
		public void CreateACostGroupTemplate()
		{
			string name = Unique("Plant");
			Browser b = new Browser(site.Root).Menu("Create cost group template");
			b.Press("gCostItems$cmd", "Add", "ebName=" + name, "gCostItems$new$gcName=Boiler").Press("gCostItems$cmd", "Add", "gCostItems$new$gcName=Pumps");
			// boiler repeats Boiler in another case and is refused.
			b.Press("gCostItems$cmd", "Add", "gCostItems$new$gcName=boiler");
			Assert.Contains("Cost item: The template already has a cost item with this name.", b.Text);
			// The refused new row is cleared, and the second row, Pumps, is renamed in the same
			// post.
			b.Press("gCostItems$cmd", "Update", "gCostItems$new$gcName=", "gCostItems$r1$gcName=Pump");
			b.Press("gCostItems$cmd", "Delete", Tick(b, "gCostItems", "Boiler")).Press("gCostItems$cmd", "Add", "gCostItems$new$gcName=Valves");
			b.Press("gCostItems$cmd", "Update", "gCostItems$r1$gcName=Valve");
			// Once Boiler is gone, Pump and Valve show order 1 and 2 in the second column.
			Assert.Contains("| 2 | 1 | Pump |\n| 3 | 2 | Valve |", b.Text);
			b.Press("btnSave", "Save").Press("btnSave", "Open the template");
			Assert.Contains("CostGroupTemplateInfoviewer.aspx", b.Url);
			Assert.Matches("\\| \\d+ \\| 1 \\| Pump \\|", b.Text);
			Assert.DoesNotContain("Boiler", b.Text);
			// Template with no items returns the page after Save, where a second template of the
			// same name is refused.
			Assert.Contains("Name " + name + "\nA cost group template named " + name + " already exists.", Template(name, "").Text);
		}

		[Fact]
		public void EditACostGroupTemplate()
		{
			Browser b = Template(Unique("Openings"), "", "Doors", "Windows").Press("btnSave", "Open the template");
			b.Press("gCostItems$cmd", "Add", "gCostItems$new$gcName=Frames");
			b.Press("gCostItems$cmd", "Add", "gCostItems$new$gcName=doors");
			Assert.Contains("Cost item: The template already has a cost item with this name.", b.Text);
			b.Press("gCostItems$cmd", "Update", "gCostItems$new$gcName=", "gCostItems$r1$gcName=Glazing");
			// The rows are Doors, Glazing and Frames, so ord2=0 moves Frames to the front. After
			// Doors is deleted and Sills added, the order runs Frames, Glazing, Sills.
			b.Press("gCostItems$cmd", "Rearrange", "gCostItems$ord2=0");
			b.Press("gCostItems$cmd", "Delete", Tick(b, "gCostItems", "Doors"));
			b.Press("gCostItems$cmd", "Add", "gCostItems$new$gcName=Sills");
			Assert.Matches("\\| 1 \\| Frames \\|[^\\n]*\\n[^\\n]*\\| 2 \\| Glazing \\|[^\\n]*\\n[^\\n]*\\| 3 \\| Sills \\|", b.Text);
			Assert.DoesNotContain("Doors", b.Text);
			Assert.Contains("The record was saved.", b.Press("btnSave", "Save", "ebDescription=Doors and windows").Text);
		}

		[Fact]
		public void FindAndDeleteCostGroupTemplates()
		{
			string prefix = Unique("Lookup");
			// The three expiry dates are long past, next year and empty. The default search hides
			// only the expired template.
			Template(prefix + " expired", "2020-01-01", "Render");
			Template(prefix + " next year", (Year + 1) + "-06-30", "Glazing");
			Template(prefix + " open", "", "Tiles");
			Browser b = new Browser(site.Root).Menu("Find cost group templates").Press("btnSearch", "Search", "SearchEdit_ebName=" + prefix);
			Assert.Contains(prefix + " next year", b.Text);
			Assert.Contains(prefix + " open", b.Text);
			Assert.DoesNotContain(prefix + " expired", b.Text);
			// Ticking cbExpired widens the search to expired templates.
			b.Press("btnSearch", "Search", "+view$cbExpired=on");
			Assert.Contains(prefix + " expired", b.Text);
			// The cost item box matches part of a name: glaz finds Glazing, so only the next-year
			// template stays.
			b.Press("btnSearch", "Search", "SearchEdit_ebCostItem=glaz");
			Assert.Contains(prefix + " next year", b.Text);
			Assert.DoesNotContain(prefix + " open", b.Text);
			b.Press("btnSearch", "Search", "SearchEdit_ebCostItem=").Press("btnDelete", "Delete", Tick(b, "gdSearch", prefix + " open"));
			// No on the confirm box keeps the rows, and pressing Delete again brings the question
			// back. Yes then deletes the ticked template.
			Assert.Contains("Delete the selected cost group templates?", b.Press("__msgbox", "No").Press("btnDelete", "Delete").Text);
			b.Press("__msgbox", "Yes");
			Assert.DoesNotContain(prefix + " open", b.Text);
			Assert.Contains(prefix + " next year", b.Text);
			b.Press("gdSearch$cmd", "Open", Tick(b, "gdSearch", prefix + " next year"));
			Assert.Contains("Name " + prefix + " next year", b.Text);
		}

		[Fact]
		public void EnterProjectedCosts()
		{
			string group;
			Browser b = CostGroupPage(out group);
			Assert.Contains("Name " + group, b.Text);
			b.Press("gProjectedCosts$cmd", "Add", New("gProjectedCosts", "gcName=Skylight;gcCost" + Year + "=1000;gcCost" + (Year + 2) + "=2205"));
			// The columns read NPV, total, then one per year. Costs of 1000 now and 2205 in two
			// years give a total of 3205 and an NPV of 1000 + 2205 / 1.05² = 3000.
			Assert.Contains("| Skylight | 3,000.00 | 3,205.00 | 1,000.00 | 0.00 | 2,205.00 | 0.00 |", b.Text);
			b.Press("gProjectedCosts$cmd", "Add", "gProjectedCosts$new$gcName=membrane");
			Assert.Contains("Cost item: The cost group already has a cost item named membrane.", b.Text);
			// This clears the refused new row and sets Membrane's next-year cost. 1050 discounted
			// one year gives the NPV of 1000.
			b.Press("gProjectedCosts$cmd", "Update", "gProjectedCosts$new$gcName=", "gProjectedCosts$r0$gcCost" + (Year + 1) + "=1050");
			Assert.Contains("| Membrane | 1,000.00 | 1,050.00 | 0.00 | 1,050.00 |", b.Text);
			b.Press("gProjectedCosts$cmd", "Rearrange", "gProjectedCosts$ord1=0");
			// The order set on the projected grid shows on the actual grid too, since each
			// projected item has an actual twin.
			Assert.Contains("| 1 | Skylight |", b.Press("tabCosts$tab$Actual", "Actual costs").Text);
			b.Press("tabCosts$tab$Projected", "Projected costs").Press("gProjectedCosts$cmd", "Delete", Tick(b, "gProjectedCosts", "Skylight"));
			Assert.DoesNotContain("Skylight", b.Text);
			// Deleting the projected item also removes it from the actual costs tab.
			Assert.DoesNotContain("Skylight", b.Press("tabCosts$tab$Actual", "Actual costs").Text);
		}

		[Fact]
		public void EnterActualCosts()
		{
			string group;
			Browser b = CostGroupPage(out group).Press("gProjectedCosts$cmd", "Update", "gProjectedCosts$r0$gcCost" + Year + "=1000");
			b.Press("tabCosts$tab$Actual", "Actual costs").Press("gActualCosts$cmd", "Update", "gActualCosts$r0$gcCost" + Year + "=300");
			Assert.Contains("| Membrane | 300.00 | 300.00 | 0.00 |", b.Text);
			b.Press("btnClose", "Close").Press("btnRecalculate", "Recalculate");
			// For the only group this shows NPV 1000, total 1000, projected to date 1000, actual
			// 300, variance 1000 − 300 = 700, and a 100 % share.
			Assert.Contains("| " + group + " | | 1,000.00 | 1,000.00 | 1,000.00 | 300.00 | 700.00 | 100.00 |", b.Text);
		}

		[Fact]
		public void FillRecurringCosts()
		{
			string group;
			Browser b = CostGroupPage(out group).Press("btnRecurringCosts", "Recurring costs");
			// Without a ticked item the button answers with a message box, which is dismissed with
			// OK.
			Assert.Contains("Select a cost item first.", b.Text);
			b.Press("__msgbox", "OK").Press("btnRecurringCosts", "Recurring costs", Tick(b, "gProjectedCosts", "Membrane"));
			// The defaults come from the scenario: its start year, 10 years, every year, and its 3
			// % cost increase.
			Assert.Contains("Start year " + Year + "\nNumber of years 10\nEvery how many years 1\nCost increase % a year 3", b.Text);
			b.Press("btnSave", "OK", "ebAmount=100", "ebStartYear=" + (Year + 1), "ebPeriod=2", "ebCostIncrease=10");
			// 100 from Year + 1 every 2 years, rising 10 % a year, gives 100, 121, 146.41, 177.16
			// and 214.36 in Year + 1, 3, 5, 7 and 9, which total 758.93. The NPV at 5 % back to
			// Year is 578.56; for example, 121 / 1.05³ ≈ 104.52.
			Assert.Contains("| Membrane | 578.56 | 758.93 | 0.00 | 100.00 | 0.00 | 121.00 | 0.00 | 146.41 | 0.00 | 177.16 | 0.00 | 214.36 |", b.Text);
		}

		[Fact]
		public void FindAndDeleteAnalyses()
		{
			string prefix = Unique("Find");
			string group;
			// Analysis a holds a cost group, while b has only a scenario named Plan.
			CostGroupPage(out group, prefix + " a");
			Analysis(prefix + " b", "Plan");
			Browser b = new Browser(site.Root).Menu("Find life cycle analyses").Press("btnSearch", "Search", "SearchEdit_ebAnalysisName=" + prefix);
			Assert.Contains(prefix + " a", b.Text);
			Assert.Contains(prefix + " b", b.Text);
			b.Press("btnScenario", "Choose scenario");
			// Choose scenario opens a picker grid, sGrid. Picking Plan fills the scenario filter,
			// which drops a because its scenario is Base.
			b.Press("btnSave", "Select", Tick(b, "sGrid", "Plan")).Press("btnSearch", "Search");
			Assert.Contains("Scenario Plan", b.Text);
			Assert.DoesNotContain(prefix + " a", b.Text);
			// The scenario filter is cleared on the way into the cost group picker.
			b.Press("btnCostGroup", "Choose cost group", "SearchEdit_ebScenarioName=").Press("btnSearch", "Search");
			b.Press("btnSave", "Select", Tick(b, "sGrid", group)).Press("btnSearch", "Search");
			Assert.Contains("Cost group " + group, b.Text);
			Assert.DoesNotContain(prefix + " b", b.Text);
			b.Press("btnSearch", "Search", "SearchEdit_ebCostGroupName=").Press("btnDelete", "Delete", Tick(b, "gdSearch", prefix + " b")).Press("__msgbox", "Yes");
			Assert.DoesNotContain(prefix + " b", b.Text);
			b.Press("gdSearch$cmd", "Open", Tick(b, "gdSearch", prefix + " a"));
			Assert.Contains("Name " + prefix + " a", b.Text);
		}

		[Fact]
		public void SummaryReportsFromTheMenu()
		{
			string analysis = Unique("Report");
			string group;
			CostedScenario(out group, analysis);
			Browser b = new Browser(site.Root).Menu("Analysis cost summary").Press("btnSearch", "Search", "ebAnalysisName=nothing " + analysis);
			// An analysis name that matches no scenario is refused under the Analysis field.
			Assert.Contains("Analysis nothing " + analysis + "\nNo scenario matches the analysis and scenario names.", b.Text);
			b.Press("btnScenario", "Choose scenario", "ebAnalysisName=" + analysis);
			b.Press("btnSave", "Select", Tick(b, "sGrid", "Base")).Press("btnSearch", "Search", "ddbChartType=Bar");
			Assert.Contains("AnalysisSummaryReport.aspx", b.Url);
			// Each year column holds that year's projected cost: 1000, 0, 2205 and 0 for Year to
			// Year + 3.
			Assert.Contains(group + " | 1,000.00 | 0.00 | 2,205.00 | 0.00 |", b.Text);
			Assert.Contains("Total cost | 1,000.00 | 0.00 | 2,205.00 | 0.00 |", b.Text);
			// Preferences returns to the criteria page, where a line chart is asked for instead.
			b.Press("btnSave", "Preferences").Press("btnSearch", "Search", "ddbChartType=Line");
			Assert.Contains("| " + Year + " | " + (Year + 1) + " |", b.Text);
			Assert.Contains("Total cost | 1,000.00 | 0.00 | 2,205.00 | 0.00 |", b.Text);

			b = new Browser(site.Root).Menu("Cash flow summary").Press("btnSearch", "Search", "ebAnalysisName=" + analysis, "ddbChartType=Line");
			Assert.Contains("Projected | 1,000.00 | 0.00 | 2,205.00 |", b.Text);
			// Only the 300 entered for this year appears as actual cost.
			Assert.Contains("Actual | 300.00 | 0.00 | 0.00 |", b.Text);
			b = new Browser(site.Root).Menu("Cost group summary");
			// The cost group summary offers no chart type choice.
			Assert.DoesNotContain("ddbChartType", b.Html);
			// This shows 3205 total projected and a 100 % share for the only group.
			Assert.Contains(group + " | 3,205.00 | 100.00 |", b.Press("btnSearch", "Search", "ebAnalysisName=" + analysis).Text);
		}

		[Fact]
		public void SummaryReportsFromAScenario()
		{
			string group;
			// From the scenario infoviewer each report opens directly and is built with Build
			// instead of Search.
			Browser b = CostedScenario(out group).Press("btnCostGroupSummary", "Cost group summary");
			Assert.Contains("CostGroupSummaryReport.aspx", b.Url);
			Assert.Contains(group + " | 3,205.00 | 100.00 |", b.Text);
			// Reports opened from a scenario offer no Preferences button.
			Assert.DoesNotContain("Preferences", b.Html);
			b.Press("btnClose", "Close").Press("btnCashFlowSummary", "Cash flow summary").Press("btnSave", "Build", "ddbChartType=Bar");
			Assert.Contains("Actual | 300.00 | 0.00 | 0.00 |", b.Text);
			Assert.DoesNotContain("Preferences", b.Html);
			b.Press("btnClose", "Close").Press("btnAnalysisCostSummary", "Analysis cost summary").Press("btnSave", "Build", "ddbChartType=Line");
			Assert.Contains("Total cost | 1,000.00 | 0.00 | 2,205.00 |", b.Text);
		}
	}
}
