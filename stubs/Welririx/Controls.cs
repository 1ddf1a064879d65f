// Stand-in for the Welririx framework (which cannot be had): server controls that render plain HTML forms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A control whose value the page reads from the post and keeps; Binding names CompListId.Field (on a search page, a CommonID).</summary>
	internal interface IValueControl
	{
		string ID { get; }
		string Name { get; }
		string Binding { get; }
		object Value { get; set; }
	}

	internal static class Html
	{
		public static string Encode(object value)
		{
			return HttpUtility.HtmlAttributeEncode(Convert.ToString(value));
		}

		/// <summary>The validation messages set for the control (or for one of a grid's columns, as "grid!column").</summary>
		public static void RenderMessages(HtmlTextWriter writer, Control control, Func<string, string> columnTitle)
		{
			InfoViewerPage page = control.Page as InfoViewerPage;
			if (page == null)
			{
				return;
			}
			foreach (KeyValuePair<string, string> message in page.Messages.Where(m => m.Key.Split('!')[0] == control.ID))
			{
				string column = message.Key.Contains("!") ? columnTitle(message.Key.Split('!')[1]) + ": " : "";
				writer.Write("<span class=\"message\">" + HttpUtility.HtmlEncode(column + message.Value) + "</span>");
			}
		}
	}

	public class EditBox : Control, IValueControl
	{
		private string text;

		public string Text { get { return text ?? ""; } set { text = value; } }
		public object Value { get { return Text; } set { Text = Converter.ToText(value); } }
		public string Binding { get; set; }
		public string Label { get; set; }
		public bool Required { get; set; }
		public bool ReadOnly { get; set; }
		public string Name { get; private set; }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Name = ID;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<label>" + Html.Encode(Label) + " <input type=\"text\" name=\"" + Name + "\" value=\"" + Html.Encode(Text) + "\""
				+ (ReadOnly ? " readonly=\"readonly\"" : "") + " /></label> ");
			Html.RenderMessages(writer, this, c => c);
			writer.Write("<br />");
		}
	}

	public class DropDownBox : Control, IValueControl
	{
		public string Items { get; set; }
		public string Text { get; set; }
		public object Value { get { return Text ?? Items.Split(',')[0]; } set { Text = Converter.ToText(value); } }
		public string Binding { get; set; }
		public string Label { get; set; }
		public bool Enabled { get; set; }
		public string Name { get; private set; }

		public DropDownBox()
		{
			Enabled = true;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Name = ID;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<label>" + Html.Encode(Label) + " <select name=\"" + Name + "\"" + (Enabled ? "" : " disabled=\"disabled\"") + ">");
			foreach (string item in Items.Split(','))
			{
				writer.Write("<option" + (item == (string)Value ? " selected=\"selected\"" : "") + ">" + Html.Encode(item) + "</option>");
			}
			writer.Write("</select></label><br />");
		}
	}

	public class Button : Control
	{
		public enum PredefinedButtons
		{
			None,
			Close,
			Next,
			Previous,
			Preferences
		}

		public string Text { get; set; }
		/// <summary>The applet method the button calls.</summary>
		public string Event { get; set; }
		public string Argument { get; set; }
		public PredefinedButtons Predefined { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<input type=\"submit\" name=\"" + ID + "\" value=\"" + Html.Encode(Text ?? Predefined.ToString()) + "\" /> ");
		}
	}

	public class NavigationBar : Control
	{
		public class ButtonList
		{
			private readonly NavigationBar bar;

			internal ButtonList(NavigationBar bar)
			{
				this.bar = bar;
			}

			public int FindButton(Button.PredefinedButtons button)
			{
				return bar.Controls.OfType<Button>().ToList().FindIndex(b => b.Predefined == button);
			}

			public void RemoveAt(int index)
			{
				bar.Controls.Remove(bar.Controls.OfType<Button>().ElementAt(index));
			}
		}

		public ButtonList Items { get { return new ButtonList(this); } }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"navbar\">");
			RenderChildren(writer);
			writer.Write("</div>");
		}
	}

	public class GroupArea : Control
	{
		public string Title { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<fieldset><legend>" + Html.Encode(Title) + "</legend>");
			RenderChildren(writer);
			writer.Write("</fieldset>");
		}
	}

	/// <summary>The layout of a search page: the grid inside it is the search grid.</summary>
	public class SearchGridLayout : Control
	{
		internal Grid Grid { get { return InfoViewerPage.Walk(this).OfType<Grid>().FirstOrDefault(); } }
	}

	public class Tab
	{
		public string Key { get; set; }
		public string Title { get; set; }
		/// <summary>The applet method that fills the tab; it gets the tab's key.</summary>
		public string SwapEvent { get; set; }
		public string SelectEvent { get; set; }
	}

	/// <summary>Tabs whose content an applet fills with FillTab when one is chosen.</summary>
	[ParseChildren(true, "Tabs")]
	public class TabControl : Control
	{
		private readonly List<Tab> tabs = new List<Tab>();
		internal PlaceHolder Content { get; private set; }
		internal string Current { get; set; }

		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public List<Tab> Tabs { get { return tabs; } }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Controls.Add(Content = new PlaceHolder());
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"tabs\">");
			foreach (Tab tab in tabs)
			{
				writer.Write(tab.Key == Current ? "<strong>" + Html.Encode(tab.Title) + "</strong> "
					: "<input type=\"submit\" name=\"" + ID + "$tab$" + tab.Key + "\" value=\"" + Html.Encode(tab.Title) + "\" /> ");
			}
			writer.Write("<div class=\"tab\">");
			RenderChildren(writer);
			writer.Write("</div></div>");
		}
	}

	/// <summary>What an applet asks its page to show.</summary>
	public abstract class PageCommand
	{
		internal abstract void Render(HtmlTextWriter writer);
	}

	public class CmdUpdateRecordSuccess : PageCommand
	{
		internal override void Render(HtmlTextWriter writer)
		{
			writer.Write("<p class=\"message\">The record was saved.</p>");
		}
	}

	/// <summary>Selects a tab of a tab pane; a plain page has no tab panes, so it shows nothing.</summary>
	public class CmdSetCurrentTab : PageCommand
	{
		public CmdSetCurrentTab(string paneID, string tab)
		{
			PaneID = paneID;
			TabName = tab;
		}

		public string PaneID { get; private set; }
		public string TabName { get; private set; }

		internal override void Render(HtmlTextWriter writer)
		{
		}
	}

	public class CmdShowMessageBox : PageCommand
	{
		public enum MessageBoxButton
		{
			OK,
			YesNo
		}

		private readonly string message;
		private readonly MessageBoxButton buttons;

		public CmdShowMessageBox(string message, MessageBoxButton buttons)
		{
			this.message = message;
			this.buttons = buttons;
		}

		internal override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div class=\"messagebox\"><p>" + HttpUtility.HtmlEncode(message) + "</p>");
			foreach (string answer in buttons == MessageBoxButton.YesNo ? new[] { "Yes", "No" } : new[] { "OK" })
			{
				writer.Write("<input type=\"submit\" name=\"__msgbox\" value=\"" + answer + "\" /> ");
			}
			writer.Write("</div>");
		}
	}
}
