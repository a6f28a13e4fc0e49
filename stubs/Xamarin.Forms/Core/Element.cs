// Stand-in for Xamarin.Forms: Element, VisualElement, View, effects, gestures, templates, resources and attributes of the object model.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ContentPropertyAttribute : Attribute
	{
		public ContentPropertyAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	public partial class Element : BindableObject
	{
		Element parent;
		Dictionary<string, object> names;

		public Element Parent
		{
			get => parent;
			set
			{
				if (parent == value) return;
				parent = value;
				if (!HasOwnContext) ContextChanged();
				OnParentSet();
			}
		}

		internal override object InheritedContext => parent?.BindingContext;
		public string StyleId { get => Get<string>(); set => Set(value); }
		public IList<Effect> Effects { get; } = new ObservableCollection<Effect>();
		public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

		protected virtual void OnParentSet() { }
		protected virtual void OnChildAdded(Element child) { }
		protected virtual void OnChildRemoved(Element child) { }

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			foreach (var c in LogicalChildren.ToList())
				if (!c.HasOwnContext) c.ContextChanged();
		}

		internal void Adopt(Element child)
		{
			if (child == null) return;
			child.Parent = this;
			OnChildAdded(child);
		}

		internal void SetChild<T>(T value, [CallerMemberName] string name = null) where T : Element
		{
			var old = Get<T>(null, name);
			if (ReferenceEquals(old, value)) return;
			Disown(old);
			Set(value, name);
			Adopt(value);
		}

		internal void Disown(Element child)
		{
			if (child == null || child.parent != this) return;
			child.Parent = null;
			OnChildRemoved(child);
		}

		public void RegisterName(string name, object scopedElement) => (names = names ?? new Dictionary<string, object>())[name] = scopedElement;

		public T FindByName<T>(string name)
		{
			for (var e = this; e != null; e = e.parent)
				if (e.names != null && e.names.TryGetValue(name, out var o)) return o is T t ? t : default;
			return default;
		}
	}

	public partial class VisualElement : Element
	{
		public bool IsVisible { get => Get(true); set => Set(value); }
		public bool IsEnabled { get => Get(true); set => Set(value); }
		public Color BackgroundColor { get => Get(Color.Default); set => Set(value); }
		public double WidthRequest { get => Get(-1.0); set => Set(value); }
		public double HeightRequest { get => Get(-1.0); set => Set(value); }
		public double MinimumHeightRequest { get => Get(-1.0); set => Set(value); }
		public double Opacity { get => Get(1.0); set => Set(value); }
		public bool InputTransparent { get => Get(false); set => Set(value); }
		/// <summary>
		/// Width and Height come from the request, else the parent's size, else the screen size
		/// from Forms, whereas in Xamarin.Forms they stay -1 until a layout pass sets them.
		/// </summary>
		public double Width => WidthRequest >= 0 ? WidthRequest : Parent is VisualElement v ? v.Width : Forms.ScreenWidth;
		public double Height => HeightRequest >= 0 ? HeightRequest : Parent is VisualElement v ? v.Height : Forms.ScreenHeight;
		public ResourceDictionary Resources { get => Get<ResourceDictionary>() ?? (Resources = new ResourceDictionary()); set => Set(value); }
		public INavigation Navigation => new NavigationProxy(this);
		/// <summary>
		/// Does nothing in this stub, whereas Xamarin.Forms takes the input focus away from the
		/// element.
		/// </summary>
		public void Unfocus() { }
	}

	public partial class View : VisualElement
	{
		public LayoutOptions HorizontalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
		public LayoutOptions VerticalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
		public Thickness Margin { get => Get<Thickness>(); set => Set(value); }
		public IList<IGestureRecognizer> GestureRecognizers { get; } = new ObservableCollection<IGestureRecognizer>();
		internal virtual string ScreenText => null;
		internal virtual bool Tap(string text) => false;
	}

	public partial class Effect
	{
		public string ResolveId { get; internal set; }

		public static Effect Resolve(string name)
		{
			// This stub treats the name as a full type name, searches every loaded assembly and
			// falls back to a plain Effect, whereas Xamarin.Forms looks the name up among effects
			// registered with ExportEffect and gives a NullEffect for an unknown name.
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
			var e = type != null && typeof(Effect).IsAssignableFrom(type) ? (Effect)Activator.CreateInstance(type) : new Effect();
			e.ResolveId = name;
			return e;
		}
	}

	public partial class RoutingEffect : Effect
	{
		protected RoutingEffect(string effectId) { ResolveId = effectId; }
	}

	public interface IGestureRecognizer { }

	public partial class GestureRecognizer : Element, IGestureRecognizer { }

	public partial class TappedEventArgs : EventArgs
	{
		public TappedEventArgs(object parameter) { Parameter = parameter; }
		public object Parameter { get; }
	}

	public partial class TapGestureRecognizer : GestureRecognizer
	{
		public event EventHandler Tapped;
		public Action<View, object> TappedCallback { get; set; }
		/// <summary>
		/// NumberOfTapsRequired is only stored: SendTapped runs the command and raises the events
		/// on a single call whatever its value, whereas Xamarin.Forms waits for that many taps.
		/// </summary>
		public int NumberOfTapsRequired { get; set; } = 1;
		public ICommand Command { get; set; }
		public object CommandParameter { get; set; }

		internal void SendTapped(View sender)
		{
			if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
			TappedCallback?.Invoke(sender, null);
			Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
		}
	}

	public partial class ResourceDictionary : Dictionary<string, object> { }

	public partial class DataTemplate
	{
		readonly Func<object> load;
		public DataTemplate(Func<object> loadTemplate) { load = loadTemplate; }
		public DataTemplate(Type type) { load = () => Activator.CreateInstance(type); }
		public object CreateContent() => load();
	}

	public partial class Style
	{
		public Style(Type targetType) { TargetType = targetType; }
		public Type TargetType { get; }
	}
}

namespace Xamarin.Forms.Xaml
{
	[Flags]
	public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
	public sealed class XamlCompilationAttribute : Attribute
	{
		public XamlCompilationAttribute(XamlCompilationOptions compilationFlags) { XamlCompilationFlags = compilationFlags; }
		public XamlCompilationOptions XamlCompilationFlags { get; set; }
	}
}

namespace Xamarin.Forms.PlatformConfiguration { internal static class Marker { } }
namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific { internal static class Marker { } }
