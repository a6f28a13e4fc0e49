// Stand-in for Xamarin.Forms: layouts and content holders (Layout<T>, StackLayout, Grid, ContentView, ScrollView, Frame).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public partial class ElementList<T> : ObservableCollection<T> where T : Element
	{
		readonly Element owner;
		internal ElementList(Element owner) { this.owner = owner; }

		protected override void InsertItem(int index, T item) { base.InsertItem(index, item); owner.Adopt(item); }
		protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); owner.Disown(old); }
		protected override void SetItem(int index, T item) { var old = this[index]; base.SetItem(index, item); owner.Disown(old); owner.Adopt(item); }
		protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var o in old) owner.Disown(o); }

		public void Add(View view, int left, int top) => Add(view, left, left + 1, top, top + 1);

		/// <summary>
		/// Does no range checks, so this stub stores whatever spans result, even zero or negative
		/// ones, whereas Xamarin.Forms throws for a negative left or top, or when right is not past
		/// left or bottom is not past top.
		/// </summary>
		public void Add(View view, int left, int right, int top, int bottom)
		{
			Grid.SetColumn(view, left); Grid.SetRow(view, top);
			Grid.SetColumnSpan(view, right - left); Grid.SetRowSpan(view, bottom - top);
			Add((T)(Element)view);
		}
	}

	public abstract partial class Layout : View
	{
		public Thickness Padding { get => Get<Thickness>(); set => Set(value); }
	}

	[ContentProperty("Children")]
	public abstract partial class Layout<T> : Layout where T : View
	{
		protected Layout() { Children = new ElementList<T>(this); }
		public ElementList<T> Children { get; }
		public override IEnumerable<Element> LogicalChildren => Children;
		protected virtual void OnAdded(T view) { }
		protected virtual void OnRemoved(T view) { }
		protected override void OnChildAdded(Element child) { base.OnChildAdded(child); if (child is T t) OnAdded(t); }
		protected override void OnChildRemoved(Element child) { base.OnChildRemoved(child); if (child is T t) OnRemoved(t); }
	}

	public partial class StackLayout : Layout<View>
	{
		public StackOrientation Orientation { get => Get<StackOrientation>(); set => Set(value); }
		public double Spacing { get => Get(6.0); set => Set(value); }
	}

	public partial class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }
	public partial class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }
	public partial class RowDefinitionCollection : List<RowDefinition> { }
	public partial class ColumnDefinitionCollection : List<ColumnDefinition> { }

	public partial class Grid : Layout<View>
	{
		public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
		public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
		public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
		public static int GetRow(BindableObject b) => (int)b.GetValue(RowProperty);
		public static void SetRow(BindableObject b, int value) => b.SetValue(RowProperty, value);
		public static int GetColumn(BindableObject b) => (int)b.GetValue(ColumnProperty);
		public static void SetColumn(BindableObject b, int value) => b.SetValue(ColumnProperty, value);
		public static int GetRowSpan(BindableObject b) => (int)b.GetValue(RowSpanProperty);
		public static void SetRowSpan(BindableObject b, int value) => b.SetValue(RowSpanProperty, value);
		public static int GetColumnSpan(BindableObject b) => (int)b.GetValue(ColumnSpanProperty);
		public static void SetColumnSpan(BindableObject b, int value) => b.SetValue(ColumnSpanProperty, value);

		public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
		public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
		public double RowSpacing { get => Get(6.0); set => Set(value); }
		public double ColumnSpacing { get => Get(6.0); set => Set(value); }
	}

	[ContentProperty("Content")]
	public partial class ContentView : Layout
	{
		public View Content { get => Get<View>(); set => SetChild(value); }
		public override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : new[] { Content };
	}

	public partial class Frame : ContentView
	{
		public Color OutlineColor { get => Get(Color.Default); set => Set(value); }
	}

	public partial struct Size
	{
		public Size(double width, double height) { Width = width; Height = height; }
		public double Width { get; set; }
		public double Height { get; set; }
	}

	[ContentProperty("Content")]
	public partial class ScrollView : Layout
	{
		public View Content { get => Get<View>(); set => SetChild(value); }
		public override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : new[] { Content };
		public ScrollOrientation Orientation { get => Get<ScrollOrientation>(); set => Set(value); }
		public double ScrollX { get => Get(0.0); private set => Set(value); }
		public double ScrollY { get => Get(0.0); private set => Set(value); }
		/// <summary>
		/// Gives the scroll view's own size, not the size of its content as in Xamarin.Forms.
		/// </summary>
		public Size ContentSize => new Size(Width, Height);
		public event EventHandler<ScrolledEventArgs> Scrolled;

		public Task ScrollToAsync(double x, double y, bool animated)
		{
			ScrollX = x; ScrollY = y;
			Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
			return Task.CompletedTask;
		}

		/// <summary>
		/// Ignores the element and the position and raises Scrolled at the current offsets, whereas
		/// Xamarin.Forms scrolls until the element is in view.
		/// </summary>
		public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) => ScrollToAsync(ScrollX, ScrollY, animated);
	}
}
