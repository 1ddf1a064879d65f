/*
 * Starts the repository's serve script on two free loopback ports, polls until its Default.aspx
 * answers and, on disposal, signals the whole process group. Browser then drives the running site
 * through a single cookie-keeping HttpClient. Each Open, Menu or Press call records the final URL
 * and HTML of its response. Press rebuilds its post from the last page loaded, so it needs a prior
 * call that loaded a page with a form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace Welririx.AssetManagement.LCA.Tests
{
	/// <summary>The site served by the README's serve command on free ports, for the tests' lifetime.</summary>
	public class Site : IDisposable
	{
		private readonly Process server;

		public string Root { get; private set; }

		public Site()
		{
			string repository = AppDomain.CurrentDomain.BaseDirectory;
			// Climbs from the test binary's folder until one holds the serve script. TrimEnd stops
			// GetDirectoryName from only stripping a trailing slash.
			while (!File.Exists(Path.Combine(repository, "serve")))
			{
				repository = Path.GetDirectoryName(repository.TrimEnd('/'));
			}
			// setsid gives the script its own session, so its process group id equals its pid,
			// which Dispose relies on.
			ProcessStartInfo start = new ProcessStartInfo("setsid", "./serve --no-build") { WorkingDirectory = repository, UseShellExecute = false, RedirectStandardOutput = true };
			int port = FreePort();
			start.EnvironmentVariables["LCA_PORT"] = port.ToString();
			start.EnvironmentVariables["LCA_FASTCGI_PORT"] = FreePort().ToString();
			server = Process.Start(start);
			// Reads the redirected output asynchronously so the pipe keeps being drained.
			server.BeginOutputReadLine();
			Root = "http://127.0.0.1:" + port;
			using (HttpClient client = new HttpClient())
			{
				// Up to 240 tries, 500 ms apart, about two minutes. Refused connections surface
				// from Result as AggregateException, and they count as not started, as do error
				// statuses.
				for (int tries = 0; tries < 240; tries++)
				{
					try
					{
						if (client.GetAsync(Root + "/Default.aspx").Result.IsSuccessStatusCode)
						{
							return;
						}
					}
					catch (AggregateException)
					{
					}
					Thread.Sleep(500);
				}
			}
			throw new TimeoutException("The site did not start.");
		}

		private static int FreePort()
		{
			// Port 0 makes the system pick a free port, which is read back and released.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			// The leading minus after "--" sends TERM to every process in the setsid group, then
			// waits up to ten seconds for the script.
			Process.Start("kill", "-TERM -- -" + server.Id).WaitForExit();
			server.WaitForExit(10000);
		}
	}

	/// <summary>A browser: keeps the session's cookie, follows redirects, posts a page's form with the button pressed.</summary>
	public class Browser
	{
		/// <summary>
		/// The shared CookieContainer keeps the session cookie across requests.
		/// </summary>
		private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(3) };
		private readonly string root;

		public Browser(string root)
		{
			this.root = root;
		}

		public string Url { get; private set; }
		public string Html { get; private set; }

		/// <summary>The page as a user reads it: input values in place, "|" after each cell, a line per row, field or message.</summary>
		public string Text
		{
			get
			{
				// Drops hidden blocks and non-text inputs. For example, "<tr><td>A</td><td><input
				// value="5"></td></tr>" becomes "A | 5 |".
				string text = Regex.Replace(Html, "(?s)<div class=\"aspNetHidden\">.*?</div>|<input type=\"(submit|checkbox|hidden)\"[^>]*>", "");
				text = Regex.Replace(text, "<input[^>]*value=\"([^\"]*)\"[^>]*>", "$1");
				text = Regex.Replace(Regex.Replace(text, "<t[dh]>", " "), "</t[dh]>", " |");
				text = Regex.Replace(text, "</tr>|<br />|</p>|</div>|</legend>|</span>|<span[^>]*>|</h2>|</caption>", "\n");
				text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", ""));
				return string.Join("\n", text.Split('\n').Select(l => Regex.Replace(l, "\\s+", " ").Trim()).Where(l => l.Length > 0));
			}
		}

		private Browser Read(HttpResponseMessage response)
		{
			// The request URI of the response is the address after any redirects, and Press
			// resolves the form action against it.
			Url = response.RequestMessage.RequestUri.ToString();
			Html = response.Content.ReadAsStringAsync().Result;
			return this;
		}

		public Browser Open(string path)
		{
			return Read(client.GetAsync(root + path).Result);
		}

		/// <summary>Follows the menu's link.</summary>
		public Browser Menu(string link)
		{
			Open("/Default.aspx");
			// Loads the home page first so the menu is present, then follows the anchor whose text
			// equals link.
			return Open("/" + WebUtility.HtmlDecode(Regex.Match(Html, "<a href=\"([^\"]*)\">" + link + "</a>").Groups[1].Value));
		}

		/// <summary>Posts the form with the button pressed; each field "name=value" replaces what the page holds, "+name=value" adds to it (a check box ticked), "-name" removes it.</summary>
		public Browser Press(string button, string value, params string[] fields)
		{
			List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
			// Sends what a browser would send: text and hidden inputs, untyped inputs as text, and
			// checked boxes with their value or "on". The first duplicate attribute wins.
			foreach (Match input in Regex.Matches(Html, "<input([^>]*)>"))
			{
				Dictionary<string, string> a = Regex.Matches(input.Groups[1].Value, "([\\w-]+)=\"([^\"]*)\"").Cast<Match>()
					.GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
				string type = a.ContainsKey("type") ? a["type"] : "text";
				if (a.ContainsKey("name") && (type == "text" || type == "hidden" || (type == "checkbox" && a.ContainsKey("checked"))))
				{
					form.Add(new KeyValuePair<string, string>(a["name"], a.ContainsKey("value") ? a["value"] : "on"));
				}
			}
			foreach (Match select in Regex.Matches(Html, "(?s)<select name=\"([^\"]*)\"[^>]*>(.*?)</select>"))
			{
				// Uses the selected option's text, else the first option's. Only tags written
				// exactly "<option>" or "<option selected="selected">" match.
				Match option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\">([^<]*)<");
				form.Add(new KeyValuePair<string, string>(select.Groups[1].Value, (option.Success ? option : Regex.Match(select.Groups[2].Value, "<option>([^<]*)<")).Groups[1].Value));
			}
			foreach (string field in fields)
			{
				// "Qty=3" replaces every Qty entry, "+Tick=on" appends one, and "-Qty" only
				// removes.
				string[] parts = field.TrimStart('+', '-').Split(new[] { '=' }, 2);
				if (field[0] != '+')
				{
					form.RemoveAll(f => f.Key == parts[0]);
				}
				if (field[0] != '-')
				{
					form.Add(new KeyValuePair<string, string>(parts[0], parts[1]));
				}
			}
			form.Add(new KeyValuePair<string, string>(button, value));
			Uri action = new Uri(new Uri(Url), WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value));
			return Read(client.PostAsync(action, new FormUrlEncodedContent(form)).Result);
		}
	}
}
