/*
 * Checks the model classes' computed display properties and the main tab page's tab switching,
 * using the league app fixture shared through its collection. GameClass is checked for its result
 * text, its TV icon, its day of month, its bet offer and its colours. The colour checks depend on
 * the static Settings._favorite_team, so that test sets the field and then clears it again for
 * later tests in the same collection.
 */
using System.IO;
using System.Linq;
using BetterTabControls;
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Elements;
using MasterDetailPageNavigation.Pages;
using Xamarin.Forms;
using Xunit;

namespace MasterDetailPageNavigation.Tests
{
    [Collection(LeagueAppCollection.Name)]
    public class ClassesTests
    {
        readonly LeagueAppFixture app;

        public ClassesTests(LeagueAppFixture app) => this.app = app;

        /// <summary>
        /// State 1 shows the time; states 2 and 3 show "hresult - aresult" (here "52 - 50"), and
        /// only state 2 gets the TV icon.
        /// </summary>
        [Theory]
        [InlineData(1, "20:30", false)]
        [InlineData(2, "52 - 50", true)]
        [InlineData(3, "52 - 50", false)]
        public void Game_ShowsTheTimeBeforeItAndTheScoreOnceStarted_TvWhileLive(int state, string result, bool tv)
        {
            var g = new GameClass { gamestate = state, date = "2024-03-07 20:30:00", time = "20:30", hresult = "52", aresult = "50" };

            Assert.Equal(result, g.getResult);
            Assert.Equal(tv ? "tv.png" : null, g.gameTV);
            // The day is the two-digit day taken from the date "2024-03-07 20:30:00".
            Assert.Equal("07", g.day);
        }

        [Fact]
        public void Game_OffersABetOnlyWithTextAndALinkForThisPlatform()
        {
            // A bet is offered only with both the text and the Android link; an iOS link alone or
            // a link without text gives false.
            Assert.True(new GameClass { pariez_text = "Parier", pariez_link_android = "https://b/1" }.getPariez);
            Assert.False(new GameClass { pariez_text = "Parier", pariez_link_ios = "https://b/1" }.getPariez);
            Assert.False(new GameClass { pariez_link_android = "https://b/1" }.getPariez);
        }

        [Fact]
        public void GamesAndStandingsOfTheFavouriteTeam_HaveTheFavouriteColours()
        {
            // Removes the saved data file and the in-memory favourite so no earlier favourite
            // colours the first checks.
            File.Delete(Path.Combine(app.DataFolder, Settings.DataFilename));
            Settings._favorite_team = null;
            var home = new GameClass { hid = 1, aid = 2 };
            Assert.Equal(MyColors.white, home.getFavBG);
            Assert.Equal(MyColors.white, new StandingClass { team_id = 1 }.getFavBG);

            Settings._favorite_team = new TeamClass { id = 1 };
            var away = new GameClass { hid = 3, aid = 1 };
            var other = new GameClass { hid = 2, aid = 3 };
            // Team 1 as home or away makes a game blue with white date, line and title and orange
            // details.
            foreach (var g in new[] { home, away })
                Assert.Equal(new[] { MyColors.blue, MyColors.white, MyColors.white, MyColors.white, MyColors.orange },
                    new[] { g.getFavBG, g.getDateColor, g.getVLineColor, g.getTitleColor, g.getDetailsColor });
            // A game without the favourite keeps a white background with blue, orange and black
            // parts.
            Assert.Equal(new[] { MyColors.white, MyColors.blue, MyColors.orange, MyColors.black, MyColors.blue },
                new[] { other.getFavBG, other.getDateColor, other.getVLineColor, other.getTitleColor, other.getDetailsColor });

            var fav = new StandingClass { team_id = 1 };
            var rival = new StandingClass { team_id = 2 };
            Assert.Equal((MyColors.blue, MyColors.white), (fav.getFavBG, fav.getDetailsColor));
            Assert.Equal((MyColors.white, MyColors.blue), (rival.getFavBG, rival.getDetailsColor));
            // The standing's logo matches the logo a TeamClass with the same id gives.
            Assert.Equal(new TeamClass { id = 2 }.logo, rival.logo);
            // Cleared so later tests in the shared collection start with no favourite.
            Settings._favorite_team = null;
        }

        [Fact]
        public void Tabs_ShowTheFirstTabAtStartAndTheTabInTheTappedButtonsColumn()
        {
            var page = app.StartApp().mainTabPage;
            // Skips the favourite team choice so the tabs page is the one shown.
            LeagueAppFixture.Do("tap Ignorer");
            var tabs = page.FindByName<BetterTabs>("TabPages");
            var all = page.FindByName<Grid>("tabsGrid").Children.OfType<BetterTab>().ToList();
            var buttons = page.FindByName<Grid>("bottomButtons").Children.OfType<TabButton>().ToList();
            Assert.Equal("Main", tabs.SelectedTab.pageName);
            Assert.Equal(new[] { tabs.SelectedTab }, all.Where(t => t.IsVisible));
            Assert.Equal(new[] { buttons[0] }, buttons.Where(b => b.Icon_pluged));

            LeagueAppFixture.Do("tap Calendrier");
            Assert.Equal("Calendario", tabs.SelectedTab.pageName);
            Assert.Equal(new[] { tabs.SelectedTab }, all.Where(t => t.IsVisible));
            // The third button (index 2) opens the calendar tab and becomes the selected tab
            // button.
            Assert.Equal(new[] { buttons[2] }, buttons.Where(b => b.Icon_pluged));
            Assert.Same(buttons[2], tabs.SelectedTabButton);
            // The page title is the button's label with two leading spaces.
            Assert.Equal("  Calendrier", page.Title);
        }
    }
}
