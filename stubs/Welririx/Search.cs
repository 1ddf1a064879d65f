// Stand-in for the Welririx framework (which cannot be had): search applets over the operatives, and the generic search window.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
	/// <summary>
	/// An applet whose page searches: the grid inside its SearchGridLayout has CommonIDs as column IDs (the first is the key);
	/// each edit box with a Binding is a search box whose value the CommonID it names must be like.
	/// </summary>
	public abstract class SearchApplet : VisualApplet
	{
		public bool UseDistinctSelect { get; set; }
		/// <summary>Distinct rows when the search joins several entities.</summary>
		public bool ApplyDistinctIfNeeded { get; set; }
		/// <summary>0 = all.</summary>
		public int MaxRecords { get; set; }

		protected internal virtual string Application { get { return Types.Application(GetType()); } }

		public Result InitView(bool searchOnLoad, string url)
		{
			Record.SearchOnLoad = searchOnLoad;
			return SetViewPage(url);
		}

		protected internal override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if (Record.SearchOnLoad)
			{
				result += PerformSearch();
			}
			return result;
		}

		public virtual Result PerformSearch()
		{
			return PerformSearch(new DBOperativeCollection(), false);
		}

		/// <summary>Fills the search grid with the rows the operatives keep, and the search boxes unless ignored.</summary>
		public Result PerformSearch(DBOperativeCollection operatives, bool ignoreSearchBoxes)
		{
			SearchGridLayout layout = IsShown ? InfoViewerPage.Walk(AppletHost.Current.Page).OfType<SearchGridLayout>().FirstOrDefault() : null;
			if (layout == null || layout.Grid == null)
			{
				return new Result(0, "The page has no search grid.");
			}
			DBOperativeCollection where = new DBOperativeCollection();
			foreach (DBOperative operative in operatives)
			{
				where.Add(operative);
			}
			foreach (EditBox box in ignoreSearchBoxes ? new EditBox[0] : InfoViewerPage.Walk(AppletHost.Current.Page).OfType<EditBox>().Where(b => b.Binding != null && b.Text.Trim().Length > 0))
			{
				where.Add(new IDOperativeByCommonID(Application, box.Binding, ComparisonOperator.Like, box.Text.Trim()));
			}
			List<string> columns = layout.Grid.Columns.Select(c => c.ColumnID).ToList();
			Dictionary<string, System.Type> entities = new Dictionary<string, System.Type>();
			where.CollectEntities(entities);
			columns.ForEach(c => entities[c.Split('.')[0]] = null);
			DataTable table = new DataTable();
			columns.ForEach(c => table.Columns.Add(c, typeof(object)));
			foreach (object[] row in Query.Run(Application, columns, where, UseDistinctSelect || (ApplyDistinctIfNeeded && entities.Count > 1), MaxRecords))
			{
				table.Rows.Add(row);
			}
			return layout.Grid.AddData(table);
		}
	}

	/// <summary>Lists the components of a type, one column per field, the key first; Select hands the grid state to the opener.</summary>
	public class GenericSearchApplet : SearchApplet
	{
		private string typeName;
		private string keyColumn;
		private bool multiSelect;

		protected override string PageUrl { get { return PagePath + "/GenericSearch.aspx"; } }
		protected internal override string Application { get { return Types.Application(Types.Find(typeName)); } }

		protected internal override void SaveStateSettings()
		{
			SaveStateValue("typeName", typeName);
			SaveStateValue("keyColumn", keyColumn);
			SaveStateValue("multiSelect", multiSelect);
		}

		protected internal override Result RetrieveStateSettings()
		{
			typeName = GetStateValue<string>("typeName");
			keyColumn = GetStateValue<string>("keyColumn");
			multiSelect = GetStateValue<bool>("multiSelect");
			return Result.Success;
		}

		public Result InitView(string typeName, string keyCommonID, bool modal, bool multiSelect)
		{
			this.typeName = typeName;
			keyColumn = keyCommonID;
			this.multiSelect = multiSelect;
			return modal ? OpenModalWindow(PageUrl, 600, 400, typeName.Split('.').Last()) : OpenWindow(PageUrl, 600, 400);
		}

		protected internal override Result InitialLoad()
		{
			Grid grid = FindControl<Grid>("gdSearch");
			System.Type type = Types.Find(typeName);
			grid.Columns.Add(new GridColumn(keyColumn, keyColumn.Split('.').Last()));
			foreach (System.Reflection.PropertyInfo field in ((BusinessComponent)NewComponent(typeName)).FieldProperties.Where(f => type.Name + "." + f.Name != keyColumn))
			{
				grid.Columns.Add(new GridColumn(type.Name + "." + field.Name, field.Name));
			}
			return base.InitialLoad() + PerformSearch();
		}

		public Result OnSelect()
		{
			GridState grid = GetControlValueContaining<GridState>("gdSearch");
			if (grid.SelectedRows.Count == 0 || (!multiSelect && grid.SelectedRows.Count > 1))
			{
				return SetValidationMessage("gdSearch", multiSelect ? "Select a row." : "Select one row.");
			}
			return CloseModalView(true, grid);
		}
	}
}
