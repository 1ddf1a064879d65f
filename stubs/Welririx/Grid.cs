// Stand-in for the Welririx framework (which cannot be had): the grid, an HTML table, and its state as posted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Controls
{
	public enum TextFormats
	{
		None,
		Currency
	}

	public class GridColumn
	{
		private string internalID;

		public GridColumn()
		{
			DecimalPlaces = -1;
		}

		public GridColumn(string columnID, string title) : this()
		{
			ColumnID = columnID;
			Title = title;
		}

		public string ColumnID { get; set; }
		public string Title { get; set; }
		/// <summary>Set in the view; by default the ID without its entity or a leading gc.</summary>
		public string InternalID
		{
			get
			{
				string id = ColumnID.Split('.').Last();
				return internalID ?? (id.StartsWith("gc") ? id.Substring(2) : id);
			}
			set { internalID = value; }
		}
		/// <summary>The field of the bound collection's items; the internal ID when not set.</summary>
		public string Binding { get; set; }
		public bool ReadOnly { get; set; }
		public int DecimalPlaces { get; set; }
		public TextFormats Format { get; set; }
		public Unit Width { get; set; }

		internal string Text(object value)
		{
			return Converter.ToText(value, DecimalPlaces);
		}
	}

	/// <summary>
	/// A grid as last shown and as posted: its columns and rows, the rows selected, added (the empty row filled),
	/// updated (cells changed) and deleted.
	/// </summary>
	public class GridState
	{
		internal class RowData
		{
			public Dictionary<string, object> Values = new Dictionary<string, object>();
			public Dictionary<string, string> Edits = new Dictionary<string, string>();
		}

		public class GridCell
		{
			public object Value { get; set; }
		}

		public class GridCellCollection
		{
			private readonly GridState grid;
			private readonly Dictionary<string, GridCell> cells = new Dictionary<string, GridCell>();

			internal GridCellCollection(GridState grid, RowData row)
			{
				this.grid = grid;
				foreach (GridColumn column in grid.Columns)
				{
					object value;
					string edit;
					row.Values.TryGetValue(column.ColumnID, out value);
					cells[column.ColumnID] = new GridCell { Value = row.Edits.TryGetValue(column.ColumnID, out edit) ? edit : value ?? "" };
				}
			}

			public GridCell this[string columnID]
			{
				get
				{
					GridCell cell;
					return cells.TryGetValue(columnID, out cell) ? cell : new GridCell { Value = "" };
				}
			}

			public GridCell GetByInternalColumnID(string internalID)
			{
				GridColumn column = grid.Columns.FirstOrDefault(c => c.InternalID == internalID);
				return this[column == null ? internalID : column.ColumnID];
			}
		}

		public class GridRow
		{
			internal GridRow(GridState grid, RowData row)
			{
				Cells = new GridCellCollection(grid, row);
			}

			public GridCellCollection Cells { get; private set; }
		}

		internal List<RowData> Rows = new List<RowData>();
		internal Dictionary<string, string> NewRow = new Dictionary<string, string>();
		internal HashSet<int> Selected = new HashSet<int>();
		internal Func<IBusinessCollection> Source;

		internal GridState(string id, IEnumerable<GridColumn> columns)
		{
			ID = id;
			Columns = columns.ToList();
			Clear();
		}

		public string ID { get; private set; }
		internal List<GridColumn> Columns { get; private set; }
		public List<GridRow> SelectedRows { get; private set; }
		public List<GridRow> AddedRows { get; private set; }
		public List<GridRow> UpdatedRows { get; private set; }
		public List<object> DeletedKeys { get; private set; }
		public object SelectedKey { get; private set; }
		/// <summary>A DataView of the rows, or the bound collection.</summary>
		public object DataSource { get; private set; }

		internal object KeyOf(RowData row)
		{
			object key;
			return row.Values.TryGetValue(Columns[0].ColumnID, out key) ? key : null;
		}

		private void Clear()
		{
			SelectedRows = new List<GridRow>();
			AddedRows = new List<GridRow>();
			UpdatedRows = new List<GridRow>();
			DeletedKeys = new List<object>();
			SelectedKey = null;
		}

		/// <summary>Reads the post: the selection, changed cells, the new row, and the command pressed (rows deleted or rearranged).</summary>
		internal void ReadPost(NameValueCollection form, bool editable, string command)
		{
			Clear();
			Selected = new HashSet<int>((form.GetValues(ID + "$sel") ?? new string[0]).Select(int.Parse));
			for (int i = 0; i < Rows.Count; i++)
			{
				foreach (GridColumn column in Columns.Where(c => editable && !c.ReadOnly))
				{
					object value;
					string posted = form[ID + "$r" + i + "$" + column.ColumnID];
					Rows[i].Values.TryGetValue(column.ColumnID, out value);
					if (posted == null || posted == column.Text(value))
					{
						Rows[i].Edits.Remove(column.ColumnID);
					}
					else
					{
						Rows[i].Edits[column.ColumnID] = posted;
					}
				}
			}
			NewRow = Columns.ToDictionary(c => c.ColumnID, c => (form[ID + "$new$" + c.ColumnID] ?? "").Trim());
			if (command == "Rearrange")
			{
				List<int> order = Enumerable.Range(0, Rows.Count).OrderBy(i => Converter.ConvertToDecimal(form[ID + "$ord" + i])).ThenBy(i => i).ToList();
				GridColumn orderColumn = Columns.FirstOrDefault(c => c.InternalID == "Order");
				List<BusinessComponent> items = Source == null ? null : ((BusinessCollection)Source()).Items;
				List<BusinessComponent> reordered = items == null ? null : order.Select(i => items[i]).ToList();
				Rows = order.Select(i => Rows[i]).ToList();
				for (int i = 0; i < Rows.Count && orderColumn != null; i++)
				{
					Rows[i].Values[orderColumn.ColumnID] = i + 1;
					if (items != null)
					{
						reordered[i].GetType().GetProperty(orderColumn.Binding ?? orderColumn.InternalID).SetValue(reordered[i], i + 1);
					}
				}
				if (items != null)
				{
					items.Clear();
					items.AddRange(reordered);
				}
				Selected.Clear();
			}
			SelectedRows = Selected.OrderBy(i => i).Where(i => i < Rows.Count).Select(i => new GridRow(this, Rows[i])).ToList();
			SelectedKey = Selected.Count == 0 ? null : KeyOf(Rows[Selected.Min()]);
			UpdatedRows = Rows.Where(r => r.Edits.Count > 0).Select(r => new GridRow(this, r)).ToList();
			if (NewRow.Values.Any(v => v.Length > 0))
			{
				AddedRows.Add(new GridRow(this, new RowData { Edits = NewRow }));
			}
			if (command == "Delete")
			{
				DeletedKeys = Selected.Where(i => i < Rows.Count).Select(i => KeyOf(Rows[i])).ToList();
			}
			DataSource = Source != null ? (object)Source() : View();
		}

		internal DataView View()
		{
			DataTable table = new DataTable();
			Columns.ForEach(c => table.Columns.Add(c.ColumnID));
			Rows.ForEach(r => table.Rows.Add(Columns.Select(c => r.Values.ContainsKey(c.ColumnID) ? r.Values[c.ColumnID] : null).ToArray()));
			return table.DefaultView;
		}

		/// <summary>Takes the rows from a table, by column ID; appends them, or replaces the rows shown.</summary>
		public Result AddData(DataTable data, bool append, bool keepSelection = false, bool clearEdits = false)
		{
			if (!append)
			{
				Rows.Clear();
			}
			if (!keepSelection)
			{
				Selected.Clear();
			}
			if (clearEdits)
			{
				NewRow.Clear();
			}
			foreach (DataRow dataRow in data.Rows)
			{
				RowData row = new RowData();
				foreach (DataColumn column in data.Columns)
				{
					row.Values[column.ColumnName] = dataRow[column] is DBNull ? null : dataRow[column];
				}
				Rows.Add(row);
			}
			return Result.Success;
		}

		/// <summary>The edits become the rows shown: changed cells stay, the new row joins the rows.</summary>
		public Result AcceptEdits()
		{
			foreach (RowData row in Rows)
			{
				foreach (KeyValuePair<string, string> edit in row.Edits)
				{
					object old;
					row.Values.TryGetValue(edit.Key, out old);
					row.Values[edit.Key] = old == null ? edit.Value : Converter.ChangeType(edit.Value, old.GetType());
				}
				row.Edits.Clear();
			}
			if (NewRow.Values.Any(v => v.Length > 0))
			{
				Rows.Add(new RowData { Values = NewRow.ToDictionary(n => n.Key, n => (object)n.Value) });
			}
			NewRow = new Dictionary<string, string>();
			return Result.Success;
		}

		/// <summary>A bound grid reads its rows from the collection again.</summary>
		public Result Refresh(bool rebind)
		{
			if (rebind && Source != null)
			{
				Rows = Source().Cast<object>().Select(item => new RowData
				{
					Values = Columns.ToDictionary(c => c.ColumnID, c =>
					{
						object value = item.GetType().GetProperty(c.Binding ?? c.InternalID).GetValue(item);
						return value is BusinessComponent ? ((BusinessComponent)value).Key : value;
					})
				}).ToList();
				Selected.Clear();
			}
			return Result.Success;
		}

		public Result SetCellData(string key, string columnID, object value)
		{
			RowData row = Rows.FirstOrDefault(r => Converter.ToText(KeyOf(r)) == key);
			if (row == null)
			{
				return Result.NoDataFound;
			}
			row.Values[columnID] = value;
			row.Edits.Remove(columnID);
			return Result.Success;
		}
	}

	/// <summary>
	/// A grid: its columns from the view or added in code, its rows from AddData or from the child collection it is bound to
	/// (Binding = CompListId.Collection). Add, Update and Delete call the named applet methods, or apply the rows to the bound
	/// collection; Open opens the selected row's key in the named applet; Rearrange orders the rows.
	/// </summary>
	[ParseChildren(true, "Columns")]
	public class Grid : Control
	{
		private readonly List<GridColumn> columns = new List<GridColumn>();

		internal GridState State { get; set; }

		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public List<GridColumn> Columns { get { return State != null ? State.Columns : columns; } }
		public string Binding { get; set; }
		public string AddEvent { get; set; }
		public string UpdateEvent { get; set; }
		public string DeleteEvent { get; set; }
		public string OpenApplet { get; set; }
		public bool AllowRearrange { get; set; }

		internal bool CanAdd { get { return AddEvent != null || Binding != null; } }
		internal bool CanUpdate { get { return UpdateEvent != null || Binding != null; } }

		public Result AddData(DataTable data)
		{
			return State.AddData(data, false);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"grid\">");
			Html.RenderMessages(writer, this, id => Columns.Where(c => c.ColumnID == id).Select(c => c.Title).FirstOrDefault() ?? id);
			writer.Write("<table border=\"1\"><tr><th></th>" + (AllowRearrange ? "<th>Order</th>" : ""));
			Columns.ForEach(c => writer.Write("<th>" + HttpUtility.HtmlEncode(c.Title) + "</th>"));
			writer.Write("</tr>");
			for (int i = 0; i < State.Rows.Count; i++)
			{
				GridState.RowData row = State.Rows[i];
				writer.Write("<tr><td><input type=\"checkbox\" name=\"" + ID + "$sel\" value=\"" + i + "\"" + (State.Selected.Contains(i) ? " checked=\"checked\"" : "") + " /></td>");
				if (AllowRearrange)
				{
					writer.Write("<td><input type=\"text\" size=\"2\" name=\"" + ID + "$ord" + i + "\" value=\"" + (i + 1) + "\" /></td>");
				}
				foreach (GridColumn column in Columns)
				{
					object value;
					string edit;
					row.Values.TryGetValue(column.ColumnID, out value);
					string text = row.Edits.TryGetValue(column.ColumnID, out edit) ? edit : column.Text(value);
					writer.Write(CanUpdate && !column.ReadOnly ? "<td><input type=\"text\" name=\"" + ID + "$r" + i + "$" + column.ColumnID + "\" value=\"" + Html.Encode(text) + "\" /></td>"
						: "<td>" + HttpUtility.HtmlEncode(text) + "</td>");
				}
				writer.Write("</tr>");
			}
			if (CanAdd)
			{
				writer.Write("<tr><td>New</td>" + (AllowRearrange ? "<td></td>" : ""));
				foreach (GridColumn column in Columns)
				{
					string text;
					State.NewRow.TryGetValue(column.ColumnID, out text);
					writer.Write(column.ReadOnly ? "<td></td>" : "<td><input type=\"text\" name=\"" + ID + "$new$" + column.ColumnID + "\" value=\"" + Html.Encode(text) + "\" /></td>");
				}
				writer.Write("</tr>");
			}
			writer.Write("</table>");
			foreach (string command in new[] { CanAdd ? "Add" : null, CanUpdate ? "Update" : null, DeleteEvent != null || Binding != null ? "Delete" : null,
				AllowRearrange ? "Rearrange" : null, OpenApplet != null ? "Open" : null }.Where(c => c != null))
			{
				writer.Write("<input type=\"submit\" name=\"" + ID + "$cmd\" value=\"" + command + "\" /> ");
			}
			writer.Write("</div>");
		}
	}
}
