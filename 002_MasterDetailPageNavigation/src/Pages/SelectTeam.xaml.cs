/*
 * Lets the user pick a favorite team from a grid of team logos for one of two leagues, found by
 * the names "PROA" and "PROB" and shown as two tabs. Each time the page appears, loadTeam clears
 * the logo grid and either rebuilds it from App.teams or, when no teams of the selected league are
 * cached, starts a background request and rebuilds on the main thread once it returns. Tab taps
 * switch the league and reload. A logo tap finds the team by its logo URI, stores it as the
 * favorite, pops the root navigation page, broadcasts "TeamSelected" and registers the favorite
 * with the push token.
 */
using FFImageLoading.Forms;
using MasterDetailPageNavigation.Classes;
using Plugin.FirebasePushNotification;
using Plugin.GoogleAnalytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace MasterDetailPageNavigation.Pages
{
    public partial class SelectTeam : ContentPage
    {
        /// <summary>
        /// When true, OnAppearing shows the skip button, which pops back without a choice, so set
        /// it before the page appears.
        /// </summary>
        public bool skypBtnEnabled = false;
        /// <summary>
        /// Null means no league has been chosen yet, and the selectedLeague getter then picks a
        /// default; the tab handlers write this field directly.
        /// </summary>
        public LeagueClass _selectedLeague;
        /// <summary>
        /// One recognizer is kept for the page's lifetime so the skip button gets it only once
        /// across appearances.
        /// </summary>
        TapGestureRecognizer ger = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
        public SelectTeam()
        {
            InitializeComponent();
            BindingContext = this;
        }
        public LeagueClass proa
        {
            get
            {
                // Looked up on every read, so it follows App.leagues and is null when no league
                // has that name.
                return App.leagues.Values.FirstOrDefault(a => a.name == "PROA");
            }
        }
        public LeagueClass prob
        {
            get
            {
                return App.leagues.Values.FirstOrDefault(a => a.name == "PROB");
            }
        }
        public LeagueClass selectedLeague
        {
            get
            {
                // The default is PROA if it exists, otherwise PROB, which may also be null; once a
                // non-null league is stored it stays until a tab changes it.
                if (_selectedLeague == null)
                {//default
                    if (proa != null)
                    {
                        _selectedLeague = proa;
                    }
                    else
                    {
                        _selectedLeague = prob;
                    }
                }
                return _selectedLeague;
            }
            set
            {
                _selectedLeague = value;
            }
        }
        public bool proa_is_selected
        {
            get
            {
                if (selectedLeague == null || selectedLeague.name != "PROA")
                {
                    return false;
                }
                return true;
            }
        }
        public bool prob_is_selected
        {
            get
            {
                if (selectedLeague == null || selectedLeague.name != "PROB")
                {
                    return false;
                }
                return true;
            }
        }
        public string proa_bg
        {
            get
            {
                // The PROA tab is colored unless PROB is explicitly selected, so with neither
                // league selected it still shows the PROA color or the fallback hex; with PROB
                // selected it turns white.
                if (proa_is_selected || !prob_is_selected)
                {//default
                    if (proa != null)
                    {
                        return proa.color;
                    }
                    return "#375899";
                }
                return "#ffffff";
            }
        }
        public string prob_bg
        {
            get
            {
                // Unlike PROA, the PROB tab is colored only when PROB is the selected league.
                if (prob_is_selected)
                {
                    if (prob != null)
                    {
                        return prob.color;
                    }
                    return "#a40101";
                }
                return "#ffffff";
            }
        }
        public string proa_name
        {
            get
            {
                if (proa != null)
                {
                    return proa.app_name;
                }
                return "";
            }
        }
        public string prob_name
        {
            get
            {
                if (prob != null)
                {
                    return prob.app_name;
                }
                return "";
            }
        }
        private async Task<bool> Get()
        {
            // This runs off the UI thread through Task.Factory.StartNew, so FillPage and the
            // spinner are handed to the main thread, and FillPage then reads App.teams again.
            var result = await Requests.GetTeamsAsync(selectedLeague.id);
            Device.BeginInvokeOnMainThread(() =>
            {
                FillPage();
                spinner.IsRunning = false;
            });

            return result;
        }

        bool FillPage()
        {
            System.GC.Collect();
            // A single recognizer is shared by every logo; the sender tells which image was
            // tapped.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                var img = (CachedImage)s;
                if (img != null)
                {
                    favChanged(img);
                }
            };

            if (selectedLeague != null)
            {
                var index = 0;
                // Teams appear in the order App.teams yields them.
                foreach (var t in App.teams.Values.Where(a => a.league_id == selectedLeague.id).ToList())
                {
                    var cachedImage = new FFImageLoading.Forms.CachedImage()
                    {
                        Source = t.logo,
                        Aspect = Aspect.AspectFit,
                        DownsampleToViewSize = true,

                        GestureRecognizers = {
                            tap
                        }
                    };
                    // Four logos per row, starting at row 1 and column 1; for example index 5
                    // lands in column 2, row 2.
                    Grid.SetColumn(cachedImage, (index % 4) + 1);
                    Grid.SetRow(cachedImage, (index / 4) + 1);
                    images_grid.Children.Add(cachedImage);
                    index++;
                }
            }

            proa_tab.BackgroundColor = Color.FromHex(proa_bg);
            prob_tab.BackgroundColor = Color.FromHex(prob_bg);
            proa_label.Text = proa_name;
            // The selected tab gets white text on its colored background, the other its league
            // color on white; a missing league also gets white, so proa.color is never read on
            // null.
            proa_label.TextColor = (proa_is_selected || proa == null) ? Color.White : Color.FromHex(proa.color);
            prob_label.Text = prob_name;
            prob_label.TextColor = (prob_is_selected || prob == null) ? Color.White : Color.FromHex(prob.color);
            return true;
        }

        protected override void OnAppearing()
        {

            if (skypBtnEnabled)
            {
                // The callback is replaced on each appearance while the Contains check keeps the
                // recognizer from being added twice.
                ger.TappedCallback = (sender, args) =>
                                 {

                                     var mainPage = Application.Current.MainPage as MainPage;
                                     if (mainPage != null)
                                     {
                                         mainPage.rootNavigationPage.Navigation.PopAsync(true);

                                     }
                                 };
                if (!skipSelectBtn.GestureRecognizers.Contains(ger))
                    skipSelectBtn.GestureRecognizers.Add(ger);
                skipSelectBtn.IsVisible = true;
            }
            else
            {
                skipSelectBtn.IsVisible = false;

            }

            // Rebuilding on every appearance keeps the grid in step with App.teams and the current
            // selection.
            loadTeam();
        }
        public void loadTeam()
        {
            var teams = App.teams.Values.Where(a => a.league_id == selectedLeague.id).ToList();
            var stored_images = images_grid.Children.OfType<CachedImage>().ToList();
            // Only the logo images are removed, so the other children of images_grid stay in
            // place.
            if (stored_images.Count > 0)
            {

                foreach (var img in stored_images)
                {
                    images_grid.Children.Remove(img);
                }
            }
            if (teams.Count == 0)
            {

                spinner.IsRunning = true;


                // The task is not awaited; Get stops the spinner after the grid is redrawn.
                Task.Factory.StartNew(() => { Get(); });
            }
            else
            {
                FillPage();
            }

        }
        void Proa_Handle_Tapped(object sender, System.EventArgs e)
        {
            // Tapping the tab that is already active skips the rebuild.
            if (_selectedLeague != proa)
            {
                _selectedLeague = proa;
                loadTeam();
            }
        }

        void Prob_Handle_Tapped(object sender, System.EventArgs e)
        {
            if (_selectedLeague != prob)
            {
                _selectedLeague = prob;
                loadTeam();
            }
        }

        void favChanged(FFImageLoading.Forms.CachedImage img)
        {
            // The tapped image's URI is the only link back to its team; it is matched against each
            // team's logo, so teams sharing a logo resolve to the first match.
            var uri = img.Source.GetValue(UriImageSource.UriProperty);
            string uri_string = uri.ToString();
            TeamClass team = App.teams.Values.FirstOrDefault(a => a.logo == uri_string);
            if (team != null)
            {
                Settings.favorite_team = team;
                var mainPage = Application.Current.MainPage as MainPage;
                if (mainPage != null)
                {
                    mainPage.rootNavigationPage.Navigation.PopAsync(true);

                }

                // The pop is started but not awaited before the message goes out.
                MessagingCenter.Send<Page>(this, "TeamSelected");

                addFavTeam();
            }
        }
        void addFavTeam()
        {
            string token = CrossFirebasePushNotification.Current.Token;
            // Registration uses App.selectedLeague, not this page's selected league, and is
            // skipped when either it or the favorite team is null.
            if (App.selectedLeague != null && Settings.favorite_team != null) Requests.AddToFavorite(App.selectedLeague.id, Settings.favorite_team.id, token, App.version);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            System.GC.Collect();
        }

    }
}
