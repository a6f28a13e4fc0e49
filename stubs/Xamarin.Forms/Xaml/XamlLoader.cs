// Stand-in for Xamarin.Forms.Xaml: the run-time loader that builds an embedded .xaml into the object of its x:Class.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
	public static class Extensions
	{
		static readonly Dictionary<Assembly, Dictionary<string, XElement>> files = new Dictionary<Assembly, Dictionary<string, XElement>>();

		public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
		{
			var asm = callingType.Assembly;
			Dictionary<string, XElement> map;
			lock (files)
				if (!files.TryGetValue(asm, out map))
				{
					files[asm] = map = new Dictionary<string, XElement>();
					foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
						using (var s = asm.GetManifestResourceStream(name))
						{
							var root = XDocument.Load(s).Root;
							var cls = (string)root.Attribute(XName.Get("Class", XamlLoader.X));
							if (cls != null) map[cls] = root;
						}
				}
			if (!map.TryGetValue(callingType.FullName, out var xaml))
				throw new InvalidOperationException("No XAML resource with x:Class " + callingType.FullName);
			new XamlLoader(view, asm).Fill(view, xaml, null, view as Element);
			return view;
		}
	}

	class XamlLoader
	{
		internal const string X = "http://schemas.microsoft.com/winfx/2009/xaml";
		const string XF = "http://xamarin.com/schemas/2014/forms";
		static readonly ConcurrentDictionary<(Assembly, XName), Type> types = new ConcurrentDictionary<(Assembly, XName), Type>();
		readonly object root;
		readonly Assembly local;

		internal class Chain { public object Obj; public Chain Up; }

		internal XamlLoader(object root, Assembly local) { this.root = root; this.local = local; }

		object Create(XElement e, Chain up, Element scope)
		{
			var type = TypeOf(e.Name);
			// Style elements are dropped here and Style attributes are skipped in Fill, so no
			// style applies, where Xamarin.Forms XAML applies them.
			if (type == typeof(Style)) return null;
			if (type == typeof(DataTemplate))
			{
				var content = e.Elements().First();
				return new DataTemplate(() => Create(content, up, null));
			}
			object o;
			var args = e.Element(XName.Get("Arguments", X));
			if (args == null) o = Activator.CreateInstance(type);
			else
			{
				var values = args.Elements().Select(a => Create(a, up, scope)).ToArray();
				o = type.GetConstructors().First(c => c.GetParameters().Length == values.Length
					&& c.GetParameters().Zip(values, (p, v) => v == null || p.ParameterType.IsInstanceOfType(v)).All(ok => ok)).Invoke(values);
			}
			Fill(o, e, up, scope ?? o as Element);
			return o;
		}

		internal void Fill(object o, XElement e, Chain up, Element scope)
		{
			var here = new Chain { Obj = o, Up = up };
			foreach (var a in e.Attributes())
			{
				var name = a.Name.LocalName;
				if (a.IsNamespaceDeclaration || name == "Style") continue;
				if (a.Name.NamespaceName == X)
				{
					if (name == "Name")
					{
						scope?.RegisterName(a.Value, o);
						if (o is Element el) el.StyleId = a.Value;
					}
					continue;
				}
				var dot = name.IndexOf('.');
				if (dot < 0) { SetMember(o, name, a.Value, here); continue; }
				var owner = TypeOf(XName.Get(name.Substring(0, dot), a.Name.NamespaceName == "" ? e.GetDefaultNamespace().NamespaceName : a.Name.NamespaceName));
				var prop = name.Substring(dot + 1);
				var set = owner.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static);
				if (set != null) set.Invoke(null, new[] { o, ValueConverter.Convert(Value(a.Value, here, out _), set.GetParameters()[1].ParameterType) });
				else if (owner.GetField(prop + "Property")?.GetValue(null) is BindableProperty bp)
					((BindableObject)o).SetValue(bp, ValueConverter.Convert(Value(a.Value, here, out _), bp.ReturnType));
			}
			foreach (var c in e.Elements())
			{
				if (c.Name.NamespaceName == X) continue;
				var dot = c.Name.LocalName.IndexOf('.');
				if (dot > 0)
					foreach (var cc in c.Elements()) Put(o, c.Name.LocalName.Substring(dot + 1), cc, here, scope);
				else
					Put(o, o.GetType().GetCustomAttributes(typeof(ContentPropertyAttribute), true).Cast<ContentPropertyAttribute>().FirstOrDefault()?.Name, c, here, scope);
			}
		}

		void Put(object o, string prop, XElement c, Chain up, Element scope)
		{
			var v = Create(c, up, scope);
			if (v == null) return;
			var pi = prop == null ? null : Property(o.GetType(), prop) ?? throw new InvalidOperationException(o.GetType() + " has no property " + prop);
			if (pi != null && pi.CanWrite && pi.PropertyType.IsInstanceOfType(v)) { pi.SetValue(o, v); return; }
			var col = pi == null ? o : pi.GetValue(o);
			if (col is IDictionary d) { d[(string)c.Attribute(XName.Get("Key", X))] = v; return; }
			var add = col?.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(v))
				?? throw new InvalidOperationException("Cannot add " + v.GetType() + " to " + (prop ?? o.GetType().ToString()));
			add.Invoke(col, new[] { v });
		}

		void SetMember(object o, string name, string text, Chain here)
		{
			var ev = o.GetType().GetEvent(name);
			if (ev != null) { ev.AddEventHandler(o, Handler(ev.EventHandlerType, text)); return; }
			var pi = Property(o.GetType(), name);
			// An attribute naming no event or public property is ignored here, where the
			// Xamarin.Forms XAML loader throws XamlParseException.
			if (pi == null) return;
			var v = Value(text, here, out var binding);
			if (binding != null) (o as BindableObject)?.SetBinding(name, binding);
			else pi.SetValue(o, ValueConverter.Convert(v, pi.PropertyType));
		}

		static PropertyInfo Property(Type t, string name) => t.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name);

		Delegate Handler(Type handlerType, string method)
		{
			var n = handlerType.GetMethod("Invoke").GetParameters().Length;
			for (var t = root.GetType(); t != null; t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == n);
				if (m != null) return Delegate.CreateDelegate(handlerType, root, m);
			}
			throw new InvalidOperationException(root.GetType() + " has no handler " + method + " for " + handlerType);
		}

		static object Value(string text, Chain here, out Binding binding)
		{
			binding = null;
			if (!text.StartsWith("{")) return text;
			if (text.StartsWith("{}")) return text.Substring(2);
			var body = text.Substring(1, text.Length - 2).Trim();
			var sp = body.IndexOf(' ');
			var kind = sp < 0 ? body : body.Substring(0, sp);
			var args = new Dictionary<string, string>();
			var sb = new StringBuilder();
			char quote = '\0';
			foreach (var ch in (sp < 0 ? "" : body.Substring(sp + 1)) + ",")
			{
				if (quote != '\0') { if (ch == quote) quote = '\0'; else sb.Append(ch); }
				else if (ch == '\'' || ch == '"') quote = ch;
				else if (ch != ',') sb.Append(ch);
				else
				{
					var part = sb.ToString().Trim();
					var eq = part.IndexOf('=');
					if (part.Length > 0) args[eq < 0 ? "" : part.Substring(0, eq).Trim()] = eq < 0 ? part : part.Substring(eq + 1).Trim();
					sb.Clear();
				}
			}
			string Arg(string key) => args.TryGetValue(key, out var s) || args.TryGetValue("", out s) ? s : null;
			switch (kind)
			{
				case "Binding":
					// Only Path and StringFormat are read here, so other Binding settings such as
					// Mode, Converter or Source are dropped, where Xamarin.Forms applies them.
					binding = new Binding(Arg("Path")) { StringFormat = args.TryGetValue("StringFormat", out var f) ? f : null };
					return null;
				case "StaticResource":
					var key = Arg("Key");
					for (var c = here; c != null; c = c.Up)
					{
						var r = c.Obj as ResourceDictionary ?? (c.Obj as VisualElement)?.Resources;
						if (r != null && r.TryGetValue(key, out var v)) return v;
					}
					if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var av)) return av;
					// A missing key throws KeyNotFoundException here, where Xamarin.Forms throws
					// XamlParseException.
					throw new KeyNotFoundException("StaticResource " + key + " not found");
				case "x:Null": return null;
				// Markup extensions other than Binding, StaticResource and x:Null, such as
				// DynamicResource or x:Static, come back as their literal text here, where
				// Xamarin.Forms evaluates them.
				default: return text;
			}
		}

		Type TypeOf(XName n) => types.GetOrAdd((local, n), k =>
		{
			var ns = n.NamespaceName;
			string clr;
			Assembly asm = null;
			if (ns == XF) { clr = "Xamarin.Forms"; asm = typeof(Element).Assembly; }
			else if (ns.StartsWith("clr-namespace:"))
			{
				var parts = ns.Substring(14).Split(';').Select(p => p.Trim()).ToArray();
				clr = parts[0];
				var an = parts.Skip(1).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring(9).Trim();
				if (an == null) asm = local;
				else try { asm = Assembly.Load(new AssemblyName(an)); } catch (IOException) { }
			}
			else throw new InvalidOperationException("Unknown XAML namespace " + ns);
			var full = clr + "." + n.LocalName;
			return asm?.GetType(full) ?? AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(full)).FirstOrDefault(t => t != null)
				?? throw new InvalidOperationException("XAML type not found: " + full);
		});
	}
}
