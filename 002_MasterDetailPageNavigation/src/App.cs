/*
 * Holds the app's shared state and start-up sequence. The constructor shows a splash page and
 * configures analytics, then a background task builds the toolbar items, creates empty data
 * collections, wires the shared tap handlers and requests leagues, teams and rounds. After that it
 * swaps in MainPage on the UI thread. Taps and toolbar commands go through NewsClicked,
 * ToppOffTeamClicked, PlayerClicked and ToolbarRightItemClicked, which only push a page when
 * Application.Current.MainPage is a MainPage. A 30-second timer then re-requests games for the
 * selected league until the app ends.
 */
using System;
using System.Collections.Generic;
using MasterDetailPageNavigation.Classes;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.GoogleAnalytics.Abstractions;
using System.Linq;
using Plugin.DeviceOrientation;
using System.Diagnostics;
using MasterDetailPageNavigation.Elements;
using MasterDetailPageNavigation.Pages;
using FFImageLoading.Forms;
using PCLStorage;
using FFImageLoading;
using FFImageLoading.Work;
using FFImageLoading.Config;
using System.IO;

namespace MasterDetailPageNavigation
{
    /// <summary>
    /// Every data collection is static, so all pages read the same instances. Apart from videos,
    /// they stay null until loadApp assigns fresh empty ones, so code that reads them before
    /// start-up finishes must cope with null.
    /// </summary>
    public class App : Application
    {
        public static string version = "1.0.0";
        public static Dictionary<int, LeagueClass> leagues { get; set; }
        public static Dictionary<int, RoundClass> rounds { get; set; }
        public static Dictionary<int, TeamClass> teams { get; set; }
        public static Dictionary<int, NewsClass> news { get; set; }
        public static List<NewsClass> highlights { get; set; }
        public static Dictionary<int, GameClass> games { get; set; }
        public static Dictionary<int, StandingClass> standings { get; set; }
        public static Dictionary<string, PlayerClass> players { get; set; }
        public static Dictionary<int, TopPeople> toppeoples { get; set; }
        public static Dictionary<int, GalleryClass> gallerys { get; set; }
        public static Dictionary<string, TopOffClass> topoffs { get; set; }
        public static Dictionary<string, TopOffClass> topoffseason { get; set; }
        /// <summary>
        /// Created at declaration and never reset by loadApp, unlike the other collections.
        /// </summary>
        public static Dictionary<int, VideoClass> videos = new Dictionary<int, VideoClass>();
        /// <summary>
        /// These three recognizers are shared by every view that attaches them, and their
        /// TappedCallback is only assigned inside loadApp.
        /// </summary>
        public static TapGestureRecognizer news_tapp_rec = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
        public static TapGestureRecognizer toppoff_team_tap = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
        public static TapGestureRecognizer player_tap = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };

        /// <summary>
        /// Chosen by loadApp. It stays null when no leagues exist, which skips the team, round and
        /// game requests and leaves the header colour at its fallback.
        /// </summary>
        public static LeagueClass selectedLeague { get; set; }
        /// <summary>
        /// Both items stay null until loadApp builds them on the background start-up task.
        /// </summary>
        public static ToolbarItem gear = null;
        public static ToolbarItem share = null;

        /// <summary>
        /// Always passes state 1, so this button shares no matter what toolbarState the tab page
        /// holds.
        /// </summary>
        public static Xamarin.Forms.Command share_command = new Xamarin.Forms.Command
            (
                (sender) =>
                {
                    App.ToolbarRightItemClicked(1);
                }
            );

        public static Xamarin.Forms.Command settings_command = new Xamarin.Forms.Command
            (
                (sender) =>
                {
                    App.ToolbarRightItemClicked(0);
                }
            );

        /// <summary>
        /// Returns false only when the main page is not a MainPage, for example while the splash is
        /// showing; otherwise it returns true. With state null the action follows the tab page's
        /// toolbarState, so one toolbar slot can switch meaning: 0 pushes Settings, 1 opens the
        /// share sheet, and any other value does nothing.
        /// </summary>
        public static async Task<bool> ToolbarRightItemClicked(int? state = null)
        {
            MainPage mp = Application.Current.MainPage as MainPage;
            if(mp == null) {
                return false;
            }
            var current_state = mp.mainTabPage.toolbarState;
            if (state != null)
            {
                current_state = state.Value;
            }
            switch (current_state)
            {
                case 0://settings
                    mp.rootNavigationPage.Navigation.PushAsync(new Settings());
                    break;
                case 1://share
                    // action holds the text of the chosen button. Cancel or dismissing the sheet
                    // matches neither case below, so nothing opens.
                    var action = await mp.rootNavigationPage.CurrentPage.DisplayActionSheet("Share", "Cancel", null, "Twitter", "Facebook");
                    string socialurl;
                    switch (action)
                    {
                        case "Twitter":
                            socialurl = "https://twitter.com/share?text=";
                            // On any page other than OneNews, the bare share URL opens with no
                            // text. On a OneNews page whose news is null, the share is dropped and
                            // the method returns true.
                            if (mp.rootNavigationPage.CurrentPage is OneNews)
                            {
                                OneNews on = (OneNews)mp.rootNavigationPage.CurrentPage;
                                if (on.news != null)
                                {
                                    // EscapeDataString keeps the query intact: a title "A & B"
                                    // becomes "A%20%26%20B", so the ampersand cannot start a new
                                    // parameter.
                                    socialurl += Uri.EscapeDataString(on.news.title);
                                    socialurl += "&url=";
                                    socialurl += Uri.EscapeDataString(on.news.url);
                                    socialurl += "&hashtags=welvolia,WelvoLiaA";

                                }
                                else {
                                    return true;
                                }
                            }

                            Device.OpenUri(new Uri(socialurl));
                            break;
                        case "Facebook":
                            socialurl = "https://www.facebook.com/sharer/sharer.php?u=";
                            if (mp.rootNavigationPage.CurrentPage is OneNews)
                            {
                                OneNews on = (OneNews)mp.rootNavigationPage.CurrentPage;
                                if (on.news != null)
                                {
                                    socialurl += Uri.EscapeDataString(on.news.url);
                                }
                                else
                                {
                                    return true;
                                }
                            }
                            Device.OpenUri(new Uri(socialurl));
                            break;
                    }
                    break;
            }
            return true;
        }

        public static Color selectedHeaderColor
        {
            get
            {
                // Uses the league's hex colour when one is set; with no league or an empty colour
                // it falls back to the fixed dark blue.
                return (selectedLeague != null && !String.IsNullOrEmpty(selectedLeague.color) ? Color.FromHex(selectedLeague.color) : Color.FromHex("#183373"));
            }
        }

        public App()
        {
            // The splash is shown at once, while the data loads on a background task.
            MainPage = new Splash();

            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.TrackingId = "UA-XXXXXXXX-X";
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.AppId = "com.garromex.sollezo";
            if (Device.RuntimePlatform == "Android")
            {
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.AppName = "SOLLEZO - Android";
            }
            if (Device.RuntimePlatform == "iOS")
            {
                Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.AppName = "SOLLEZO - iOS";
            }
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Config.AppVersion = "1.0.0.0";
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.InitTracker();
            // loadApp runs off the UI thread. The splash then stays up for a further 2.5 seconds,
            // and MainPage has to be created inside BeginInvokeOnMainThread because it builds UI.
            Task.Run(() =>
            {
                loadApp();
                Task.Delay(2500).Wait();
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainPage mp = new MainPage();
                    // With no favourite team set, SelectTeam is pushed without animation, with its
                    // skip button enabled, before MainPage is shown, so it is the first page the
                    // user sees.
                    if(Pages.Settings.favorite_team == null) {
                        SelectTeam st = new SelectTeam();
                        st.skypBtnEnabled = true;
                        mp.rootNavigationPage.Navigation.PushAsync(st, false);
                    }
                    mp.setFrameColor();
                    // The callback always returns true, so the timer repeats every 30 seconds for
                    // the life of the app.
                    Device.StartTimer(TimeSpan.FromSeconds(30), () =>
                    {
                        return periodicReaload();
                    });
                    MainPage = mp;
                });
            });
        }

        /// <summary>
        /// The collections are created before the Requests calls and before the leagues.Count
        /// check, which would throw on a null dictionary. Teams and rounds are only requested once
        /// a league has been selected from the result.
        /// </summary>
        public bool loadApp()
        {
            ImageService.Instance.Initialize();
            ImageService.Instance.Config.DownsampleInterpolationMode = InterpolationMode.High;
            ImageService.Instance.Config.FadeAnimationEnabled = false;
            ImageService.Instance.Config.FadeAnimationForCachedImages = false;
            // Cached images count as valid for one day. Durations from HTTP headers are ignored,
            // so this fixed lifetime applies everywhere.
            ImageService.Instance.Config.DiskCacheDuration = TimeSpan.FromDays(1);
            Configuration.Default.DiskCacheDuration = TimeSpan.FromDays(1);
            Configuration.Default.TryToReadDiskCacheDurationFromHttpHeaders = false;

            gear = new ToolbarItem
            {
                Command = settings_command,
                Icon = new FileImageSource { File = Device.OnPlatform("", "", "Assets") + "gear.png" },
                Priority = 0,
                CommandParameter = this
            };

            share = new ToolbarItem
            {
                Command = share_command,
                Icon = new FileImageSource { File = Device.OnPlatform("", "", "Assets") + "share.png" },
                Priority = 0,
                CommandParameter = this
            };

            leagues = new Dictionary<int, LeagueClass>();
            rounds = new Dictionary<int, RoundClass>();
            teams = new Dictionary<int, TeamClass>();
            news = new Dictionary<int, NewsClass>();
            highlights = new List<NewsClass>();
            games = new Dictionary<int, GameClass>();
            standings = new Dictionary<int, StandingClass>();
            players = new Dictionary<string, PlayerClass>();
            gallerys = new Dictionary<int, GalleryClass>();
            toppeoples = new Dictionary<int, TopPeople>();
            topoffs = new Dictionary<string, TopOffClass>();
            topoffseason = new Dictionary<string, TopOffClass>();

            // The news tap passes the tapped view itself, which NewsClicked expects to be a
            // NewsItem. The team tap passes the view's BindingContext instead.
            news_tapp_rec.TappedCallback = (sender, args) => { NewsClicked(sender, null); };
            toppoff_team_tap.TappedCallback = (sender, args) => { ToppOffTeamClicked(sender.BindingContext, null); };
            player_tap.TappedCallback = (sender, args) => {
                if (sender is Label)
                {
                    Label l = (sender as Label);
                    // Matches a label by exact name first. If that fails it moves the last word to
                    // the front and tries again, so "A B C" becomes "C A B". If both fail, p is
                    // null and PlayerClicked ignores the tap.
                    PlayerClass p = players.Values.FirstOrDefault(a => a.name == l.Text);
                    if (p == null)
                    {
                        List<string> player_name_parts = l.Text.Split(' ').ToList();
                        string reverse_name = player_name_parts[player_name_parts.Count - 1]; //last
                        player_name_parts.RemoveAt(player_name_parts.Count - 1);//removes last
                        reverse_name = reverse_name + " " + String.Join(" ", player_name_parts);
                        p = players.Values.FirstOrDefault(a => a.name == reverse_name);
                    }
                    PlayerClicked(p, null);
                    return;
                }
                // Any view that is not a Label must carry the PlayerClass as its BindingContext.
                PlayerClicked(sender.BindingContext, null); 
            };

            Requests.GetLeagues();

            if (leagues.Count > 0)
            {
                // Prefers the first league with is_default above zero. Otherwise it takes the
                // league under the first key in the dictionary's enumeration order.
                LeagueClass lc = leagues.Values.FirstOrDefault(a => a.is_default > 0);
                if (lc == null)
                {
                    lc = leagues[leagues.Keys.ToList()[0]];
                }
                selectedLeague = lc;
            }

            if (selectedLeague != null)
            {
                Requests.GetTeams(selectedLeague.id);
                Requests.GetRounds(selectedLeague.id);
            }


            return true;
        }

        /// <summary>
        /// Refreshes games only while a league is selected, and always returns true so that the
        /// timer stays alive.
        /// </summary>
        private bool periodicReaload()
        {
            if (selectedLeague != null)
            {
                Requests.GetGames(selectedLeague.id);
            }
            return true;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            // Only writes a debug line; no data is reloaded on resume.
            Debug.WriteLine("OnResume");
        }

        /// <summary>
        /// Acts only when the sender is a NewsItem and the main page is a MainPage; any other tap
        /// is silently ignored.
        /// </summary>
        public static void NewsClicked(object sender, EventArgs arg)
        {
            MainPage mp = Application.Current.MainPage as MainPage;
            NewsItem ni = sender as NewsItem;
            if(mp != null && ni != null) {
                mp.rootNavigationPage.Navigation.PushAsync(new OneNews(ni.news));
            }     
        }

        public static void ToppOffTeamClicked(object sender, EventArgs arg)
        {
            MainPage mp = Application.Current.MainPage as MainPage;
            TopOffClass toc = sender as TopOffClass;
            if(mp != null && toc != null) {
                // Opens the team identified by getTopTeamId, taken from the tapped TopOffClass
                // entry.
                mp.rootNavigationPage.Navigation.PushAsync(new OneTeam(toc.getTopTeamId));
            }
        }
        public static void PlayerClicked(object sender, EventArgs arg)
        {
            MainPage mp = Application.Current.MainPage as MainPage;
            PlayerClass p = sender as PlayerClass;
            if(mp != null && p != null) {
                mp.rootNavigationPage.Navigation.PushAsync(new OnePlayer(p.id));
            }
        }
    }
}
