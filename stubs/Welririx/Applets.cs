// Stand-in for the Welririx framework (which cannot be had): the applets behind the pages, the host that creates them and
// keeps their state in the ASP.NET session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
	public delegate Result EventDelegate(params object[] parameters);
}

namespace Welririx.UI.Web
{
	public enum PageValidationMode
	{
		All,
		One,
		Partial
	}

	public class VisualContext
	{
		/// <summary>The ID of the control that raised the event being handled.</summary>
		public string SourceID { get; internal set; }
	}

	/// <summary>What an applet knows of its page: the view shown and the commands for it.</summary>
	public class AppletPage
	{
		private readonly AppletRecord record;

		internal AppletPage(AppletRecord record)
		{
			this.record = record;
		}

		public string ViewPage { get { return record.View ?? ""; } }

		public Result AddCommand(PageCommand command)
		{
			record.Commands.Add(command);
			return Result.Success;
		}
	}

	/// <summary>An applet's life between requests, kept in the session.</summary>
	internal class AppletRecord
	{
		public int Id;
		public string TypeName;
		public int Opener;
		public string Callback;
		public readonly Dictionary<string, object> State = new Dictionary<string, object>();
		public readonly CompList Components = new CompList();
		public readonly List<string> Views = new List<string>();
		public bool NeedsInit;
		public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		public readonly Dictionary<string, GridState> Grids = new Dictionary<string, GridState>();
		public readonly Dictionary<string, string[]> Tabs = new Dictionary<string, string[]>();
		public readonly List<PageCommand> Commands = new List<PageCommand>();
		public readonly Dictionary<string, string> Messages = new Dictionary<string, string>();
		public string MessageBoxCallback;
		public string Title;
		public string InfoComponent;
		public List<object> InfoKeys;
		public int InfoIndex;
		public PageValidationMode ValidationMode;
		public bool IsClean;
		public bool SearchOnLoad;

		public string View { get { return Views.LastOrDefault(); } }
	}

	/// <summary>Creates, loads and closes the applets of one request, and knows which one to show next.</summary>
	internal class AppletHost
	{
		private readonly Dictionary<int, VisualApplet> live = new Dictionary<int, VisualApplet>();

		public InfoViewerPage Page;
		public VisualApplet Shown;
		public AppletRecord Created;
		/// <summary>The applet to show after this request: 0 none, -1 the menu.</summary>
		public int Next;

		public static AppletHost Current { get { return (AppletHost)HttpContext.Current.Items["Welririx.AppletHost"]; } }

		public AppletHost(InfoViewerPage page)
		{
			Page = page;
			HttpContext.Current.Items["Welririx.AppletHost"] = this;
		}

		private static string SessionKey(int id)
		{
			return "Welririx.Applet." + id;
		}

		public static string PagePath { get { return HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/'); } }

		public string Url(int id)
		{
			AppletRecord record = id > 0 ? (AppletRecord)HttpContext.Current.Session[SessionKey(id)] : null;
			if (record == null || record.View == null)
			{
				return PagePath + "/Default.aspx";
			}
			return (record.View.EndsWith(".ascx") ? PagePath + "/Default.aspx" : record.View) + "?applet=" + id;
		}

		public VisualApplet Get(int id)
		{
			VisualApplet applet;
			if (!live.TryGetValue(id, out applet))
			{
				AppletRecord record = (AppletRecord)HttpContext.Current.Session[SessionKey(id)];
				if (record == null)
				{
					return null;
				}
				live[id] = applet = (VisualApplet)Activator.CreateInstance(Types.Find(record.TypeName));
				applet.Attach(record, this);
				Page.ShowResult(applet, applet.RetrieveStateSettings());
			}
			return applet;
		}

		/// <summary>Creates an applet, sets its defaults and calls the InitView that takes the arguments given.</summary>
		public Result Create(string typeName, int opener, string callback, object[] args)
		{
			int id = (int)(HttpContext.Current.Session["Welririx.LastApplet"] ?? 0) + 1;
			HttpContext.Current.Session["Welririx.LastApplet"] = id;
			AppletRecord record = Created = new AppletRecord { Id = id, TypeName = typeName, Opener = opener, Callback = callback };
			HttpContext.Current.Session[SessionKey(id)] = record;
			VisualApplet applet = (VisualApplet)Activator.CreateInstance(Types.Find(typeName));
			applet.Attach(record, this);
			live[id] = applet;
			Result result = applet.SetDefaultValues();
			result += (Result)Call(applet, "InitView", args);
			return result;
		}

		/// <summary>Closes an applet; its opener gets the values through the callback it named, and is shown next.</summary>
		public Result Close(VisualApplet applet, object[] values)
		{
			applet.CleanUpStateSettings();
			HttpContext.Current.Session.Remove(SessionKey(applet.Record.Id));
			live.Remove(applet.Record.Id);
			VisualApplet opener = Get(applet.Record.Opener);
			Next = opener == null ? -1 : opener.Record.Id;
			if (opener != null && values != null && applet.Record.Callback != null)
			{
				Page.ShowResult(opener, (Result)Call(opener, applet.Record.Callback, values));
			}
			return Result.Success;
		}

		public void SaveAll()
		{
			foreach (VisualApplet applet in live.Values)
			{
				applet.SaveStateSettings();
			}
		}

		/// <summary>Calls a public method by name with the arguments given, the overload chosen by their count (or one params array).</summary>
		public static object Call(object target, string name, object[] args)
		{
			args = args ?? new object[0];
			foreach (MethodInfo method in target.GetType().GetMethods().Where(m => m.Name == name))
			{
				ParameterInfo[] parameters = method.GetParameters();
				object[] actual;
				if (parameters.Length == 1 && parameters[0].IsDefined(typeof(ParamArrayAttribute)))
				{
					actual = new object[] { args };
				}
				else if (parameters.Length == args.Length)
				{
					try
					{
						actual = parameters.Select((p, i) => Converter.ChangeType(args[i], p.ParameterType)).ToArray();
					}
					catch (FormatException)
					{
						continue;
					}
				}
				else
				{
					continue;
				}
				try
				{
					return method.Invoke(target, actual);
				}
				catch (TargetInvocationException error)
				{
					throw error.InnerException;
				}
			}
			throw new MissingMethodException(target.GetType().Name, name);
		}
	}

	internal static class LocalStrings
	{
		private static readonly Dictionary<Assembly, Dictionary<string, string>> strings = new Dictionary<Assembly, Dictionary<string, string>>();

		/// <summary>The string under the key in the assembly's LocalStrings.txt (Key=Text lines); the key when there is none.</summary>
		public static string Get(Assembly assembly, string key)
		{
			Dictionary<string, string> table;
			lock (strings)
			{
				if (!strings.TryGetValue(assembly, out table))
				{
					table = new Dictionary<string, string>();
					Stream stream = assembly.GetManifestResourceStream("LocalStrings.txt");
					if (stream != null)
					{
						foreach (string line in new StreamReader(stream).ReadToEnd().Split('\n').Where(l => l.Contains("=")))
						{
							table[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
						}
					}
					strings[assembly] = table;
				}
			}
			string text;
			return table.TryGetValue(key, out text) ? text : key;
		}
	}

	/// <summary>An applet: the logic behind a page, with its components, its state and its views.</summary>
	public abstract class VisualApplet
	{
		private readonly VisualContext context = new VisualContext();
		private AppletHost host;

		internal AppletRecord Record { get; private set; }

		internal void Attach(AppletRecord record, AppletHost host)
		{
			Record = record;
			this.host = host;
		}

		internal bool IsShown { get { return host.Shown == this; } }

		protected virtual string PageUrl { get { return null; } }
		protected string PagePath { get { return AppletHost.PagePath; } }
		protected CompList CompList { get { return Record.Components; } }
		public AppletPage Page { get { return new AppletPage(Record); } }
		protected internal VisualContext VContext { get { return context; } }
		protected PageValidationMode PageValidationMode { get { return Record.ValidationMode; } set { Record.ValidationMode = value; } }
		protected bool IsClean { get { return Record.IsClean; } set { Record.IsClean = value; } }

		protected internal virtual void SaveStateSettings()
		{
		}

		protected internal virtual Result RetrieveStateSettings()
		{
			return Result.Success;
		}

		protected internal virtual void CleanUpStateSettings()
		{
		}

		protected internal virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		protected internal virtual Result InitialLoad()
		{
			return Result.Success;
		}

		public virtual Result InitView()
		{
			return SetViewPage(PageUrl);
		}

		protected void SaveStateValue(string key, object value)
		{
			Record.State[key] = value;
		}

		protected T GetStateValue<T>(string key)
		{
			object value;
			return Record.State.TryGetValue(key, out value) && value is T ? (T)value : default(T);
		}

		protected void ClearStateValue(string key)
		{
			Record.State.Remove(key);
		}

		protected T NewComponent<T>()
		{
			return (T)Activator.CreateInstance(Types.ClassOf(typeof(T)));
		}

		protected object NewComponent(string typeName)
		{
			return Activator.CreateInstance(Types.Find(typeName));
		}

		protected string LoadLocalString(string key)
		{
			return LocalStrings.Get(GetType().Assembly, key);
		}

		#region views

		protected Result SetViewPage(string url)
		{
			if (Record.Views.Count == 0)
			{
				Record.Views.Add(url);
			}
			Record.Views[Record.Views.Count - 1] = url;
			Record.NeedsInit = true;
			host.Next = Record.Id;
			return Result.Success;
		}

		protected Result OpenWindow(string url, int width, int height)
		{
			return SetViewPage(url);
		}

		protected Result OpenModalWindow(string url, int width, int height, string title)
		{
			Record.Views.Add(url);
			Record.Title = title;
			return SetViewPage(url);
		}

		/// <summary>Closes the modal view and calls the applet's method with the arguments.</summary>
		protected Result CloseModalView(string method, params object[] args)
		{
			Result result = CloseModalView(false);
			if (method != null)
			{
				result += (Result)AppletHost.Call(this, method, args);
			}
			return result;
		}

		/// <summary>Closes the modal view; when it was the applet's last, closes the applet and, when ok, hands the values to its opener's callback.</summary>
		protected Result CloseModalView(bool ok, params object[] values)
		{
			Record.Views.RemoveAt(Record.Views.Count - 1);
			Record.Title = null;
			if (Record.Views.Count == 0)
			{
				return host.Close(this, ok ? values : null);
			}
			host.Next = Record.Id;
			return Result.Success;
		}

		internal Result Close()
		{
			return Record.Views.Count > 1 ? CloseModalView(false) : host.Close(this, null);
		}

		protected Result SetViewTabTitle(string title)
		{
			Record.Title = title;
			return Result.Success;
		}

		protected Result CallChildApplet(string typeName, EventDelegate callback, params object[] args)
		{
			return host.Create(typeName, Record.Id, callback == null ? null : callback.Method.Name, args);
		}

		protected Result OpenApplet(string typeName, params object[] args)
		{
			return host.Create(typeName, Record.Id, null, args);
		}

		/// <summary>Lists the components of a type in a search window; the grid state of the row chosen goes to the callback.</summary>
		protected Result OpenGenericSearchWindow(EventDelegate callback, bool modal, bool multiSelect, string typeName, string keyCommonID)
		{
			return CallChildApplet(typeof(Welririx.Search.GenericSearchApplet).FullName, callback, typeName, keyCommonID, modal, multiSelect);
		}

		protected Result FillTab(string sourceID, string key, string url)
		{
			Record.Tabs[sourceID] = new[] { key, url };
			return host.Page.FillTab(sourceID, key, url);
		}

		#endregion

		#region messages

		protected Result OpenMessageBox(string message)
		{
			return OpenMessageBox(message, null, CmdShowMessageBox.MessageBoxButton.OK);
		}

		protected Result OpenMessageBox(string message, EventDelegate callback, CmdShowMessageBox.MessageBoxButton buttons)
		{
			Record.MessageBoxCallback = callback == null ? null : callback.Method.Name;
			return Page.AddCommand(new CmdShowMessageBox(message, buttons));
		}

		protected Result OpenErrorBox(Exception error)
		{
			return OpenMessageBox(error.Message);
		}

		/// <summary>Shows the message beside the control, or beside a grid's column ("grid!column"); at the top when there is no such control.</summary>
		protected Result SetValidationMessage(string control, string message)
		{
			Record.Messages[control] = message;
			return Result.Success;
		}

		#endregion

		#region controls

		protected T FindControl<T>(string id) where T : Control
		{
			return IsShown ? InfoViewerPage.Walk(host.Page).OfType<T>().FirstOrDefault(c => c.ID == id) : null;
		}

		private Control ControlContaining(string name)
		{
			return IsShown ? InfoViewerPage.Walk(host.Page).FirstOrDefault(c => c.ID != null && c.ID.Contains(name) && InfoViewerPage.ValueOf(c) != null) : null;
		}

		/// <summary>The value of the first control whose ID contains the name: its text, a check box's bool, a grid's GridState.</summary>
		protected object GetControlValueContaining(string name)
		{
			Control control = ControlContaining(name);
			if (control != null)
			{
				return InfoViewerPage.ValueOf(control);
			}
			string grid = Record.Grids.Keys.FirstOrDefault(k => k.Contains(name));
			string value = Record.Values.Keys.FirstOrDefault(k => k.Contains(name));
			return grid != null ? Record.Grids[grid] : (value != null ? Record.Values[value] : null);
		}

		protected T GetControlValueContaining<T>(string name)
		{
			object value = GetControlValueContaining(name);
			return value is T || value == null ? (T)value : (T)Converter.ChangeType(value, typeof(T));
		}

		protected Result SetControlValueContaining(string name, object value)
		{
			Control control = ControlContaining(name);
			if (control != null)
			{
				InfoViewerPage.SetValue(control, value);
			}
			Record.Values[control != null ? control.ID : Record.Values.Keys.FirstOrDefault(k => k.Contains(name)) ?? name] = value;
			return Result.Success;
		}

		protected string GetDecoratedName(string name)
		{
			Control control = ControlContaining(name);
			return control != null ? control.ID : name;
		}

		/// <summary>Checks that every required edit box of the page has a value; in PageValidationMode.One it stops at the first.</summary>
		protected bool ValidatePageControls()
		{
			bool valid = true;
			foreach (EditBox box in IsShown ? InfoViewerPage.Walk(host.Page).OfType<EditBox>().Where(b => b.Required && b.Text.Trim().Length == 0) : new EditBox[0])
			{
				if (valid || PageValidationMode != PageValidationMode.One)
				{
					SetValidationMessage(box.ID, "A value is required.");
				}
				valid = false;
			}
			return valid;
		}

		/// <summary>Child applets check their own pages when those post; none is shown inside this applet's page.</summary>
		protected Result ValidateChildApplets()
		{
			return Result.Success;
		}

		#endregion

		#region grids

		/// <summary>Adds a child to the bound collection for each added row, its fields from the cells.</summary>
		protected internal virtual Result BindAddedGridRows(GridState grid, out bool bContinue)
		{
			foreach (GridState.GridRow row in grid.AddedRows)
			{
				SetFields(grid, grid.Source().NewChild(), row);
			}
			bContinue = true;
			return Result.Success;
		}

		/// <summary>Copies each updated row's cells into the bound collection's child at that row.</summary>
		protected internal virtual Result BindUpdatedGridRows(GridState grid, out bool bContinue)
		{
			for (int i = 0; i < grid.Rows.Count; i++)
			{
				if (grid.Rows[i].Edits.Count > 0)
				{
					SetFields(grid, ((BusinessCollection)grid.Source()).Items[i], new GridState.GridRow(grid, grid.Rows[i]));
				}
			}
			bContinue = true;
			return Result.Success;
		}

		private static void SetFields(GridState grid, object item, GridState.GridRow row)
		{
			foreach (GridColumn column in grid.Columns.Where(c => !c.ReadOnly))
			{
				PropertyInfo property = item.GetType().GetProperty(column.Binding ?? column.InternalID);
				property.SetValue(item, Converter.ChangeType(row.Cells[column.ColumnID].Value, property.PropertyType));
			}
		}

		public virtual Result GridRearrangeClosed(params object[] args)
		{
			return Result.Success;
		}

		#endregion
	}

	/// <summary>An applet that another opens with CallChildApplet.</summary>
	public abstract class ChildVisualApplet : VisualApplet
	{
	}

	/// <summary>An applet showing one component, with Next and Previous over the rows of the grid it was opened from.</summary>
	public abstract class InfoViewerApplet : VisualApplet
	{
		protected Result InitInfoViewer(object key, string componentID)
		{
			Record.InfoComponent = componentID;
			if (Record.InfoKeys == null || !Record.InfoKeys.Contains(key))
			{
				Record.InfoKeys = new List<object> { key };
			}
			Record.InfoIndex = Record.InfoKeys.IndexOf(key);
			return Result.Success;
		}

		public virtual Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			return Move(1);
		}

		public virtual Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			return Move(-1);
		}

		private Result Move(int step)
		{
			int index = Record.InfoIndex + step;
			if (Record.InfoKeys == null || index < 0 || index >= Record.InfoKeys.Count)
			{
				return Result.NoDataFound;
			}
			Record.InfoIndex = index;
			BusinessComponent component = CompList.GetById<BusinessComponent>(Record.InfoComponent);
			component.Clear();
			component.Key = Converter.CastToInt(Record.InfoKeys[index]);
			return component.LoadByKey();
		}
	}
}
