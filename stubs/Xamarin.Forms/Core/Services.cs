// Stand-in for Xamarin.Forms: Device, MessagingCenter and DependencyService on the console platform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
	public static partial class Device
	{
		public const string iOS = "iOS";
		public const string Android = "Android";
		public static TargetPlatform OS => TargetPlatform.Other;
		public static string RuntimePlatform => "Console";

		public static T OnPlatform<T>(T iOS, T Android, T WinPhone) => iOS;

		public static void OpenUri(Uri uri)
		{
			// This stub records the URI in Forms.OpenedUris and prints it, whereas Xamarin.Forms
			// hands it to the platform to open.
			Forms.OpenedUris.Add(uri.ToString());
			Console.WriteLine("open " + uri);
		}

		public static void BeginInvokeOnMainThread(Action action) => Forms.Post(action);

		public static void StartTimer(TimeSpan interval, Func<bool> callback) => Forms.AddTimer(interval, callback);
	}

	public static partial class MessagingCenter
	{
		class Subscription { public object Subscriber; public string Message; public Type Sender, Args; public Action<object, object> Callback; }
		/// <summary>
		/// This stub holds subscribers by strong references, so each stays reachable until
		/// Unsubscribe, whereas Xamarin.Forms keeps only weak references to them.
		/// </summary>
		static readonly List<Subscription> subscriptions = new List<Subscription>();

		public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
			=> Add(subscriber, message, typeof(TSender), null, (s, a) => { if (source == null || source == s) callback((TSender)s); });

		public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
			=> Add(subscriber, message, typeof(TSender), typeof(TArgs), (s, a) => { if (source == null || source == s) callback((TSender)s, (TArgs)a); });

		public static void Send<TSender>(TSender sender, string message) where TSender : class => Send(sender, message, typeof(TSender), null, null);
		public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => Send(sender, message, typeof(TSender), typeof(TArgs), args);

		public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
			=> subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == typeof(TSender) && s.Args == null);

		public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
			=> subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == typeof(TSender) && s.Args == typeof(TArgs));

		static void Add(object subscriber, string message, Type sender, Type args, Action<object, object> callback)
			=> subscriptions.Add(new Subscription { Subscriber = subscriber, Message = message, Sender = sender, Args = args, Callback = callback });

		static void Send(object sender, string message, Type senderType, Type argsType, object args)
		{
			foreach (var s in subscriptions.Where(s => s.Message == message && s.Sender == senderType && s.Args == argsType).ToList())
				s.Callback(sender, args);
		}

		internal static void Clear() => subscriptions.Clear();
	}

	public static partial class DependencyService
	{
		static readonly List<Type> types = new List<Type>();
		static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

		public static void Register<T>() where T : class => types.Add(typeof(T));
		public static void Register<T, TImpl>() where T : class where TImpl : class, T => types.Add(typeof(TImpl));

		public static T Get<T>() where T : class
		{
			// Only types passed to Register are searched, whereas Xamarin.Forms also finds
			// implementations marked with the Dependency assembly attribute.
			var type = types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
			if (type == null) return null;
			if (!instances.TryGetValue(type, out var o)) instances[type] = o = Activator.CreateInstance(type);
			return (T)o;
		}
	}
}
