/*
 * Starts the app anew for each test and checks the splash screen, the league loading, the
 * favourite team choice, the home screen's links, the league switch, the settings and the timed
 * reload. The favourite team moves through the app, a file in the fixture's data folder and the
 * server. One test checks all three places, then restarts with the file kept to see the choice
 * restored. Tree flattens the element tree so views can be found by their type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using CarouselView.FormsPlugin.Abstractions;
using MasterDetailPageNavigation.Elements;
using MasterDetailPageNavigation.Pages;
using Xamarin.Forms;
using Xunit;

namespace MasterDetailPageNavigation.Tests
{
    [Collection(LeagueAppCollection.Name)]
    public class StartupTests
    {
        readonly LeagueAppFixture app;

        public StartupTests(LeagueAppFixture app) => this.app = app;

        /// <summary>
        /// Pre-order walk: each element comes before its logical children, searched recursively.
        /// </summary>
        internal static IEnumerable<Element> Tree(Element e) => e.LogicalChildren.SelectMany(Tree).Prepend(e);

        [Fact]
        public void Start_ShowsTheSplashLoadsTheLeagueAndAsksForAFavouriteTeam_IgnorerGoesHome()
        {
            var main = app.StartApp();

            // The splash is the screen captured right after loading, before MainPage is shown.
            Assert.Contains("<http://media.league.example/img/splash.png>", app.SplashScreen);
            Assert.Equal("PROA", App.selectedLeague.name);
            Assert.NotEmpty(App.teams);
            Assert.NotEmpty(App.rounds);
            var screen = Forms.Screen();
            Assert.Contains("== Choisis une équipe ==", screen);

            screen = LeagueAppFixture.Do("tap Ignorer");
            Assert.Contains("== Accueil ==", screen);
            Assert.Contains("Lyon Lions", screen);
            // Skipping the choice pushes nothing onto the root navigation stack.
            Assert.Single(main.rootNavigationPage.Navigation.NavigationStack);
        }

        [Fact]
        public void FavouriteTeam_LeagueTabsSwitchLogos_TappedLogoIsSavedSentMarkedAndKeptOnNextStart()
        {
            var main = app.StartApp();
            // The Pro B tab shows its league's logos, and Pro A hides them again.
            Assert.Contains("team-logo/12.png>", LeagueAppFixture.Do("tap Pro B"));
            var screen = LeagueAppFixture.Do("tap Pro A");
            Assert.DoesNotContain("team-logo/12.png>", screen);

            // Tapping logo 1.png picks team 1, which is then saved, sent to the server and marked.
            screen = LeagueAppFixture.Do("tap 1.png");
            Assert.Contains("== Accueil ==", screen);
            Assert.Contains("Lyon Lions", File.ReadAllText(Path.Combine(app.DataFolder, Settings.DataFilename)));
            // The server's Favorites list ends with the team just chosen.
            var favorites = JsonNode.Parse(new HttpClient().GetStringAsync(app.Url + "?f=Favorites").Result).AsArray();
            Assert.Equal(1, (int)favorites[^1]["team"]);
            var rows = Tree(main).OfType<ClassificaItem>().ToList();
            Assert.Equal(MyColors.blue, rows.Single(r => r.standing.team_id == 1).BackgroundColor);
            Assert.Equal(MyColors.white, rows.First(r => r.standing.team_id != 1).BackgroundColor);
            Assert.Equal(MyColors.blue, Tree(main).OfType<CalendarItem>().First(c => c.gameclass.hid == 1 || c.gameclass.aid == 1).BackgroundColor);

            // Clears the in-memory favourite, so the restart can only restore it from the kept
            // file.
            Settings._favorite_team = null;
            main = app.StartApp(keepSaved: true);
            Assert.Contains("== Accueil ==", Forms.Screen());
            Assert.Single(main.rootNavigationPage.Navigation.NavigationStack);
            Assert.Equal("Lyon Lions", Settings.favorite_team.name);
        }

        [Fact]
        public void Home_HighlightLeaguePickerStandingsAndTopCardsOpenTheirPages()
        {
            var main = app.StartApp();
            LeagueAppFixture.Do("tap Ignorer");
            Page Shown() => main.rootNavigationPage.CurrentPage;

            // Moves the carousel to the second highlight on the UI thread so that its title can be
            // tapped.
            Forms.Invoke(() => Tree(main).OfType<CarouselViewControl>().Single().Position = 1);
            LeagueAppFixture.Do("tap " + App.highlights[1].title);
            Assert.Same(App.highlights[1], Assert.IsType<OneNews>(Shown()).news);
            LeagueAppFixture.Do("back");

            // The standings label opens the team ranked first in the current round.
            int first = App.standings.Values.Single(s => s.current == 1 && s.position_string == "1").team_id;
            LeagueAppFixture.Do("tap name_label");
            Assert.Equal(first, Assert.IsType<OneTeam>(Shown()).selectedTeam_id);
            LeagueAppFixture.Do("back");

            // The current top card's team image opens that card's team, and a player name opens
            // the player.
            var top = App.topoffs.Values.First(t => t.current == 1);
            LeagueAppFixture.Do("tap team_image");
            Assert.Equal(top.getTopTeamId, Assert.IsType<OneTeam>(Shown()).selectedTeam_id);
            LeagueAppFixture.Do("back");
            var player = top.peoples.Values.Last();
            LeagueAppFixture.Do("tap " + player.name);
            Assert.Equal(player.player_id, Assert.IsType<OnePlayer>(Shown()).selectedPlayer_id);
            LeagueAppFixture.Do("back");

            // Picking Pro B reloads games, standings and top players with only teams above id 10
            // and recolours the navigation bar.
            var screen = LeagueAppFixture.Do("pick Pro B");
            Assert.Equal("PROB", App.selectedLeague.name);
            Assert.Contains("Rouen Renards", screen);
            Assert.DoesNotContain("Lyon Lions", screen);
            Assert.True(App.games.Count > 0 && App.games.Values.All(g => g.hid > 10 && g.aid > 10));
            Assert.True(App.standings.Count > 0 && App.standings.Values.All(s => s.team_id > 10));
            Assert.True(App.topoffs.Count > 0 && App.topoffs.Values.SelectMany(t => t.peoples.Values).All(p => p.team_id > 10));
            Assert.Equal(Color.FromHex("#a40101"), main.rootNavigationPage.BarBackgroundColor);
        }

        [Fact]
        public void Settings_ShowsNoTeamThenTheOneItsButtonChooses()
        {
            app.StartApp();
            LeagueAppFixture.Do("tap Ignorer");

            var screen = LeagueAppFixture.Do("tap gear.png");
            // With no favourite, the settings show "-".
            Assert.Contains("Équipe favorite:\n-\n", screen);
            screen = LeagueAppFixture.Do("tap Changer d'équipe favorite");
            Assert.Contains("== Choisis une équipe ==", screen);
            // Opened from the settings, the team choice has no skip button.
            Assert.DoesNotContain("Ignorer", screen);

            screen = LeagueAppFixture.Do("tap 2.png");
            Assert.Contains("Équipe favorite:", screen);
            Assert.Contains("Monaco Marins", screen);
        }

        [Fact]
        public void Games_ReloadEveryThirtySeconds()
        {
            app.StartApp();
            LeagueAppFixture.Do("tap Ignorer");
            var live = App.games.Values.Single(g => g.gamestate == 2);
            string score = live.getResult;

            // Advancing the clock by 30 seconds triggers a reload, after which the live game's
            // score differs.
            Forms.AdvanceClock(TimeSpan.FromSeconds(30));
            Forms.Settle();
            Assert.NotEqual(score, App.games[live.id].getResult);
        }
    }
}
