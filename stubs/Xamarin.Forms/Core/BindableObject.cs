// Stand-in for Xamarin.Forms: BindableObject, BindableProperty, Binding and the value conversion of bindings and XAML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
	public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

	public partial class BindableProperty
	{
		public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
		public string PropertyName { get; private set; }
		public Type ReturnType { get; private set; }
		public Type DeclaringType { get; private set; }
		public object DefaultValue { get; private set; }
		internal BindingPropertyChangedDelegate Changed;

		/// <summary>
		/// In this stub defaultBindingMode and validateValue are ignored; Xamarin.Forms takes a
		/// ValidateValueDelegate and throws ArgumentException when it rejects a value.
		/// </summary>
		public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
			BindingMode defaultBindingMode = BindingMode.OneWay, object validateValue = null, BindingPropertyChangedDelegate propertyChanged = null)
			=> new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue, Changed = propertyChanged };

		public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
			BindingMode defaultBindingMode = BindingMode.OneWay, object validateValue = null, BindingPropertyChangedDelegate propertyChanged = null)
			=> Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged);
	}

	public partial class Binding
	{
		public Binding() { }
		public Binding(string path) { Path = path; }
		public string Path { get; set; }
		public string StringFormat { get; set; }
	}

	public partial class BindableObject : INotifyPropertyChanged
	{
		readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
		readonly Dictionary<string, object> plain = new Dictionary<string, object>();
		readonly List<KeyValuePair<string, Binding>> bindings = new List<KeyValuePair<string, Binding>>();
		object context;
		bool ownContext;
		INotifyPropertyChanged watched;

		public event PropertyChangedEventHandler PropertyChanged;

		public object BindingContext
		{
			get => ownContext ? context : InheritedContext;
			set { context = value; ownContext = true; ContextChanged(); }
		}

		internal virtual object InheritedContext => null;
		internal bool HasOwnContext => ownContext;

		internal void ContextChanged()
		{
			var ctx = BindingContext;
			if (!ReferenceEquals(watched, ctx))
			{
				if (watched != null) watched.PropertyChanged -= ContextPropertyChanged;
				watched = bindings.Count > 0 ? ctx as INotifyPropertyChanged : null;
				if (watched != null) watched.PropertyChanged += ContextPropertyChanged;
			}
			foreach (var b in bindings.ToList()) Apply(b.Key, b.Value);
			OnBindingContextChanged();
		}

		protected virtual void OnBindingContextChanged() { }

		void ContextPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			foreach (var b in bindings.ToList())
				if (string.IsNullOrEmpty(e.PropertyName) || (b.Value.Path ?? "").Split('.')[0] == e.PropertyName) Apply(b.Key, b.Value);
		}

		/// <summary>
		/// Unlike Xamarin.Forms, which binds a BindableProperty, this stub binds a CLR property
		/// found by name, and only one way: a change made on the target is never written back to
		/// the source, even where Xamarin.Forms would bind TwoWay.
		/// </summary>
		public void SetBinding(string propertyName, Binding binding)
		{
			bindings.RemoveAll(b => b.Key == propertyName);
			bindings.Add(new KeyValuePair<string, Binding>(propertyName, binding));
			if (watched == null && BindingContext is INotifyPropertyChanged n) { watched = n; n.PropertyChanged += ContextPropertyChanged; }
			Apply(propertyName, binding);
		}

		void Apply(string propertyName, Binding binding)
		{
			var ctx = BindingContext;
			if (ctx == null) return;
			object value = ctx;
			foreach (var part in (binding.Path ?? ".").Split('.').Where(p => p.Length > 0))
			{
				if (value == null) break;
				var t = value.GetType();
				var pi = t.GetProperties().FirstOrDefault(p => p.Name == part && p.GetIndexParameters().Length == 0);
				if (pi != null) value = pi.GetValue(value);
				else { var fi = t.GetField(part); if (fi == null) return; value = fi.GetValue(value); }
			}
			if (binding.StringFormat != null) value = string.Format(binding.StringFormat, value);
			var target = GetType().GetProperties().First(p => p.Name == propertyName);
			target.SetValue(this, Internals.ValueConverter.Convert(value, target.PropertyType));
		}

		public object GetValue(BindableProperty property) => values.TryGetValue(property, out var v) ? v : property.DefaultValue;

		/// <summary>
		/// This stub raises no PropertyChanging and does not check the value against ReturnType,
		/// both of which Xamarin.Forms does.
		/// </summary>
		public void SetValue(BindableProperty property, object value)
		{
			var old = GetValue(property);
			values[property] = value;
			if (Equals(old, value)) return;
			property.Changed?.Invoke(this, old, value);
			OnPropertyChanged(property.PropertyName);
		}

		internal T Get<T>(T defaultValue = default, [CallerMemberName] string name = null) => plain.TryGetValue(name, out var v) ? (T)v : defaultValue;

		internal void Set<T>(T value, [CallerMemberName] string name = null)
		{
			if (plain.TryGetValue(name, out var old) && Equals(old, value)) return;
			plain[name] = value;
			OnPropertyChanged(name);
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}

namespace Xamarin.Forms.Internals
{
	public static class ValueConverter
	{
		/// <summary>
		/// Fixed numbers in this stub; Xamarin.Forms asks the platform for each named size, so
		/// there they vary by device and element.
		/// </summary>
		static readonly Dictionary<string, double> FontSizes = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
			{ { "Default", 14 }, { "Micro", 10 }, { "Small", 12 }, { "Medium", 16 }, { "Large", 20 } };

		public static object Convert(object value, Type targetType)
		{
			if (value == null) return targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null ? Activator.CreateInstance(targetType) : null;
			targetType = Nullable.GetUnderlyingType(targetType) ?? targetType;
			if (targetType.IsInstanceOfType(value)) return value;
			var vt = value.GetType();
			var op = targetType.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(vt.GetMethods(BindingFlags.Public | BindingFlags.Static))
				.FirstOrDefault(m => (m.Name == "op_Implicit" || m.Name == "op_Explicit") && targetType.IsAssignableFrom(m.ReturnType)
					&& m.GetParameters()[0].ParameterType.IsAssignableFrom(vt));
			if (op != null) return op.Invoke(null, new[] { value });
			if (targetType == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
			if (value is string s)
			{
				s = s.Trim();
				const BindingFlags named = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
				var field = targetType.GetField(s, named);
				if (field != null && field.FieldType == targetType) return field.GetValue(null);
				var prop = targetType.GetProperty(s, named);
				if (prop != null && prop.PropertyType == targetType) return prop.GetValue(null);
				if (targetType == typeof(Color)) return Color.Parse(s);
				if (targetType == typeof(Thickness)) return Thickness.Parse(s);
				if (targetType == typeof(GridLength)) return GridLength.Parse(s);
				if (targetType == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
				if (targetType == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
				if (targetType.IsEnum) return Enum.Parse(targetType, s, true);
				if (targetType == typeof(double) && FontSizes.TryGetValue(s, out var size)) return size;
				if (targetType == typeof(bool)) return bool.Parse(s);
			}
			if (value is IConvertible) return System.Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
			return value;
		}
	}
}
