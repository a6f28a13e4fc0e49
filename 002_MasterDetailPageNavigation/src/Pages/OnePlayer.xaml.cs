/*
 * Shows one player's details on a Xamarin.Forms page. The constructor keeps the player id. Each
 * time the page appears, it logs a view and starts Reload. Reload keeps IsBusy set while
 * reloadPlayer fetches the player through Requests.GetPlayer, reads it from the App.players cache,
 * and fills the labels, pager and stats web view in short delayed steps before hiding the spinner.
 */
using System;

using Xamarin.Forms;
using MasterDetailPageNavigation.Classes;
using FFImageLoading.Forms;
using MasterDetailPageNavigation.Elements;
using System.Threading.Tasks;
using Plugin.GoogleAnalytics;

namespace MasterDetailPageNavigation.Pages
{
    public partial class OnePlayer : ContentPage, IPage
    {
        public int selectedTabIndex;
		public PlayerClass SelectedPlayer { get; set; }
		public string selectedPlayer_id { get; set; }

        public OnePlayer(string player)
        {
            selectedPlayer_id = player;

            InitializeComponent();

            this.ToolbarItems.Add(App.gear);
        }

        protected override void OnAppearing()
        {
			base.OnAppearing();
            GoogleAnalytics.Current.Tracker.SendView("Player/" + selectedPlayer_id);
			Reload();
        }

		public async Task reloadPlayer(String player_id = null)
		{
			
			// Get player's data if necessary

			await Requests.GetPlayer(player_id);

			// When the key is absent, SelectedPlayer keeps whatever value it already had, so the
			// null check below stops only when no player was ever loaded.
			if (App.players.ContainsKey(player_id))
			{
				SelectedPlayer = App.players[player_id];
			}

			if (SelectedPlayer == null)
			{
				spinner.IsVisible = false;
				spinner.IsRunning = false;
				return;
			}

			await Task.Delay(200);
			this.Title = "  " + SelectedPlayer.name;
            
			var mpage = Application.Current.MainPage as MainPage;
			if (mpage != null)
				mpage.mainTabPage.Title = SelectedPlayer.name;

			// Display Player's Information

			playerImage.Source = ImageSource.FromUri(new Uri(SelectedPlayer.image));
			teamLogo.Source = SelectedPlayer.timage;

			country_label.Text = SelectedPlayer.country;
			city_label.Text = SelectedPlayer.city;
			born_label.Text = SelectedPlayer.born;
			no_label.Text = SelectedPlayer.no.ToString();
			position_label.Text = SelectedPlayer.position;
			length_label.Text = SelectedPlayer.length;
			weight_label.Text = SelectedPlayer.weight;

			playerDetails_grid.IsVisible = true;

			// The right pager tab appears only when the career text is longer than 10 characters.
			if (SelectedPlayer.carrier.Length > 10)
			{
				normal_pager.setRightText("CARRIERA");
				normal_pager.setLeftVisible(false);
				normal_pager.setRightVisible(true);
			}

			await Task.Delay(300);

			player_stat.data = SelectedPlayer.stat_html;
			player_stat.data_height = SelectedPlayer.stat_html_height;
			player_stat.fillWebView();

			statHeader.IsVisible = true;
			player_stat.IsVisible = true;

			await Task.Delay(300);

			// Hide Spinner
			spinner.IsVisible = false;
			spinner.IsRunning = false;
		}

		/// <summary>
		/// Being async void, it is not awaited by OnAppearing, so IsBusy stays true until the load
		/// finishes.
		/// </summary>
		public async void Reload()
		{
			this.IsBusy = true;

			await reloadPlayer(selectedPlayer_id);

			this.IsBusy = false;
		}

        protected override void OnDisappearing()
        {
            rootGrid = null;
            base.OnDisappearing();

            GC.Collect();
        }


        void Handle_Scrolled(object sender, ScrolledEventArgs e)
        {
			// With content height 1000 and page height 600, bottomHider stays visible while
			// ScrollY is below 380, that is, more than 20 units from the bottom.
			bottomHider.IsVisible = e.ScrollY < (rootScoll.ContentSize.Height - (this.Height) - 20);
        }
    }
}
