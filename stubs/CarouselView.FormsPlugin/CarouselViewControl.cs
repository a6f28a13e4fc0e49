// Stand-in for CarouselView.FormsPlugin: a carousel that shows the item at Position, made from ItemTemplate and bound to that item.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
	public enum CarouselViewOrientation { Horizontal, Vertical }

	public class CarouselViewControl : View
	{
		IEnumerable itemsSource;
		DataTemplate itemTemplate;
		int position;
		View current;

		public IEnumerable ItemsSource { get => itemsSource; set { itemsSource = value; Show(); } }
		public DataTemplate ItemTemplate { get => itemTemplate; set { itemTemplate = value; Show(); } }
		public int Position { get => position; set { position = value; Show(); OnPropertyChanged(); } }
		public CarouselViewOrientation Orientation { get; set; }
		/// <summary>
		/// ShowIndicators and both indicator colors, like Orientation, are only stored in this
		/// stub, whereas the plugin draws page indicators with them.
		/// </summary>
		public bool ShowIndicators { get; set; }
		public Color IndicatorsTintColor { get; set; }
		public Color CurrentPageIndicatorTintColor { get; set; }
		public override IEnumerable<Element> LogicalChildren => current == null ? Enumerable.Empty<Element>() : new[] { current };
		internal override string ScreenText => itemsSource == null ? null : $"carousel {position + 1}/{itemsSource.Cast<object>().Count()}";

		void Show()
		{
			var items = itemsSource?.Cast<object>().ToList();
			if (current != null) Disown(current);
			current = null;
			if (itemTemplate == null || items == null || position < 0 || position >= items.Count) return;
			current = (View)itemTemplate.CreateContent();
			current.BindingContext = items[position];
			Adopt(current);
		}
	}
}
