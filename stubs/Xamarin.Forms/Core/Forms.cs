// Stand-in for the Xamarin.Forms platform (Forms.Init / LoadApplication of a phone head): main loop, clock, alerts, renderer calls and the screen as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public static partial class Forms
	{
		class MainContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => Forms.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
			public override SynchronizationContext CreateCopy() => this;
		}

		class Timer { public DateTime Due; public TimeSpan Interval; public Func<bool> Callback; }

		public partial class Alert
		{
			internal readonly TaskCompletionSource<string> Result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
			public string Title { get; internal set; }
			public string Message { get; internal set; }
			public IReadOnlyList<string> Buttons { get; internal set; }
		}

		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Alert> alerts = new List<Alert>();
		static Thread loop;
		static TimeSpan offset;
		static int lastActivity;
		static volatile bool running;

		public static string DataFolder { get; set; } = Environment.GetEnvironmentVariable("APP_DATA") ?? Path.GetFullPath("appdata");
		public static List<string> OpenedUris { get; } = new List<string>();
		/// <summary>
		/// Timers here fall due by this clock; FireTimers and AdvanceClock push it ahead through
		/// offset, so a timer's delay can pass without real waiting, which a device's timers never
		/// do.
		/// </summary>
		internal static DateTime Now => DateTime.Now + offset;
		/// <summary>
		/// Fixed size in this stub; on a device it comes from the display.
		/// </summary>
		internal const double ScreenWidth = 360, ScreenHeight = 640;

		/// <summary>
		/// Unlike the platform's Forms.Init, which takes the activity and sets up rendering, this
		/// one takes nothing and starts a background thread as the main loop, returning at once if
		/// one already runs.
		/// </summary>
		public static void Init()
		{
			lock (queue)
			{
				if (loop != null) return;
				ThreadPool.SetMinThreads(32, 32); // work the app queues starts at once, as on a phone, even where a test runner holds pool threads
				DiagnosticListener.AllListeners.Subscribe(new HttpRequests());
				loop = new Thread(Run) { IsBackground = true, Name = "main" };
				loop.Start();
			}
		}

		static void Run()
		{
			SynchronizationContext.SetSynchronizationContext(new MainContext());
			while (true)
			{
				FireTimers(Now);
				DateTime? next;
				lock (timers) next = timers.Count == 0 ? (DateTime?)null : timers.Min(t => t.Due);
				var wait = next == null ? Timeout.Infinite : (int)Math.Max(0, Math.Min(int.MaxValue, (next.Value - Now).TotalMilliseconds + 1));
				if (queue.TryTake(out var action, wait)) RunOne(action);
			}
		}

		static void RunOne(Action action)
		{
			var outer = running;
			running = true;
			try { action(); }
			catch (Exception e) { Console.Error.WriteLine("error: " + e); }
			running = outer;
			lastActivity = Environment.TickCount;
		}

		internal static void Post(Action action) { lastActivity = Environment.TickCount; queue.Add(action); }

		public static void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

		public static T Invoke<T>(Func<T> f)
		{
			if (Thread.CurrentThread == loop) return f();
			T result = default;
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() => { try { result = f(); } catch (Exception e) { error = e; } finally { done.Set(); } });
				done.Wait();
			}
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}

		/// <summary>
		/// The platform's LoadApplication takes an Application; this one takes a factory, builds
		/// the application on the main loop and sends the start itself.
		/// </summary>
		public static void LoadApplication(Func<Application> create)
		{
			Init();
			Invoke(() => create().SendStart());
		}

		public static bool WaitUntil(Func<bool> condition, int timeoutMs = 20000)
		{
			var end = Environment.TickCount + timeoutMs;
			while (!Invoke(condition))
			{
				if (Environment.TickCount - end > 0) return false;
				Thread.Sleep(20);
			}
			return true;
		}

		// Waits until the main loop and the thread pool have been idle for quietMs (the app has done what a command started);
		// a delay the app awaits (Task.Delay) is no work it can see, so only such delays shorter than quietMs are waited for.
		public static bool Settle(int quietMs = 500, int timeoutMs = 20000)
		{
			var start = Environment.TickCount;
			var quietSince = Environment.TickCount;
			var least = console ? 0 : int.MaxValue; // pool threads that a test runner keeps busy are no work of the app's
			while (Environment.TickCount - start < timeoutMs)
			{
				var working = PoolWorkers();
				if (working < least) { least = working; quietSince = Environment.TickCount; }
				var busy = working > least || queue.Count > 0 || running || HttpRequests.InFlight > 0;
				if (busy) quietSince = Environment.TickCount;
				else if (Environment.TickCount - Math.Max(quietSince, lastActivity) >= quietMs) return true;
				Thread.Sleep(25);
			}
			return false;
		}

		static bool console;
		const int ConsoleQuietMs = 1000; // longer than the app's longest own delay (Standings waits 500 ms before it fills its list)

		// The app's HTTP requests still waiting for their answer are work of the app's too.
		class HttpRequests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
		{
			public static int InFlight;
			public void OnNext(DiagnosticListener listener) { if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this); }
			public void OnNext(KeyValuePair<string, object> e)
			{
				if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref InFlight);
				else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref InFlight);
			}
			public void OnCompleted() { }
			public void OnError(Exception error) { }
		}

		static int PoolWorkers()
		{
			ThreadPool.GetMaxThreads(out var max, out _);
			ThreadPool.GetAvailableThreads(out var available, out _);
			return max - available - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
		}

		internal static void AddTimer(TimeSpan interval, Func<bool> callback)
		{
			lock (timers) timers.Add(new Timer { Due = Now + interval, Interval = interval, Callback = callback });
			Post(() => { });
		}

		static void FireTimers(DateTime until)
		{
			while (true)
			{
				Timer t;
				lock (timers) t = timers.Where(x => x.Due <= until).OrderBy(x => x.Due).FirstOrDefault();
				if (t == null) return;
				if (t.Due > Now) offset += t.Due - Now;
				var again = false;
				RunOne(() => again = t.Callback());
				lock (timers) { if (again) t.Due = Now + (t.Interval > TimeSpan.Zero ? t.Interval : TimeSpan.FromMilliseconds(1)); else timers.Remove(t); }
				while (queue.TryTake(out var action)) RunOne(action);
			}
		}

		public static void AdvanceClock(TimeSpan by) => Invoke(() =>
		{
			var target = Now + by;
			FireTimers(target);
			if (target > Now) offset += target - Now;
		});

		/// <summary>
		/// No native dialog is shown here: the task stays incomplete until Answer picks a button,
		/// and alerts wait in order with the first one pending.
		/// </summary>
		internal static Task<string> ShowAlert(string title, string message, params string[] buttons)
		{
			var a = new Alert { Title = title, Message = message, Buttons = buttons };
			lock (alerts) alerts.Add(a);
			return a.Result.Task;
		}

		public static Alert PendingAlert { get { lock (alerts) return alerts.FirstOrDefault(); } }

		public static void Answer(string button) => Invoke(() =>
		{
			var a = PendingAlert ?? throw new InvalidOperationException("no alert is open");
			var chosen = a.Buttons.FirstOrDefault(b => string.Equals(b, button.Trim(), StringComparison.OrdinalIgnoreCase))
				?? throw new ArgumentException($"the alert has no button '{button}'");
			lock (alerts) alerts.Remove(a);
			a.Result.SetResult(chosen);
		});

		/// <summary>
		/// Absent from Xamarin.Forms: the shown page gets its disappearing call, then the
		/// application, alerts, timers, opened URIs and MessagingCenter are dropped so the next
		/// LoadApplication starts clean.
		/// </summary>
		public static void Reset() => Invoke(() =>
		{
			Application.Current?.MainPage?.SendDisappearing();
			Application.Current = null;
			lock (alerts) alerts.Clear();
			lock (timers) timers.Clear();
			OpenedUris.Clear();
			MessagingCenter.Clear();
		});

		/// <summary>
		/// Xamarin.Forms has no such method: a line names an action on the shown page, and while an
		/// alert is open the whole line is taken as the button to answer.
		/// </summary>
		public static void Command(string line)
		{
			if (PendingAlert != null) { Answer(line); return; }
			var parts = line.Trim().Split(new[] { ' ' }, 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			Invoke(() =>
			{
				switch (parts[0])
				{
					case "tap": Tap(arg); break;
					case "back":
						if (Application.Current?.MainPage?.SendBackButtonPressed() != true) throw new InvalidOperationException("nothing to go back to");
						break;
					case "pick":
						var picker = Shown().OfType<Picker>().FirstOrDefault(p => p.Items.Contains(arg)) ?? throw new ArgumentException($"no picker has '{arg}'");
						picker.SelectedIndex = picker.Items.IndexOf(arg);
						break;
					case "type":
						var nt = arg.Split(new[] { ' ' }, 2);
						var entry = Shown().OfType<Entry>().FirstOrDefault(e => e.StyleId == nt[0] || e.Placeholder == nt[0]) ?? throw new ArgumentException($"no entry '{nt[0]}'");
						entry.Text = nt.Length > 1 ? new string(nt[1].Take(entry.MaxLength).ToArray()) : "";
						break;
					case "longpress": LongPress(arg); break;
					default: throw new ArgumentException("commands: tap TEXT, back, pick TEXT, type NAME TEXT, longpress TEXT, quit");
				}
			});
		}

		static void Tap(string text)
		{
			foreach (var e in Matches(text))
				for (var t = e; t != null; t = t.Parent)
				{
					if (t is Page page)
					{
						if (t != e || !(page.Parent is Page owner) || owner.Tabs?.Contains(page) != true) break;
						owner.SelectTab(page);
						return;
					}
					if (t is ToolbarItem item) { item.Activate(); return; }
					if (t is Cell cell && cell.Parent is ListView lv) { lv.TapRow(cell); return; }
					if (t is VisualElement ve && (!ve.IsEnabled || ve.InputTransparent)) continue;
					if (t is Button b) { b.SendClicked(); return; }
					var taps = (t as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
					if (taps?.Count > 0) { taps.ForEach(r => r.SendTapped((View)t)); return; }
					if (t is View v && v.Tap(text)) return;
				}
			throw new ArgumentException($"nothing to tap at '{text}'");
		}

		static void LongPress(string text)
		{
			foreach (var e in Matches(text))
				for (var t = e; t != null; t = t.Parent)
					foreach (var effect in t.Effects)
						foreach (var f in effect.GetType().GetFields().Where(f => f.IsStatic && f.FieldType == typeof(BindableProperty)))
							if (t.GetValue((BindableProperty)f.GetValue(null)) is ICommand c)
							{
								c.Execute(null);
								return;
							}
			throw new ArgumentException($"nothing to long-press at '{text}'");
		}

		static IEnumerable<Element> Matches(string text)
		{
			var shown = Shown().ToList();
			return new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase }
				.SelectMany(c => shown.Where(e => Names(e).Any(n => string.Equals(n?.Trim(), text, c)))).Distinct().ToList();
		}

		static IEnumerable<string> Names(Element e)
		{
			yield return e.StyleId;
			foreach (var name in new[] { "Text", "Title" })
				if (e.GetType().GetProperties().FirstOrDefault(p => p.Name == name && p.PropertyType == typeof(string)) is var p && p != null) yield return (string)p.GetValue(e);
			if (e is WebView w) foreach (var link in w.Links) yield return WebView.LinkText(link);
			var image = (e as Image)?.Source ?? (e as Button)?.Image ?? (e as ToolbarItem)?.Icon ?? (e as Page)?.Icon;
			if (image != null) { yield return image.Describe(); yield return Path.GetFileName(image.Describe()); }
		}

		static List<Page> Chain()
		{
			var chain = new List<Page>();
			for (var p = Application.Current?.MainPage; p != null; p = p.Shown) chain.Add(p);
			return chain;
		}

		// The visible elements of the shown page, in screen order: toolbar items, tabs, then the content.
		internal static IEnumerable<Element> Shown()
		{
			var chain = Chain();
			if (chain.Count == 0) return Enumerable.Empty<Element>();
			var leaf = chain.Last();
			return leaf.ToolbarItems.Cast<Element>().Concat(chain.SelectMany(p => p.Tabs ?? Enumerable.Empty<Page>())).Concat(Walk(leaf).Skip(1));
		}

		static IEnumerable<Element> Walk(Element e)
		{
			if (e is VisualElement v && !v.IsVisible) yield break;
			yield return e;
			foreach (var c in e.LogicalChildren.ToList())
				foreach (var d in Walk(c)) yield return d;
		}

		/// <summary>
		/// Also absent from Xamarin.Forms: the shown page is rendered as text lines, with title,
		/// toolbar, tabs and content, then any pending alert.
		/// </summary>
		public static string Screen() => Invoke(() =>
		{
			var chain = Chain();
			if (chain.Count == 0) return "(no page)";
			var leaf = chain.Last();
			var lines = new List<string>();
			var nav = chain.OfType<NavigationPage>().LastOrDefault();
			var title = chain.Select(p => p.Title?.Trim()).LastOrDefault(t => !string.IsNullOrEmpty(t));
			var md = chain.OfType<MasterDetailPage>().LastOrDefault();
			lines.Add((md?.IsPresented == true ? "[menu] " : "") + (nav?.Stack.Count > 1 ? "< " : "") + "== " + title + " ==");
			if (leaf.ToolbarItems.Count > 0) lines.Add("toolbar: " + string.Join(" ", leaf.ToolbarItems.Select(t => "[" + (t.Text ?? t.Icon?.Describe()) + "]")));
			foreach (var p in chain.Where(p => p.Tabs != null))
			{
				var tabs = p.Tabs.Select(t => string.IsNullOrEmpty(t.Title) ? t.Icon?.Describe() : t.Title).ToList();
				lines.Add(tabs.All(string.IsNullOrEmpty) ? $"page {p.Tabs.ToList().IndexOf(p.Shown) + 1}/{tabs.Count}"
					: "tabs: " + string.Join(" | ", p.Tabs.Select((t, i) => t == p.Shown ? "*" + tabs[i] + "*" : tabs[i])));
			}
			Print(leaf, lines);
			var a = PendingAlert;
			if (a != null) lines.Add("!! " + string.Join(": ", new[] { a.Title, a.Message }.Where(s => !string.IsNullOrEmpty(s))) + "  " + string.Join(" ", a.Buttons.Select(b => "[" + b + "]")));
			return string.Join(Environment.NewLine, lines);
		});

		static void Print(Element e, List<string> lines)
		{
			if (e is VisualElement v && !v.IsVisible) return;
			var line = Describe(e);
			if (!string.IsNullOrWhiteSpace(line)) lines.Add(line);
			if (e is ListView lv)
			{
				foreach (var row in lv.LogicalChildren)
				{
					var texts = Walk(row).Select(x => x is Image i && i.GestureRecognizers.Count > 0 ? Describe(i) : (x as Label)?.Text).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
					if (texts.Count == 0) texts = Walk(row).Select(Describe).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
					lines.Add("- " + string.Join(" | ", texts.Select(OneLine)));
				}
				return;
			}
			foreach (var c in e.LogicalChildren.ToList()) Print(c, lines);
		}

		static string OneLine(string s) => Regex.Replace(s, @"\s+", " ").Trim();

		static string Describe(Element e)
		{
			switch (e)
			{
				case Label l: return OneLine(l.Text ?? "");
				case Button b: return "[" + (string.IsNullOrEmpty(b.Text) ? b.Image?.Describe() : b.Text) + "]";
				case Image i: var s = i.Source?.Describe(); return string.IsNullOrEmpty(s) ? null : "<" + s + ">";
				case Entry en: return $"entry {en.StyleId ?? en.Placeholder}: {(en.IsPassword ? new string('*', (en.Text ?? "").Length) : en.Text)}";
				case Picker p: return $"picker {p.Title}: {p.SelectedItem}  ({string.Join(" | ", p.Items)})";
				case ActivityIndicator ai: return ai.IsRunning ? "(loading)" : null;
				case WebView w: return "web: " + (w.Source is UrlWebViewSource u ? u.Url : HtmlText((w.Source as HtmlWebViewSource)?.Html));
				default: return e is View v ? v.ScreenText : null;
			}
		}

		static string HtmlText(string html)
		{
			if (string.IsNullOrEmpty(html)) return "";
			var text = Regex.Replace(html, @"<(script|style)[\s\S]*?</\1>", "", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"</(tr|p|div|h\d)>|<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"</t[dh]>", " | ", RegexOptions.IgnoreCase);
			text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", ""));
			var rows = text.Split('\n').Select(r => OneLine(r).TrimEnd('|', ' ')).Where(r => r.Length > 0).ToList();
			if (rows.Count > 0) return Environment.NewLine + string.Join(Environment.NewLine, rows.Select(r => "  " + r));
			return Regex.Match(html, "(?:src|href)=[\"']([^\"']+)").Groups[1].Value;
		}

		// The interactive loop of the console head: prints the screen, then runs one command a line until "quit" or the end of input.
		public static void RunConsole(TextReader input)
		{
			console = true;
			Settle(ConsoleQuietMs);
			Console.WriteLine(Screen());
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0) continue;
				if (line == "quit") break;
				try { Command(line); }
				catch (Exception e) { Console.WriteLine("error: " + e.Message); }
				Settle(ConsoleQuietMs);
				Console.WriteLine("----");
				Console.WriteLine(Screen());
			}
		}
	}
}
