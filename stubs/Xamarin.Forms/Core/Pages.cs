// Stand-in for Xamarin.Forms: pages, navigation, toolbar items and Application (with its Properties file).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;

namespace Xamarin.Forms
{
	public interface INavigation
	{
		IReadOnlyList<Page> NavigationStack { get; }
		Task PushAsync(Page page);
		Task PushAsync(Page page, bool animated);
		Task<Page> PopAsync();
		Task<Page> PopAsync(bool animated);
		Task PopToRootAsync();
		Task PopToRootAsync(bool animated);
	}

	class NavigationProxy : INavigation
	{
		readonly Element owner;
		public NavigationProxy(Element owner) { this.owner = owner; }
		NavigationPage Nav
		{
			get
			{
				for (var e = owner; e != null; e = e.Parent) if (e is NavigationPage n) return n;
				throw new InvalidOperationException("PushAsync is not supported globally, please use a NavigationPage.");
			}
		}
		public IReadOnlyList<Page> NavigationStack => Nav.Stack;
		public Task PushAsync(Page page) => Nav.PushAsync(page);
		public Task PushAsync(Page page, bool animated) => Nav.PushAsync(page, animated);
		public Task<Page> PopAsync() => Nav.PopAsync();
		public Task<Page> PopAsync(bool animated) => Nav.PopAsync(animated);
		public Task PopToRootAsync() => Nav.PopToRootAsync();
		public Task PopToRootAsync(bool animated) => Nav.PopToRootAsync(animated);
	}

	public partial class Page : VisualElement
	{
		internal bool IsShown;
		public string Title { get => Get<string>(); set => Set(value); }
		public FileImageSource Icon { get => Get<FileImageSource>(); set => Set(value); }
		public Thickness Padding { get => Get<Thickness>(); set => Set(value); }
		public bool IsBusy { get => Get(false); set => Set(value); }
		public IList<ToolbarItem> ToolbarItems { get; } = new ObservableCollection<ToolbarItem>();
		public event EventHandler Appearing;
		public event EventHandler Disappearing;

		protected virtual void OnAppearing() { }
		protected virtual void OnDisappearing() { }
		protected virtual bool OnBackButtonPressed() => false;
		public bool SendBackButtonPressed() => OnBackButtonPressed();
		internal virtual IEnumerable<Page> ShownPages => Enumerable.Empty<Page>();
		internal virtual Page Shown => null;
		internal virtual IEnumerable<Page> Tabs => null;
		internal virtual void SelectTab(Page page) { }

		public void SendAppearing()
		{
			if (IsShown) return;
			IsShown = true;
			OnAppearing();
			Appearing?.Invoke(this, EventArgs.Empty);
			foreach (var p in ShownPages.ToList()) p?.SendAppearing();
		}

		public void SendDisappearing()
		{
			if (!IsShown) return;
			IsShown = false;
			foreach (var p in ShownPages.ToList()) p?.SendDisappearing();
			OnDisappearing();
			Disappearing?.Invoke(this, EventArgs.Empty);
		}

		internal void Swap(Page old, Page now)
		{
			if (!IsShown || old == now) return;
			old?.SendDisappearing();
			now?.SendAppearing();
		}

		public Task DisplayAlert(string title, string message, string cancel) => Forms.ShowAlert(title, message, cancel);

		public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
			=> await Forms.ShowAlert(title, message, accept, cancel) == accept;

		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
			=> Forms.ShowAlert(title, null, new[] { destruction }.Concat(buttons).Concat(new[] { cancel }).Where(b => b != null).ToArray());
	}

	[ContentProperty("Content")]
	public partial class ContentPage : Page
	{
		public View Content { get => Get<View>(); set => SetChild(value); }
		public override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : new[] { Content };
	}

	public partial class NavigationPage : Page
	{
		readonly List<Page> stack = new List<Page>();
		public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
		public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
		public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
		public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

		public NavigationPage() { }
		public NavigationPage(Page root) { PushAsync(root); }

		public Color BarBackgroundColor { get => Get(Color.Default); set => Set(value); }
		public Color BarTextColor { get => Get(Color.Default); set => Set(value); }
		public Page CurrentPage => stack.LastOrDefault();
		internal IReadOnlyList<Page> Stack => stack;
		public event EventHandler<NavigationEventArgs> Popped;
		public override IEnumerable<Element> LogicalChildren => stack;
		internal override IEnumerable<Page> ShownPages => new[] { CurrentPage };
		internal override Page Shown => CurrentPage;

		public Task PushAsync(Page page) => PushAsync(page, true);

		/// <summary>
		/// Does not check whether the page already has a parent or is already in the stack, so this
		/// stub adds it again, whereas Xamarin.Forms throws InvalidOperationException in that case.
		/// </summary>
		public Task PushAsync(Page page, bool animated)
		{
			var old = CurrentPage;
			stack.Add(page);
			Adopt(page);
			Swap(old, page);
			return Task.CompletedTask;
		}

		public Task<Page> PopAsync() => PopAsync(true);

		public Task<Page> PopAsync(bool animated)
		{
			if (stack.Count < 2) return Task.FromResult<Page>(null);
			var page = CurrentPage;
			stack.Remove(page);
			Swap(page, CurrentPage);
			Disown(page);
			Popped?.Invoke(this, new NavigationEventArgs(page));
			return Task.FromResult(page);
		}

		public Task PopToRootAsync() => PopToRootAsync(true);

		/// <summary>
		/// Raises no event, whereas Xamarin.Forms raises PoppedToRoot after popping back to the
		/// root.
		/// </summary>
		public Task PopToRootAsync(bool animated)
		{
			if (stack.Count < 2) return Task.CompletedTask;
			var top = CurrentPage;
			var removed = stack.Skip(1).ToList();
			stack.RemoveRange(1, removed.Count);
			Swap(top, CurrentPage);
			foreach (var p in removed) Disown(p);
			return Task.CompletedTask;
		}

		protected override bool OnBackButtonPressed()
		{
			if (CurrentPage?.SendBackButtonPressed() == true) return true;
			if (stack.Count < 2) return false;
			PopAsync();
			return true;
		}
	}

	public partial class MasterDetailPage : Page
	{
		/// <summary>
		/// Accepts a Master page whose Title is null, whereas Xamarin.Forms throws
		/// InvalidOperationException when the Master page has no Title.
		/// </summary>
		public Page Master { get => Get<Page>(); set { var old = Master; SetChild(value); Swap(old, value); } }
		public Page Detail { get => Get<Page>(); set { var old = Detail; SetChild(value); Swap(old, value); } }
		public bool IsPresented
		{
			get => Get(false);
			set { if (IsPresented == value) return; Set(value); IsPresentedChanged?.Invoke(this, EventArgs.Empty); }
		}
		public event EventHandler IsPresentedChanged;
		public override IEnumerable<Element> LogicalChildren => new Element[] { Master, Detail }.Where(p => p != null);
		internal override IEnumerable<Page> ShownPages => new[] { Master, Detail };
		internal override Page Shown => IsPresented ? Master : Detail;

		protected override bool OnBackButtonPressed()
		{
			if (IsPresented) { IsPresented = false; return true; }
			return Detail?.SendBackButtonPressed() ?? false;
		}
	}

	[ContentProperty("Children")]
	public abstract partial class MultiPage<T> : Page where T : Page
	{
		protected MultiPage() { Children = new ElementList<T>(this); }
		public ElementList<T> Children { get; }
		public override IEnumerable<Element> LogicalChildren => Children;
		internal override IEnumerable<Page> ShownPages => new[] { CurrentPage };
		internal override Page Shown => CurrentPage;
		internal override IEnumerable<Page> Tabs => Children;
		internal override void SelectTab(Page page) => CurrentPage = (T)page;
		public event EventHandler CurrentPageChanged;

		public T CurrentPage
		{
			get => Get<T>();
			set
			{
				var old = CurrentPage;
				if (old == value) return;
				Set(value);
				Swap(old, value);
				OnCurrentPageChanged();
				CurrentPageChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		protected virtual void OnCurrentPageChanged() { }
		protected override void OnChildAdded(Element child) { base.OnChildAdded(child); if (CurrentPage == null) CurrentPage = (T)child; }
		protected override void OnChildRemoved(Element child) { base.OnChildRemoved(child); if (CurrentPage == child) CurrentPage = Children.FirstOrDefault(); }
		protected override bool OnBackButtonPressed() => CurrentPage?.SendBackButtonPressed() ?? false;
	}

	public partial class TabbedPage : MultiPage<Page>
	{
		public Color BarBackgroundColor { get => Get(Color.Default); set => Set(value); }
		public Color BarTextColor { get => Get(Color.Default); set => Set(value); }
	}

	public partial class CarouselPage : MultiPage<ContentPage> { }

	public partial class ToolbarItem : Element
	{
		public string Text { get => Get<string>(); set => Set(value); }
		public FileImageSource Icon { get => Get<FileImageSource>(); set => Set(value); }
		public ICommand Command { get => Get<ICommand>(); set => Set(value); }
		public object CommandParameter { get => Get<object>(); set => Set(value); }
		public int Priority { get; set; }
		public event EventHandler Clicked;

		internal void Activate()
		{
			if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
			Clicked?.Invoke(this, EventArgs.Empty);
		}
	}

	public partial class Application : Element
	{
		static string PropertiesFile => Path.Combine(Forms.DataFolder, "properties.json");

		public Application()
		{
			Current = this;
			// Properties are read from properties.json under Forms.DataFolder when an Application
			// is built, and a missing file gives an empty dictionary, whereas Xamarin.Forms loads
			// them from the platform's own storage.
			Properties = File.Exists(PropertiesFile)
				? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(PropertiesFile))
				: new Dictionary<string, object>();
		}

		public static Application Current { get; set; }
		public IDictionary<string, object> Properties { get; }
		public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
		public override IEnumerable<Element> LogicalChildren => MainPage == null ? base.LogicalChildren : new[] { MainPage };

		public Page MainPage
		{
			get => Get<Page>();
			set
			{
				var old = MainPage;
				if (old == value) return;
				SetChild(value);
				old?.SendDisappearing();
				value?.SendAppearing();
			}
		}

		public Task SavePropertiesAsync()
		{
			Directory.CreateDirectory(Forms.DataFolder);
			File.WriteAllText(PropertiesFile, JsonConvert.SerializeObject(Properties));
			return Task.CompletedTask;
		}

		/// <summary>
		/// Only OnStart has a trigger, SendStart, so nothing here calls OnSleep or OnResume,
		/// whereas Xamarin.Forms calls them when the app goes to the background and comes back.
		/// </summary>
		protected virtual void OnStart() { }
		protected virtual void OnSleep() { }
		protected virtual void OnResume() { }
		internal void SendStart() => OnStart();
	}
}
