/*
 * A grid page that shows a news carousel, plus the game calendar, standings and top-off items for
 * the selected league, all read from shared App dictionaries. The constructor fills the league
 * picker, shows spinners for empty sections and starts loading. reloadGames, reloadStandings and
 * reloadTopOffs each fetch data for App.selectedLeague through Requests, then rebuild their child
 * views from the filtered properties. Picking a league clears and replaces the App dictionaries
 * before reloading. News loads when the page gets a parent, but only if App.news is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Elements;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Pages
{
	public partial class Main : Grid, IPage
	{
		/// <summary>
		/// A lazy query over App.games keeping current == 1, so every enumeration reads the
		/// dictionary as it is at that moment; Count() runs the filter once more before sorting.
		/// </summary>
		public IEnumerable<GameClass> calendar_games
		{
			get
			{
				var games = App.games.Values.Where(a => a.current == 1);
				if (games.Count() > 0)
				{
					return games.OrderBy(a => a.date);
				}
				return games;
			}
		}

		/// <summary>
		/// Lazy query over App.standings, re-evaluated on each enumeration.
		/// </summary>
		public IEnumerable<StandingClass> standings
		{
			get
			{
				return App.standings.Values.Where(a => a.current == 1);
			}
		}

		public IEnumerable<TopOffClass> topoffs
		{
			get
			{
				return App.topoffs.Values.Where(a => a.current == 1);
			}
		}

		public Main()
		{
			InitializeComponent();
			myCarousel.Position = 0;

			// Any Page can send "TeamSelected" to make this page re-evaluate the bindings of its
			// calendar and standings items.
			MessagingCenter.Subscribe<Page>(this, "TeamSelected", (sender) =>
			{
				reloadFavTeamVisual();
			});

			// Each reload method hides its own spinner when it finishes, so a spinner shown here
			// stays up until its section is rebuilt.
			if (App.games.Count == 0)
			{
				calendaro_spinner.IsRunning = true;
				calendaro_spinner.IsVisible = true;
			}

			if (App.standings.Count == 0)
			{
				classifica_spinner.IsRunning = true;
				classifica_spinner.IsVisible = true;
			}

			if (App.topoffs.Count == 0)
			{
				topoffs_spinner.IsRunning = true;
				topoffs_spinner.IsVisible = true;
			}

			leaguePicker.Items.Clear();
			// Picker entries are app_name strings in list_order; the selection handler maps a name
			// back with FirstOrDefault, so duplicate names resolve to the first match.
			foreach (var _league in App.leagues.Values.OrderBy(a => a.list_order).ToList())
			{
				leaguePicker.Items.Add(_league.app_name);
			}

			if (App.selectedLeague != null)
			{
				// IndexOf returns -1 when the name is not in the list, which leaves the picker
				// with no selection.
				leaguePicker.SelectedIndex = leaguePicker.Items.IndexOf(App.selectedLeague.app_name);
			}

			loading();
			GoogleAnalytics.Current.Tracker.SendView("Main");
		}

		/// <summary>
		/// The three reloads are started without await, so they run concurrently and this task can
		/// complete before they do.
		/// </summary>
		public async System.Threading.Tasks.Task loading()
		{
			reloadGames();
			reloadStandings();
			reloadTopOffs();
		}

		public async System.Threading.Tasks.Task reloadFavTeamVisual()
		{
			foreach (CalendarItem child in calendario_list.Children.OfType<CalendarItem>())
			{
				// Clearing BindingContext first forces the bindings to re-evaluate, even though
				// the same object is assigned again.
				child.BindingContext = null;
				child.BindingContext = child.gameclass;
			}

			foreach (ClassificaItem child in classifica_list.Children.OfType<ClassificaItem>())
			{
				child.BindingContext = null;
				child.BindingContext = child.standing;
			}
		}

		private void clearItems()
		{
			// Empties the shared dictionaries and the rendered children, but topoffs_grid is not
			// hidden here.
			App.games.Clear();
			App.standings.Clear();
			App.topoffs.Clear();
			App.teams.Clear();
			calendario_list.Children.Clear();
			classifica_list.IsVisible = false;
			classifica_list.Children.Clear();
			topoffs_grid.Children.Clear();
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			if (App.news.Count == 0)
			{
				reloadNews();
			}
		}

		public async System.Threading.Tasks.Task reloadNews()
		{
			await Requests.GetNews(true);

			// Position is reset to 0 after the new source is set, so NewsTapped starts from the
			// first highlight.
			myCarousel.ItemsSource = App.highlights;
			myCarousel.IndicatorsTintColor = Color.Silver;
			myCarousel.CurrentPageIndicatorTintColor = Color.Blue;
			myCarousel.Position = 0;

			news_spinner.IsRunning = false;
			news_spinner.IsVisible = false;
		}

		public async System.Threading.Tasks.Task reloadGames()
		{
			if (App.selectedLeague != null)
			{
				await Requests.GetGames(App.selectedLeague.id);
			}

			// Items are built before the list is cleared; if GetGames throws, the method stops
			// before this point and the spinner keeps running.
			var gameItems = new List<CalendarItem>();
			foreach (GameClass _game in calendar_games)
			{
				gameItems.Add(new CalendarItem(_game));
			}

			calendario_list.Children.Clear();
			foreach (CalendarItem game in gameItems)
			{
				calendario_list.Children.Add(game);
			}

			calendaro_spinner.IsRunning = false;
			calendaro_spinner.IsVisible = false;
		}

		public async System.Threading.Tasks.Task reloadStandings()
		{
			if (App.selectedLeague != null)
			{
				await Requests.GetStandings(App.selectedLeague.id);
			}

			var standingItems = new List<ClassificaItem>();
			foreach (StandingClass standingclass in standings)
			{
				standingItems.Add(new ClassificaItem(standingclass));
			}

			classifica_list.Children.Clear();
			if (standingItems.Count > 0)
			{
				classifica_header.IsVisible = true;
				classifica_list.IsVisible = true;
				classifica_list_grid.IsVisible = true;
				// The header row is added before the items, so it sits above every standing.
				classifica_list.Children.Add(new ClassificaHeader());
				foreach (ClassificaItem standing in standingItems)
				{
					classifica_list.Children.Add(standing);
				}
			}
			else
			{
				classifica_list.IsVisible = false;
				classifica_header.IsVisible = false;
				classifica_list_grid.IsVisible = false;
			}

			classifica_spinner.IsRunning = false;
			classifica_spinner.IsVisible = false;
		}

		public async System.Threading.Tasks.Task reloadTopOffs()
		{
			if (App.selectedLeague != null)
			{
				await Requests.GetTopOffs(App.selectedLeague.id);
			}

			var topoffItems = new List<TopOffItem>();
			var i = 0;
			foreach (TopOffClass _t in topoffs)
			{
				var _p = new TopOffItem(_t);
				// Lays out two items per row: i = 0,1,2,3,4 gives (row,col) =
				// (0,0),(0,1),(1,0),(1,1),(2,0).
				Grid.SetRow(_p, i / 2);
				Grid.SetColumn(_p, i % 2);
				topoffItems.Add(_p);
				i++;
			}

			if (topoffItems.Count > 0)
			{
				topoffs_header.IsVisible = true;
				topoffs_grid_root.IsVisible = true;
				topoffs_grid.Children.Clear();
				foreach (TopOffItem _p in topoffItems)
				{
					topoffs_grid.Children.Add(_p);
				}
			}
			else
			{
				topoffs_header.IsVisible = false;
				topoffs_grid_root.IsVisible = false;
			}

			topoffs_spinner.IsRunning = false;
			topoffs_spinner.IsVisible = false;
		}


		/// <summary>
		/// Refetches news and re-binds items but does not reload games, standings or top-offs; then
		/// scrolls to the top.
		/// </summary>
		public void Reload()
		{
			reloadNews();
			reloadFavTeamVisual();

			rootScoll.ScrollToAsync(0, 0, true);
		}

		void NewsTapped(object sender, EventArgs e)
		{
			var _position = myCarousel.Position;

			// Guards against a carousel position past the end of App.highlights.
			if (_position < App.highlights.Count)
			{
				var newsPage = new OneNews(App.highlights.ElementAt(_position));
				var mainpage = Application.Current.MainPage as MainPage;
				if (mainpage != null)
				{
					mainpage.rootNavigationPage.PushAsync(newsPage);
				}
			}
		}

		void Handle_Scrolled(object sender,
		                     ScrolledEventArgs e)
		{
			// Hides the bottom element within 20 units of the end; with a content height of 1000
			// and a page height of 600, it hides once ScrollY reaches 380.
			bottomHider.IsVisible = e.ScrollY < rootScoll.ContentSize.Height - Height - 20;
		}


		protected override void OnRemoved(View view)
		{
			base.OnRemoved(view);
			// Forces a full garbage collection every time a child view is removed.
			GC.Collect();
		}

		void leaguePicker_SelectedIndexChanged(object sender, EventArgs e)
		{
			leaguePicker.Unfocus();
			clearItems();
			if (leaguePicker.SelectedIndex > -1)
			{
				var pickerLeague = leaguePicker.Items[leaguePicker.SelectedIndex];
				App.selectedLeague = App.leagues.Values.FirstOrDefault(a => a.app_name == pickerLeague);
				// The dictionaries are replaced with new empty instances, and the teams and rounds
				// requests are started without await.
				App.standings = new Dictionary<int, StandingClass>();
				App.games = new Dictionary<int, GameClass>();
				App.topoffs = new Dictionary<string, TopOffClass>();
				App.toppeoples = new Dictionary<int, TopPeople>();
				App.teams = new Dictionary<int, TeamClass>();
				App.rounds = new Dictionary<int, RoundClass>();
				if (App.selectedLeague != null)
				{
					Requests.GetTeams(App.selectedLeague.id);
					Requests.GetRounds(App.selectedLeague.id);
				}
			}

			if (App.selectedLeague != null)
			{
				var mainPage = Application.Current.MainPage as MainPage;
				if (mainPage != null) mainPage.setFrameColor();
			}

			// After clearItems these counts are zero, so all three spinners show on every picker
			// change.
			if (App.games.Count == 0)
			{
				calendaro_spinner.IsRunning = true;
				calendaro_spinner.IsVisible = true;
			}

			if (App.standings.Count == 0)
			{
				classifica_spinner.IsRunning = true;
				classifica_spinner.IsVisible = true;
			}

			if (App.topoffs.Count == 0)
			{
				topoffs_spinner.IsRunning = true;
				topoffs_spinner.IsVisible = true;
			}

			loading();
		}
	}
}
