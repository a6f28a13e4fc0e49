/*
 * Shows one game's details: OnAppearing logs an analytics view and calls Reload, which starts
 * reloadGame without awaiting it. reloadGame fetches the game through Requests, reads it back from
 * the shared App.games dictionary and fills the header, teams, score and per-period rows. It then
 * starts downloadPlayers and loadStatistic, also without awaiting them. Taps on team stacks and
 * messages from the two stat web views push team or player pages onto the root navigation page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MasterDetailPageNavigation.Classes;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Cache;
using Plugin.GoogleAnalytics;
using MasterDetailPageNavigation.Elements;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;

namespace MasterDetailPageNavigation.Pages
{
	public partial class OneGame :ContentPage, IPage
	{
		public GameClass selectedGame { get; set; }
		public int selectedGame_id { get; set; }
		/// <summary>
		/// Recognizers are created once per page; each reload only swaps their callbacks, and the
		/// Contains checks keep them from being attached twice.
		/// </summary>
		public Xamarin.Forms.TapGestureRecognizer home_team_tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
		public Xamarin.Forms.TapGestureRecognizer away_team_tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
		public int selectedTabIndex;

		/// <summary>
		/// Stores the id only; nothing is loaded until OnAppearing.
		/// </summary>
		public OneGame(int game_id)
		{
			this.selectedGame_id = game_id;

			InitializeComponent();

			pager.setLeftVisible(false);
			pager.setRightVisible(false);

			ToolbarItems.Add(App.gear);

		}

		/// <summary>
		/// Runs on every appearance, so returning from a team or player page refetches and redraws
		/// the game.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			GoogleAnalytics.Current.Tracker.SendView("Game/" + selectedGame_id.ToString());

			this.Reload();
		}

		public async Task reloadGame(int? game_id = null)
		{
			await Requests.GetGame(game_id.Value);

			// App.games is read only after this pause following the request.
			await Task.Delay(250);

			// If the id is absent, selectedGame keeps any earlier value, so the null check below
			// stops rendering only when no game was ever loaded.
			if (App.games.ContainsKey(game_id.Value))
			{
				selectedGame = App.games[game_id.Value];
			}

			if (selectedGame == null)
			{
				spinner.IsVisible = false;
				spinner.IsRunning = false;
				IsBusy = false;
				return;
			}

			pager.setCurrentText(selectedGame.champion + " - " + selectedGame.round_name);

			game_location.Text = selectedGame.place ?? "";

			List<string> refereeList = new List<string>();

			if (!string.IsNullOrEmpty(selectedGame.ref1))
			{
				refereeList.Add(selectedGame.ref1);
			}
			if (!string.IsNullOrEmpty(selectedGame.ref2))
			{
				refereeList.Add(selectedGame.ref2);
			}
			if (!string.IsNullOrEmpty(selectedGame.ref3))
			{
				refereeList.Add(selectedGame.ref3);
			}

			// Empty referees are skipped, e.g. ref1 "A", ref2 "", ref3 "C" gives "Arbitri: A - C".
			referee_label.Text = refereeList.Count > 0 ? "Arbitri: " + string.Join(" - ", refereeList) : "";

			homeLogo.Source = selectedGame.hlogo;
			homeName.Text = selectedGame.hteam;
			// The lambda reads selectedGame when tapped, not when assigned, so it opens the team
			// of the game loaded most recently.
			home_team_tap.TappedCallback = (sender, args) =>
			{
				MainPage rootMaster = Application.Current.MainPage as MainPage;
				if (rootMaster != null)
				{
					if(selectedGame != null)
					rootMaster.rootNavigationPage.Navigation.PushAsync(new OneTeam(selectedGame.hid));
				}
			};

			if (!home_stack.GestureRecognizers.Contains(home_team_tap))
				home_stack.GestureRecognizers.Add(home_team_tap);

			awayLogo.Source = selectedGame.alogo;
			awayName.Text = selectedGame.ateam;
			away_team_tap.TappedCallback = (sender, args) =>
			{
				MainPage rootMaster = Application.Current.MainPage as MainPage;
				if (rootMaster != null)
				{
					if (selectedGame != null)
						rootMaster.rootNavigationPage.Navigation.PushAsync(new OneTeam(selectedGame.aid));
				}
			};

			if (!away_stack.GestureRecognizers.Contains(away_team_tap))
				away_stack.GestureRecognizers.Add(away_team_tap);

			switch (selectedGame.gamestate)
			{
				//PRE GIOCO
				case 1:

					scores.Text = "";
					DateTime gameDate;
					DateTime.TryParse(selectedGame.date, out gameDate);
					// A failed parse leaves gameDate at MinValue, so only ", " is shown.
					game_time.Text = (gameDate > DateTime.MinValue ? gameDate.ToString("dd/MM/yyyy") + " - " + selectedGame.time : "") + ", ";

					break;
				//IN CORSO
				case 2:

					scores.Text = selectedGame.hresult + " - " + selectedGame.aresult;

					game_time.Text = selectedGame.gametime + ", ";

					break;
				//FINITA
				case 3:

					scores.Text = selectedGame.hresult + " - " + selectedGame.aresult;

					game_time.Text = selectedGame.gametime + ", ";

					break;
				default:
					break;
			}

			// The first two children of each row are kept and everything after them is removed,
			// e.g. 7 children lose indexes 2 to 6 before the new labels are added.
			while (periods.Children.Count > 2)
			{
				periods.Children.RemoveAt(2);
			}

			foreach (var txt in selectedGame.periods_title)
			{
				var itm_label = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					FontFamily = "TitilliumWeb-Regular",
					HeightRequest = 20,
					Text = txt
				};
				periods.Children.Add(itm_label);
			}

			while (singoli_periods.Children.Count > 2)
			{
				singoli_periods.Children.RemoveAt(2);
			}

			foreach (var txt in selectedGame.periods_singoly)
			{
					var itm_label = new Label
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						HorizontalTextAlignment = TextAlignment.Center,
						FontFamily = "TitilliumWeb-Bold",
						HeightRequest = 20,
						Text = txt
					};
					singoli_periods.Children.Add (itm_label);
			}

			while (prog_periods.Children.Count > 2)
			{
				prog_periods.Children.RemoveAt(2);
			}

			foreach (var txt in selectedGame.periods_prog)
			{
				var itm_label = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					FontFamily = "TitilliumWeb-Bold",
					HeightRequest = 20,
					Text = txt
				};
				prog_periods.Children.Add(itm_label);
			}

			game_grid.IsVisible = true;

			// Neither call is awaited, so reloadGame finishes while players download and
			// statistics load.
			this.downloadPlayers();

			this.loadStatistic();
		}
		public async Task downloadPlayers(){

			await Requests.GetPlayers(selectedGame.hid);
			await Requests.GetPlayers(selectedGame.aid);

		}

		/// <summary>
		/// The spinner and IsBusy are cleared here on both branches, so the loading state ends only
		/// after this method runs.
		/// </summary>
		public async Task loadStatistic(){
		
			await Task.Delay (400);

			// Statistics are shown only for gamestate 3; any other state hides both panels.
			if (selectedGame.gamestate == 3) {

				home_stat.setSubTitleText (selectedGame.hteam);
				home_stat.setSubTitleVisible (true);

				home_stat.data = selectedGame.home_stat_html;
				home_stat.data_height = selectedGame.stat_html_height;

				home_stat.fillWebView ();
				home_stat.IsVisible = true;

				await Task.Delay (400);

				away_stat.setSubTitleText (selectedGame.ateam);
				away_stat.setSubTitleVisible (true);
				
				away_stat.data = selectedGame.away_stat_html;
				away_stat.data_height = selectedGame.stat_html_height;

				away_stat.fillWebView ();
				away_stat.IsVisible = true;

			} else {
			
				home_stat.IsVisible = false;
				away_stat.IsVisible = false;

			}

			spinner.IsVisible = false;
			spinner.IsRunning = false;

			IsBusy = false;
		
		}

		public void Reload()
		{
			IsBusy = true;
			reloadGame(selectedGame_id);
		}

		void Handle_Scrolled(object sender, Xamarin.Forms.ScrolledEventArgs e)
		{
			// The hider shows until the view is within 20 units of the bottom, e.g. content 1500
			// and Height 700 hide it once ScrollY reaches 780.
			bottomHider.IsVisible = e.ScrollY < rootScoll.ContentSize.Height - Height - 20;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// Drops FFImageLoading's memory cache and forces a collection each time the page is
			// left.
			ImageService.Instance.InvalidateCacheAsync(CacheType.Memory);
			GC.Collect();
		}

		void home_stat_WVAction (object sender, string e)
		{
			Device.BeginInvokeOnMainThread (() => {

				// A message such as "player:42" is split on ':' and "42" is passed to OnePlayer; a
				// message with no text after the first ':' is ignored.
				if (e.Contains ("player")) {

					var parameters = e.Split (new char[] { ':' }).ToList ();

					MainPage rootMaster = Application.Current.MainPage as MainPage;

					if (parameters.Count > 1 && !string.IsNullOrEmpty (parameters [1])) {

						if (rootMaster != null) {

							rootMaster.rootNavigationPage.Navigation.PushAsync (new OnePlayer (parameters[1]));

						}

					}

				}

			});

		}

		void away_stat_WVAction (object sender, string e)
		{
			// Same handling as the home panel, for messages from the away statistics view.
			Device.BeginInvokeOnMainThread (() => {

				if (e.Contains ("player")) {

					var parameters = e.Split (new char[] { ':' }).ToList ();

					MainPage rootMaster = Application.Current.MainPage as MainPage;

					if (parameters.Count > 1 && !string.IsNullOrEmpty (parameters [1])) {

						if (rootMaster != null) {

							rootMaster.rootNavigationPage.Navigation.PushAsync (new OnePlayer (parameters[1]));

						}

					}

				}

			});

		}

	}
}
