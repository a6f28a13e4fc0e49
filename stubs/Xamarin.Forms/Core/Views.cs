// Stand-in for Xamarin.Forms: views and cells (Label, Button, Image, Entry, Picker, ListView, ViewCell, ActivityIndicator, BoxView, WebView).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public partial class Label : View
	{
		public string Text { get => Get<string>(); set => Set(value); }
		public Color TextColor { get => Get(Color.Default); set => Set(value); }
		public double FontSize { get => Get(14.0); set => Set(value); }
		public string FontFamily { get => Get<string>(); set => Set(value); }
		public TextAlignment HorizontalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
		public TextAlignment VerticalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
	}

	public partial class Button : View
	{
		public string Text { get => Get<string>(); set => Set(value); }
		public Color TextColor { get => Get(Color.Default); set => Set(value); }
		public double FontSize { get => Get(14.0); set => Set(value); }
		public FileImageSource Image { get => Get<FileImageSource>(); set => Set(value); }
		public Color BorderColor { get => Get(Color.Default); set => Set(value); }
		public int BorderRadius { get => Get(5); set => Set(value); }
		public int CornerRadius { get => Get(-1); set => Set(value); }
		public double BorderWidth { get => Get(0.0); set => Set(value); }
		public ICommand Command { get => Get<ICommand>(); set => Set(value); }
		public object CommandParameter { get => Get<object>(); set => Set(value); }
		public event EventHandler Clicked;

		internal void SendClicked()
		{
			if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
			Clicked?.Invoke(this, EventArgs.Empty);
		}
	}

	public partial class Image : View
	{
		public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }
		public Aspect Aspect { get => Get<Aspect>(); set => Set(value); }
	}

	public partial class Entry : View
	{
		public string Text { get => Get<string>(); set => Set(value); }
		public int MaxLength { get => Get(int.MaxValue); set => Set(value); }
		public string Placeholder { get => Get<string>(); set => Set(value); }
		public Color PlaceholderColor { get => Get(Color.Default); set => Set(value); }
		public Color TextColor { get => Get(Color.Default); set => Set(value); }
		public double FontSize { get => Get(14.0); set => Set(value); }
		public bool IsPassword { get => Get(false); set => Set(value); }
		public Keyboard Keyboard { get => Get(Keyboard.Default); set => Set(value); }
		public TextAlignment HorizontalTextAlignment { get => Get<TextAlignment>(); set => Set(value); }
	}

	public partial class Picker : View
	{
		public string Title { get => Get<string>(); set => Set(value); }
		public Color TextColor { get => Get(Color.Default); set => Set(value); }
		public IList<string> Items { get; } = new ObservableCollection<string>();
		public int SelectedIndex
		{
			get => Get(-1);
			// Any int is stored here, where Xamarin.Forms clamps SelectedIndex to the range -1 to
			// Items.Count - 1.
			set { if (SelectedIndex == value) return; Set(value); SelectedIndexChanged?.Invoke(this, EventArgs.Empty); }
		}
		public object SelectedItem => SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;
		public event EventHandler SelectedIndexChanged;
	}

	public partial class ActivityIndicator : View
	{
		public bool IsRunning { get => Get(false); set => Set(value); }
		public Color Color { get => Get(Color.Default); set => Set(value); }
	}

	public partial class BoxView : View
	{
		public Color Color { get => Get(Color.Default); set => Set(value); }
	}

	public partial class WebView : View
	{
		readonly Stack<WebViewSource> history = new Stack<WebViewSource>();
		public WebViewSource Source
		{
			get => Get<WebViewSource>();
			set { if (Source != null) history.Push(Source); Set(value); }
		}
		/// <summary>
		/// Pops the stack of sources set earlier here, where Xamarin.Forms's GoBack asks the
		/// platform web view to go back in its own history.
		/// </summary>
		public void GoBack() { if (history.Count > 0) Set(history.Pop(), nameof(Source)); }

		internal IEnumerable<Match> Links => Regex.Matches((Source as HtmlWebViewSource)?.Html ?? "", @"<a\s([^>]*)>([\s\S]*?)</a>", RegexOptions.IgnoreCase).Cast<Match>();
		internal static string LinkText(Match m) => Regex.Replace(m.Groups[2].Value, "<[^>]+>", "").Trim();

		// A tapped link runs the page's call into C# (invokeCSharpAction('data') -> InvokeAction(data), as the hybrid renderers bridge it) or navigates.
		internal override bool Tap(string text)
		{
			var link = Links.FirstOrDefault(l => string.Equals(LinkText(l), text, StringComparison.OrdinalIgnoreCase));
			if (link == null) return false;
			var call = Regex.Match(link.Groups[1].Value, @"invokeCSharpAction\('([^']*)'\)");
			if (call.Success) { GetType().GetMethod("InvokeAction", new[] { typeof(string) })?.Invoke(this, new object[] { call.Groups[1].Value }); return true; }
			Source = new UrlWebViewSource { Url = Regex.Match(link.Groups[1].Value, @"href=[""']([^""']*)").Groups[1].Value };
			return true;
		}
	}

	public partial class Cell : Element
	{
	}

	[ContentProperty("View")]
	public partial class ViewCell : Cell
	{
		public View View { get => Get<View>(); set => SetChild(value); }
		public override IEnumerable<Element> LogicalChildren => View == null ? base.LogicalChildren : new[] { View };
	}

	public partial class ListView : View
	{
		INotifyCollectionChanged watched;
		List<Cell> rows = new List<Cell>();

		public IEnumerable ItemsSource
		{
			get => Get<IEnumerable>();
			set
			{
				if (watched != null) watched.CollectionChanged -= SourceChanged;
				Set(value);
				watched = value as INotifyCollectionChanged;
				if (watched != null) watched.CollectionChanged += SourceChanged;
				Rebuild();
			}
		}

		public DataTemplate ItemTemplate { get => Get<DataTemplate>(); set { Set(value); Rebuild(false); } }
		public object SelectedItem
		{
			get => Get<object>();
			set { if (Equals(SelectedItem, value)) return; Set(value); ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value)); }
		}
		public int RowHeight { get => Get(-1); set => Set(value); }
		public bool HasUnevenRows { get => Get(false); set => Set(value); }
		public Color SeparatorColor { get => Get(Color.Default); set => Set(value); }
		public SeparatorVisibility SeparatorVisibility { get => Get<SeparatorVisibility>(); set => Set(value); }
		public ListViewCachingStrategy CachingStrategy { get; set; }
		public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
		public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
		public override IEnumerable<Element> LogicalChildren => rows;
		internal object ScrolledTo { get; private set; }

		/// <summary>
		/// Only records the item here and nothing scrolls, where in Xamarin.Forms the platform list
		/// scrolls to it.
		/// </summary>
		public void ScrollTo(object item, ScrollToPosition position, bool animated) => ScrolledTo = item;

		void SourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

		void Rebuild(bool reuse = true)
		{
			var old = rows;
			var created = new List<Cell>();
			rows = new List<Cell>();
			foreach (var item in ItemsSource ?? new object[0])
			{
				var cell = reuse ? old.FirstOrDefault(c => Equals(c.BindingContext, item)) : null;
				if (cell != null) old.Remove(cell);
				else
				{
					// Without a template this stub makes a ViewCell holding a Label, where
					// Xamarin.Forms makes a TextCell whose Text is the item's ToString().
					cell = ItemTemplate?.CreateContent() as Cell ?? new ViewCell { View = new Label { Text = item?.ToString() } };
					cell.BindingContext = item;
					created.Add(cell);
				}
				rows.Add(cell);
			}
			foreach (var c in old) Disown(c);
			foreach (var c in created) Adopt(c);
			// Raised here for each new cell as soon as rows are rebuilt, where in Xamarin.Forms
			// ItemAppearing comes from the platform list as rows come on screen.
			foreach (var c in created) ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(c.BindingContext));
		}

		internal void TapRow(Cell cell) => SelectedItem = cell.BindingContext;
	}
}
