/*
 * Shows one team's page. The constructor stores the team id and starts Reload, which hides the
 * content and shows a spinner while awaiting reloadTeam. reloadTeam asks Requests for the team,
 * its news and its players, then reads the results back from the shared App.teams, App.news and
 * App.players dictionaries to fill the header, news grid and player list. It then starts
 * loadingStats, which fills the statistics views one at a time. playerClicked opens a OnePlayer
 * page, and scrolling toggles a bottom overlay.
 */
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Elements;
using Plugin.GoogleAnalytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Pages
{
    public partial class OneTeam : ContentPage, IPage
    {
        public int selectedTabIndex = 0;

        public MasterDetailPageNavigation.Elements.Gallery igallery;
        public MasterDetailPageNavigation.Elements.Gallery vgallery;

        public TeamClass selectedTeam { get; set; } = null;

        public int selectedTeam_id { get; set; } = 0;

        /// <summary>
        /// Filters App.players again on every enumeration, so it reflects whatever GetPlayers last
        /// stored for selectedTeam_id.
        /// </summary>
        public IEnumerable<PlayerClass> players
        {
            get
            {
                return App.players.Values.Where(a => a.team_id == selectedTeam_id);
            }
        }

        /// <summary>
        /// InitializeComponent has to run before Reload, because Reload uses the named spinner and
        /// rootScoll elements. Reload is async void, so the constructor returns before loading
        /// finishes.
        /// </summary>
        public OneTeam(int _team)
        {
            selectedTeam_id = _team;

            InitializeComponent();
            Reload();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The view name is the team id appended to "Team/", e.g. "Team/12".
            GoogleAnalytics.Current.Tracker.SendView("Team/" + selectedTeam_id);

            loadingGallery();
        }

        public async Task reloadTeam(int? team = null)
        {
            await Task.Delay(300);

            await Requests.GetTeam(team.Value);

            // If the team is missing from App.teams after the request, selectedTeam keeps its
            // earlier value. On first load that value is null, and the method stops at the check
            // below with the spinner hidden and rootScoll still invisible.
            if (App.teams.ContainsKey(team.Value))
            {
                selectedTeam = App.teams[team.Value];
            }

            // With a null team the ?. operator leaves just the two-space prefix as the title.
            Title = "  " + selectedTeam?.sname;
            main_pager.setRightText("");
            main_pager.setLeftVisible(false);
            main_pager.setRightVisible(false);

            if (selectedTeam == null)
            {
                spinner.IsVisible = false;
                spinner.IsRunning = false;
                return;
            }

            await Requests.GetNews(null, null, null, selectedTeam.key);

            // Only cached news whose key equals the team key is added. The count check runs after
            // each item, so a grid starting empty stops at five news items.
            foreach (NewsClass news in App.news.Values)
            {
                if (news.key == selectedTeam.key)
                {
                    var newsItem = new Elements.NewsItem(news);

                    newsItem.GestureRecognizers.Add(App.news_tapp_rec);

                    topNews_grid.Children.Add(newsItem);
                }

                if (topNews_grid.Children.Count > 4)
                    break;
            }

            await Requests.GetPlayers(team.Value);

            // Clearing first keeps a repeated reload from duplicating player rows.
            players_list.Children.Clear();

            foreach (PlayerClass player in players)
            {
                PlayerItem playerItem = new PlayerItem(player);
                playerItem.GestureRecognizers.Add(App.player_tap);

                players_list.Children.Add(playerItem);
            }

            team_logo.Source = selectedTeam.logo;
            from_label.Text = selectedTeam.date_from != null ? selectedTeam.date_from : "";
            // Site, email and address are shown only when longer than four characters. A
            // three-character value such as "n/a" becomes an empty label.
            site_label.Text = selectedTeam.site != null ? (selectedTeam.site.Length > 4 ? selectedTeam.site : "") : "";
            email_label.Text = selectedTeam.email != null ? (selectedTeam.email.Length > 4 ? selectedTeam.email : "") : "";
            address_label.Text = selectedTeam.address != null ? (selectedTeam.address.Length > 4 ? selectedTeam.address : "") : "";

            spinner.IsVisible = false;
            spinner.IsRunning = false;
            rootScoll.IsVisible = true;

            // This call is not awaited, so reloadTeam returns, and Reload clears IsBusy, while the
            // stat views are still being filled.
            loadingStats();
        }

        /// <summary>
        /// Fills the stat views one after another, with a 100 ms await before each one. Every view
        /// gets its own HTML and the shared stat_html_height, and only solo_casa_stat also gets a
        /// row_height of 30. It reads selectedTeam without a null check, and reloadTeam calls it
        /// only after its own null check.
        /// </summary>
        public async Task loadingStats()
        {
            await Task.Delay(100);
             
            tutte_stat.data = selectedTeam.tutte_html; tutte_stat.data_height = selectedTeam.stat_html_height; tutte_stat.fillWebView(); tutte_stat.IsVisible = true;

            await Task.Delay(100);
             
            solo_vinte_stat.data = selectedTeam.solo_vinte_html; solo_vinte_stat.data_height = selectedTeam.stat_html_height; solo_vinte_stat.fillWebView(); solo_vinte_stat.IsVisible = true;

            await Task.Delay(100);
           
            solo_perse_stat.data = selectedTeam.solo_perse_html; solo_perse_stat.data_height = selectedTeam.stat_html_height; solo_perse_stat.fillWebView(); solo_perse_stat.IsVisible = true;

            await Task.Delay(100);

            solo_casa_stat.data = selectedTeam.solo_casa_html; solo_casa_stat.data_height = selectedTeam.stat_html_height; solo_casa_stat.row_height = 30; solo_casa_stat.fillWebView(); solo_casa_stat.IsVisible = true;

            await Task.Delay(100);

            solo_casa_vinte_stat.data = selectedTeam.solo_casa_vinte_html; solo_casa_vinte_stat.data_height = selectedTeam.stat_html_height; solo_casa_vinte_stat.fillWebView(); solo_casa_vinte_stat.IsVisible = true;

            await Task.Delay(100);

            solo_casa_perse_stat.data = selectedTeam.solo_casa_perse_html; solo_casa_perse_stat.data_height = selectedTeam.stat_html_height; solo_casa_perse_stat.fillWebView(); solo_casa_perse_stat.IsVisible = true;

            await Task.Delay(100);

            solo_fuori_stat.data = selectedTeam.solo_fuori_html; solo_fuori_stat.data_height = selectedTeam.stat_html_height; solo_fuori_stat.fillWebView(); solo_fuori_stat.IsVisible = true;

            await Task.Delay(100);

            solo_fuori_vinte_stat.data = selectedTeam.solo_fuori_vinte_html; solo_fuori_vinte_stat.data_height = selectedTeam.stat_html_height; solo_fuori_vinte_stat.fillWebView(); solo_fuori_vinte_stat.IsVisible = true;

            await Task.Delay(100);

            solo_fuori_perse_stat.data = selectedTeam.solo_fuori_perse_html; solo_fuori_perse_stat.data_height = selectedTeam.stat_html_height; solo_fuori_perse_stat.fillWebView(); solo_fuori_perse_stat.IsVisible = true;


        }

        public async Task loadingGallery()
        {
        }

        /// <summary>
        /// Content stays hidden until reloadTeam finishes. On success, reloadTeam makes rootScoll
        /// visible itself.
        /// </summary>
        public async void Reload()
        {
            this.IsBusy = true;
            this.spinner.IsVisible = true;
            this.spinner.IsRunning = true;

            this.rootScoll.IsVisible = false;
            await reloadTeam(selectedTeam_id);

            this.IsBusy = false;
        }

        public void playerClicked(object sender, EventArgs args)
        {
            // Both casts use as, so if the main page is not a MainPage or the sender is not a
            // PlayerItem, the tap does nothing.
            var mp = (Application.Current.MainPage as MainPage);
            var sender_player = (sender as Elements.PlayerItem);
            
            if (mp != null && sender_player != null)
            {
                Page destinationPage = new OnePlayer(sender_player.playerclass.id);
                mp.rootNavigationPage.PushAsync(destinationPage, true);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GC.Collect();
        }

         void Handle_Scrolled(object sender, ScrolledEventArgs e)
        {
            // The overlay stays visible while more than 40 units of content remain below the
            // viewport. For example, with content 2000 high and a page 800 high, it shows while
            // ScrollY is below 1160.
            bool visible = e.ScrollY < (this.rootScoll.ContentSize.Height - this.Height - 40);
            
            // IsVisible is assigned only when the value changes, which avoids a layout update on
            // every scroll event.
            if (this.bottomHider.IsVisible != visible)
            {
                this.bottomHider.IsVisible = visible;
            }
        }

    }
}
