// Stand-in for the Welririx framework (which cannot be had): the page that runs each request for its applet.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Search;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// Runs each request for the applet whose id the URL carries (?applet=N); ?start=Applet&amp;arg=… creates an applet.
	/// First view: the controls are filled from the components they are bound to, then the applet's InitialLoad runs.
	/// Post: the posted values go into the bound components, each grid's GridState is built, the pressed button's applet
	/// method is called; then the page redirects to the view to show next, or renders again.
	/// </summary>
	public class InfoViewerPage : Page
	{
		private AppletHost host;
		private VisualApplet applet;
		private bool redirected;

		public string HeaderTitle { get; set; }

		internal Dictionary<string, string> Messages { get { return applet != null ? applet.Record.Messages : new Dictionary<string, string>(); } }

		private AppletRecord Record { get { return applet.Record; } }

		internal static IEnumerable<Control> Walk(Control root)
		{
			foreach (Control control in root.Controls)
			{
				yield return control;
				foreach (Control child in Walk(control))
				{
					yield return child;
				}
			}
		}

		internal static object ValueOf(Control control)
		{
			IValueControl box = control as IValueControl;
			CheckBox check = control as CheckBox;
			Grid grid = control as Grid;
			return box != null ? box.Value : (check != null ? (object)check.Checked : (grid != null ? grid.State : null));
		}

		internal static void SetValue(Control control, object value)
		{
			if (control is IValueControl)
			{
				((IValueControl)control).Value = value;
			}
			else if (control is CheckBox)
			{
				((CheckBox)control).Checked = Convert.ToBoolean(value);
			}
		}

		private IEnumerable<IValueControl> BoundControls
		{
			get { return applet is SearchApplet ? new IValueControl[0] : Walk(this).OfType<IValueControl>().Where(c => c.Binding != null); }
		}

		private PropertyInfo BoundProperty(string binding, out object component)
		{
			string[] parts = binding.Split('.');
			component = Record.Components.GetById<object>(parts[0]);
			return component == null ? null : component.GetType().GetProperty(parts[1]);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			host = new AppletHost(this);
			if (Request.QueryString["start"] != null)
			{
				ShowResult(null, host.Create(Request.QueryString["start"], 0, null, Request.QueryString.GetValues("arg") ?? new string[0]));
				Go(host.Next);
				return;
			}
			int id;
			if (!int.TryParse(Request.QueryString["applet"], out id))
			{
				return;
			}
			applet = host.Get(id);
			if (applet == null || !host.Url(id).StartsWith(Request.Path + "?", StringComparison.OrdinalIgnoreCase))
			{
				Go(applet == null ? -1 : id);
				return;
			}
			host.Shown = applet;
			if (Record.View.EndsWith(".ascx"))
			{
				Walk(this).OfType<HtmlForm>().First().Controls.Add(LoadView(Record.View, "view"));
			}
			foreach (KeyValuePair<string, string[]> tab in Record.Tabs)
			{
				LoadTab(tab.Key, tab.Value[0], tab.Value[1]);
			}
		}

		private Control LoadView(string url, string id)
		{
			Control view = LoadControl(url);
			view.ID = id;
			return view;
		}

		private TabControl LoadTab(string id, string key, string url)
		{
			TabControl tabs = Walk(this).OfType<TabControl>().FirstOrDefault(t => t.ID == id);
			if (tabs != null)
			{
				tabs.Content.Controls.Clear();
				tabs.Content.Controls.Add(LoadView(url, id + "_" + key));
				tabs.Current = key;
			}
			return tabs;
		}

		internal Result FillTab(string id, string key, string url)
		{
			TabControl tabs = LoadTab(id, key, url);
			if (tabs == null)
			{
				return new Result(0, "There is no tab control " + id + ".");
			}
			AttachGrids(Walk(tabs), true);
			return Result.Success;
		}

		/// <summary>Gives each grid its state as last shown (a new one on a first view), a bound grid its collection.</summary>
		private void AttachGrids(IEnumerable<Control> controls, bool fresh)
		{
			foreach (Grid grid in controls.OfType<Grid>().ToList())
			{
				GridState state = null;
				bool created = fresh || !Record.Grids.TryGetValue(grid.ID, out state);
				Record.Grids[grid.ID] = grid.State = state = created ? new GridState(grid.ID, grid.Columns) : state;
				if (grid.Binding != null)
				{
					object component;
					PropertyInfo property = BoundProperty(grid.Binding, out component);
					state.Source = () => (IBusinessCollection)property.GetValue(component);
					if (created || Request.HttpMethod != "POST")
					{
						state.Refresh(true);
					}
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (applet == null || redirected)
			{
				return;
			}
			bool post = Request.HttpMethod == "POST";
			bool first = !post && Record.NeedsInit;
			AttachGrids(Walk(this), first);
			try
			{
				if (post)
				{
					Post(Request.Form);
				}
				else
				{
					Show(first);
				}
			}
			catch (Exception error)
			{
				applet.Page.AddCommand(new CmdShowMessageBox(error.Message, CmdShowMessageBox.MessageBoxButton.OK));
			}
			if (host.Next != 0 && (host.Next != Record.Id || Record.NeedsInit || !host.Url(Record.Id).StartsWith(Request.Path + "?")))
			{
				Go(host.Next);
			}
		}

		private void Show(bool first)
		{
			foreach (Control control in Walk(this).Where(c => c.ID != null && Record.Values.ContainsKey(c.ID)))
			{
				SetValue(control, Record.Values[control.ID]);
			}
			if (first)
			{
				Record.NeedsInit = false;
				FillBound();
				ShowResult(applet, applet.InitialLoad());
				foreach (TabControl tabs in Walk(this).OfType<TabControl>().Where(t => t.Current == null && t.Tabs.Count > 0).ToList())
				{
					ChooseTab(tabs, tabs.Tabs[0]);
				}
			}
		}

		private void FillBound()
		{
			foreach (IValueControl box in BoundControls)
			{
				object component;
				PropertyInfo property = BoundProperty(box.Binding, out component);
				if (property != null)
				{
					box.Value = property.GetValue(component);
				}
			}
		}

		private void Post(NameValueCollection form)
		{
			Grid commandGrid = null;
			foreach (Grid grid in Walk(this).OfType<Grid>().ToList())
			{
				grid.State.ReadPost(form, grid.CanUpdate, form[grid.ID + "$cmd"]);
				commandGrid = form[grid.ID + "$cmd"] != null ? grid : commandGrid;
			}
			foreach (Control control in Walk(this).ToList())
			{
				IValueControl box = control as IValueControl;
				if (box != null && form[box.Name] != null)
				{
					box.Value = form[box.Name];
				}
				else if (control is CheckBox)
				{
					((CheckBox)control).Checked = form[control.UniqueID] != null;
				}
			}
			foreach (IValueControl box in BoundControls.Where(b => form[b.Name] != null))
			{
				object component;
				PropertyInfo property = BoundProperty(box.Binding, out component);
				if (property != null && property.CanWrite)
				{
					property.SetValue(component, Converter.ChangeType(box.Value, property.PropertyType));
				}
			}
			string answer = form["__msgbox"];
			TabControl tabControl = Walk(this).OfType<TabControl>().FirstOrDefault(t => form.AllKeys.Any(k => k != null && k.StartsWith(t.ID + "$tab$")));
			Button button = Walk(this).OfType<Button>().FirstOrDefault(b => form[b.ID] != null);
			if (answer != null)
			{
				string callback = Record.MessageBoxCallback;
				Record.MessageBoxCallback = null;
				if (callback != null)
				{
					ShowResult(applet, (Result)AppletHost.Call(applet, callback, new object[] { answer }));
				}
			}
			else if (commandGrid != null)
			{
				GridCommand(commandGrid, form[commandGrid.ID + "$cmd"]);
			}
			else if (tabControl != null)
			{
				string key = form.AllKeys.First(k => k != null && k.StartsWith(tabControl.ID + "$tab$")).Substring(tabControl.ID.Length + 5);
				ChooseTab(tabControl, tabControl.Tabs.First(t => t.Key == key));
			}
			else if (button != null)
			{
				Press(button);
			}
		}

		private void Press(Button button)
		{
			InfoViewerApplet viewer = applet as InfoViewerApplet;
			switch (button.Predefined)
			{
				case Button.PredefinedButtons.Close:
					ShowResult(applet, applet.Close());
					break;
				case Button.PredefinedButtons.Next:
					ShowResult(applet, viewer.InfoNextButtonClicked(null, false));
					break;
				case Button.PredefinedButtons.Previous:
					ShowResult(applet, viewer.InfoPreviousButtonClicked(null, false));
					break;
				default:
					applet.VContext.SourceID = button.ID;
					ShowResult(applet, (Result)AppletHost.Call(applet, button.Event, button.Argument == null ? new object[0] : new object[] { button.Argument }));
					break;
			}
		}

		private void ChooseTab(TabControl tabs, Tab tab)
		{
			Result result = Result.Success;
			applet.VContext.SourceID = tabs.ID;
			if (tab.SelectEvent != null)
			{
				result += (Result)AppletHost.Call(applet, tab.SelectEvent, new object[0]);
			}
			if (tab.SwapEvent != null)
			{
				result += (Result)AppletHost.Call(applet, tab.SwapEvent, new object[] { tab.Key });
			}
			ShowResult(applet, result);
		}

		private void GridCommand(Grid grid, string command)
		{
			GridState state = grid.State;
			Result result = Result.Success;
			bool go = false;
			applet.VContext.SourceID = grid.ID;
			switch (command)
			{
				case "Add":
					result = grid.AddEvent != null ? (Result)AppletHost.Call(applet, grid.AddEvent, new object[0]) : applet.BindAddedGridRows(state, out go);
					break;
				case "Update":
					result = grid.UpdateEvent != null ? (Result)AppletHost.Call(applet, grid.UpdateEvent, new object[0]) : applet.BindUpdatedGridRows(state, out go);
					break;
				case "Delete":
					foreach (int index in state.Selected.Where(i => i < state.Rows.Count).OrderByDescending(i => i))
					{
						if (grid.DeleteEvent == null)
						{
							((BusinessCollection)state.Source()).RemoveAt(index);
						}
						state.Rows.RemoveAt(index);
					}
					state.Selected.Clear();
					result = grid.DeleteEvent != null ? (Result)AppletHost.Call(applet, grid.DeleteEvent, new object[0]) : Result.Success;
					break;
				case "Rearrange":
					result = applet.GridRearrangeClosed(state);
					break;
				case "Open":
					if (state.SelectedKey == null)
					{
						Record.Messages[grid.ID] = "Select a row.";
						break;
					}
					result = host.Create(grid.OpenApplet, Record.Id, null, new[] { state.SelectedKey });
					host.Created.InfoKeys = state.Rows.Select(r => state.KeyOf(r)).ToList();
					host.Created.InfoIndex = host.Created.InfoKeys.IndexOf(state.SelectedKey);
					break;
			}
			if (go && result.IsSuccess)
			{
				state.AcceptEdits();
				state.Refresh(true);
			}
			ShowResult(applet, result);
		}

		/// <summary>A failure shows no "saved" notice; one that the applet did not answer with a validation message is shown in an error box.</summary>
		internal void ShowResult(VisualApplet target, Result result)
		{
			if (!result.IsSuccess && target != null)
			{
				target.Record.Commands.RemoveAll(c => c is CmdUpdateRecordSuccess);
			}
			if (!result.IsSuccess && target != null && target.Record.Messages.Count == 0)
			{
				target.Page.AddCommand(new CmdShowMessageBox(string.Join(" ", result.GetFailedResults().Select(r => r.Description)), CmdShowMessageBox.MessageBoxButton.OK));
			}
		}

		/// <summary>Keeps the values of the unbound controls shown and the applets' state.</summary>
		private void Finish()
		{
			if (applet != null && host.Shown == applet)
			{
				foreach (Control control in Walk(this).Where(c => c.ID != null && !(c is Grid) && ValueOf(c) != null && !BoundControls.Contains(c as IValueControl)))
				{
					Record.Values[control.ID] = ValueOf(control);
				}
			}
			host.SaveAll();
		}

		private void Go(int next)
		{
			Finish();
			Response.Redirect(host.Url(next), false);
			Context.ApplicationInstance.CompleteRequest();
			redirected = true;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (applet == null || redirected)
			{
				return;
			}
			FillBound();
			Finish();
			HashSet<string> shown = new HashSet<string>(Walk(this).Where(c => c is IValueControl || c is Grid).Select(c => c.ID));
			StringWriter top = new StringWriter();
			HtmlTextWriter writer = new HtmlTextWriter(top);
			string title = HeaderTitle ?? Record.Title;
			if (title != null)
			{
				writer.Write("<h2>" + System.Web.HttpUtility.HtmlEncode(title) + "</h2>");
			}
			Record.Commands.ForEach(c => c.Render(writer));
			Record.Commands.Clear();
			foreach (KeyValuePair<string, string> message in Record.Messages.Where(m => !shown.Contains(m.Key.Split('!')[0])))
			{
				writer.Write("<p class=\"message\">" + System.Web.HttpUtility.HtmlEncode(message.Value) + "</p>");
			}
			Walk(this).OfType<HtmlForm>().First().Controls.AddAt(0, new LiteralControl(top.ToString()));
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (redirected)
			{
				return;
			}
			base.Render(writer);
			if (applet != null)
			{
				Record.Messages.Clear();
			}
		}
	}
}
