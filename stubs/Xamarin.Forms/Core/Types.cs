// Stand-in for Xamarin.Forms: value types (Color, Thickness, LayoutOptions, GridLength), image and web sources, commands, enums and event args.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public partial struct Color : IEquatable<Color>
	{
		/// <summary>
		/// Components are kept as given, where Xamarin.Forms clamps R, G, B and A to the range 0 to
		/// 1.
		/// </summary>
		public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; }
		public double R { get; }
		public double G { get; }
		public double B { get; }
		public double A { get; }

		public static readonly Color Default = new Color(-1, -1, -1, -1);
		public static readonly Color Transparent = new Color(1, 1, 1, 0);
		public static readonly Color Black = FromRgb(0, 0, 0);
		public static readonly Color White = FromRgb(255, 255, 255);
		public static readonly Color Gray = FromRgb(128, 128, 128);
		public static readonly Color Silver = FromRgb(192, 192, 192);
		public static readonly Color WhiteSmoke = FromRgb(245, 245, 245);
		public static readonly Color Blue = FromRgb(0, 0, 255);

		public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
		public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

		/// <summary>
		/// Non-hex characters throw here, and lengths other than 3, 4, 6 or 8 digits are still
		/// parsed, where Xamarin.Forms returns Color.Default for those lengths.
		/// </summary>
		public static Color FromHex(string hex)
		{
			var h = hex.TrimStart('#');
			if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
			var v = Convert.ToUInt32(h, 16);
			var a = h.Length == 8 ? (int)(v >> 24) : 255;
			return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, a);
		}

		internal static Color Parse(string s)
		{
			if (s.StartsWith("#")) return FromHex(s);
			var p = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
			return new Color(p[0], p[1], p[2], p.Length > 3 ? p[3] : 1);
		}

		public bool Equals(Color o) => R == o.R && G == o.G && B == o.B && A == o.A;
		public override bool Equals(object obj) => obj is Color c && Equals(c);
		public override int GetHashCode() => (R, G, B, A).GetHashCode();
		public static bool operator ==(Color a, Color b) => a.Equals(b);
		public static bool operator !=(Color a, Color b) => !a.Equals(b);
		/// <summary>
		/// Gives "#AARRGGBB" here, where Xamarin.Forms's Color.ToString lists A, R, G, B, hue,
		/// saturation and luminosity in brackets.
		/// </summary>
		public override string ToString() => $"#{(int)(A * 255):X2}{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";
	}

	public partial struct Thickness
	{
		public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
		public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
		public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }
		public static implicit operator Thickness(double uniform) => new Thickness(uniform);

		internal static Thickness Parse(string s)
		{
			var p = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
			return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
		}
	}

	public enum LayoutAlignment { Start, Center, End, Fill }

	public partial struct LayoutOptions
	{
		public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
		public LayoutAlignment Alignment { get; set; }
		public bool Expands { get; set; }
		public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
		public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
		public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
		public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
		public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
		public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
		public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
		public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
	}

	public enum GridUnitType { Absolute, Star, Auto }

	public partial struct GridLength
	{
		public GridLength(double value) : this(value, GridUnitType.Absolute) { }
		/// <summary>
		/// Negative or NaN values are kept here, where Xamarin.Forms throws ArgumentException for
		/// them.
		/// </summary>
		public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
		public double Value { get; }
		public GridUnitType GridUnitType { get; }
		public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
		public static GridLength Star => new GridLength(1, GridUnitType.Star);
		public static implicit operator GridLength(double absolute) => new GridLength(absolute);

		internal static GridLength Parse(string s)
		{
			if (s.Equals("auto", StringComparison.OrdinalIgnoreCase)) return Auto;
			if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
			return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
		}
	}

	public partial class ImageSource : Element
	{
		public static ImageSource FromFile(string file) => new FileImageSource { File = file };
		public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
		/// <summary>
		/// Only absolute URIs whose scheme starts with "http" become a UriImageSource here, where
		/// Xamarin.Forms takes any absolute URI except a file one.
		/// </summary>
		public static implicit operator ImageSource(string source)
			=> source == null ? null : Uri.TryCreate(source, UriKind.Absolute, out var u) && u.Scheme.StartsWith("http") ? FromUri(u) : FromFile(source);
		public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
		internal virtual string Describe() => "";
	}

	public partial class FileImageSource : ImageSource
	{
		public string File { get => Get<string>(); set => Set(value); }
		public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
		public static implicit operator string(FileImageSource file) => file?.File;
		internal override string Describe() => Path.GetFileName(File ?? "");
	}

	public partial class UriImageSource : ImageSource
	{
		public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(Uri), typeof(UriImageSource));
		public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
		internal override string Describe() => Uri?.ToString() ?? "";
	}

	public partial class WebViewSource : BindableObject
	{
		public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
	}

	public partial class UrlWebViewSource : WebViewSource
	{
		public string Url { get => Get<string>(); set => Set(value); }
	}

	public partial class HtmlWebViewSource : WebViewSource
	{
		public string Html { get => Get<string>(); set => Set(value); }
	}

	public partial class Command : ICommand
	{
		readonly Action<object> execute;
		readonly Func<object, bool> canExecute;
		public Command(Action execute) : this(o => execute()) { }
		public Command(Action<object> execute, Func<object, bool> canExecute = null) { this.execute = execute; this.canExecute = canExecute; }
		/// <summary>
		/// Never raised here because there is no ChangeCanExecute, which is what raises it in
		/// Xamarin.Forms.
		/// </summary>
		public event EventHandler CanExecuteChanged;
		public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;
		public void Execute(object parameter) => execute(parameter);
	}

	public sealed partial class Command<T> : Command
	{
		/// <summary>
		/// A parameter that is not a T throws on the cast here, where Xamarin.Forms's
		/// Command&lt;T&gt; checks the type and skips execute.
		/// </summary>
		public Command(Action<T> execute) : base(o => execute((T)o)) { }
	}

	public enum TargetPlatform { Other, iOS, Android, WinPhone, Windows }
	public enum TextAlignment { Start, Center, End }
	public enum Aspect { AspectFit, AspectFill, Fill }
	public enum StackOrientation { Vertical, Horizontal }
	public enum ScrollOrientation { Vertical, Horizontal, Both }
	public enum ScrollToPosition { MakeVisible, Start, Center, End }
	public enum SeparatorVisibility { Default, None }
	public enum ListViewCachingStrategy { RetainElement, RecycleElement, RecycleElementAndDataTemplate }
	public enum NamedSize { Default, Micro, Small, Medium, Large }

	public partial class Keyboard
	{
		public static Keyboard Default { get; } = new Keyboard();
		public static Keyboard Numeric { get; } = new Keyboard();
		public static Keyboard Email { get; } = new Keyboard();
	}

	public partial class NavigationEventArgs : EventArgs
	{
		public NavigationEventArgs(Page page) { Page = page; }
		public Page Page { get; }
	}

	public partial class SelectedItemChangedEventArgs : EventArgs
	{
		public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }
		public object SelectedItem { get; }
	}

	public partial class ItemVisibilityEventArgs : EventArgs
	{
		public ItemVisibilityEventArgs(object item) { Item = item; }
		public object Item { get; }
	}

	public partial class ScrolledEventArgs : EventArgs
	{
		public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
		public double ScrollX { get; }
		public double ScrollY { get; }
	}
}
