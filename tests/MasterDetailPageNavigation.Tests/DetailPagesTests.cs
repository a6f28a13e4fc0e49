/*
 * Drives the running app through text commands and follows the detail pages reached from the
 * calendar, the standings, a team and a player. Show, imported from TabsAndMenuTests, takes a
 * command and the text expected on screen, and returns the screen text for the assertions. Each
 * test first restarts the app at its home screen. It then checks the rendered text, the page type
 * now on top of the root navigation page, and the links the platform recorded as opened.
 */
using System.Linq;
using System.Text.RegularExpressions;
using MasterDetailPageNavigation.Pages;
using Xamarin.Forms;
using Xunit;
using static MasterDetailPageNavigation.Tests.TabsAndMenuTests;

namespace MasterDetailPageNavigation.Tests
{
    [Collection(LeagueAppCollection.Name)]
    public class DetailPagesTests
    {
        readonly LeagueAppFixture app;
        /// <summary>
        /// Set by Home at the start of every test, because each restart gives a new MainPage.
        /// </summary>
        MainPage main;

        public DetailPagesTests(LeagueAppFixture app) => this.app = app;

        void Home() => main = app.Home();

        /// <summary>
        /// Fails unless the page on top of the root navigation page is a T, and returns it typed so
        /// its ids can be checked.
        /// </summary>
        T Shown<T>() where T : Page => Assert.IsType<T>(main.rootNavigationPage.CurrentPage);

        [Fact]
        public void Calendar_PagesRounds_FinishedGameOpensOneGame_LiveItsStream_BetItsLink()
        {
            Home();
            Show("tap Calendrier", "78 - 82");
            // The right arrow moves from the current round to the next one, round 5, whose game
            // has not started and shows its hour.
            var screen = Show("tap rightarrowc.png", "18:30");
            Assert.Contains("Journée 5", screen);
            // Carriage returns are removed so the two team names match across one line break on
            // any line ending.
            Assert.Contains("Paris Pionniers\nNantes Navigateurs", screen.Replace("\r", ""));
            LeagueAppFixture.Do("tap Parier sur ce match");
            Show("tap leftarrowc.png", "78 - 82");
            LeagueAppFixture.Do("tap Paris Pionniers");
            // Both links are recorded in the order tapped: the bet link carries os=android, and
            // the live game opens its stream link.
            Assert.Equal(new[] { "https://paris.league.example/match/1013?os=android", "http://streams.example/?fra_1011" }, Forms.OpenedUris);

            LeagueAppFixture.Do("tap Nantes Navigateurs");
            Assert.Equal(1010, Shown<OneGame>().selectedGame_id);
        }

        [Fact]
        public void CalendarGames_BeforePlayShowsItsHourAndOpensNothing_OnlyTheLiveOneShowsTv()
        {
            Home();
            var screen = Show("tap Calendrier", "78 - 82");
            // A game that has not started shows its hour and the bet button in place of a score.
            Assert.Contains("Monaco Marins\nDijon Ducs\n20:30\nParier sur ce match", screen.Replace("\r", ""));
            Assert.Matches("Paris Pionniers\nCholet Chênes\n\\d+ - \\d+\n<tv.png>", screen.Replace("\r", ""));
            // Only the live game carries the TV marker.
            Assert.Single(Regex.Matches(screen, "<tv.png>"));
            LeagueAppFixture.Do("tap Monaco Marins");
            // Tapping a game that has not started pushes no page and opens no link.
            Assert.Single(main.rootNavigationPage.Navigation.NavigationStack);
            Assert.Empty(Forms.OpenedUris);
        }

        [Fact]
        public void OneGame_ShowsTheGame_TeamOpensOneTeam_StatsPlayerLinkOpensOnePlayer()
        {
            Home();
            Show("tap Calendrier", "78 - 82");
            var screen = Show("tap Nantes Navigateurs", "Hugo Martin | 28 | 3 | 8");
            foreach (var text in new[] { "Pro A - Journée 4", "Arbitri: M. Rossi - L. Bianchi - P. Durand", "Nantes Navigateurs", "Lyon Lions",
                "78 - 82", "Q4", "19-20", "59-62", "Louis Fournier | 22 | 5 | 6" })
                Assert.Contains(text, screen);
            LeagueAppFixture.Do("tap Lyon Lions");
            Assert.Equal(1, Shown<OneTeam>().selectedTeam_id);
            // Going back returns to the game page, whose player rows are shown again.
            Show("back", "Hugo Martin | 28");
            LeagueAppFixture.Do("tap Hugo Martin");
            Assert.Equal("101", Shown<OnePlayer>().selectedPlayer_id);
        }

        [Fact]
        public void Standings_PagesRounds_RowOpensOneTeam()
        {
            Home();
            var screen = Show("tap Classement", "4-0");
            Assert.Contains("Journée 4", screen);
            // The left arrow goes back from round 4 to round 3, where Nantes ranks above Lyon.
            screen = Show("tap leftarrowc.png", "3-0");
            Assert.Contains("Journée 3", screen);
            Assert.True(screen.IndexOf("Nantes Navigateurs") < screen.IndexOf("Lyon Lions"));
            LeagueAppFixture.Do("tap Dijon Ducs");
            Assert.Equal(4, Shown<OneTeam>().selectedTeam_id);
        }

        [Fact]
        public void OneTeam_ShowsInfoNewsPlayersStats_NewsOpensOneNews_PlayerOpensOnePlayer()
        {
            Home();
            Show("tap Classement", "4-0");
            var screen = Show("tap Lyon Lions", "Seulement défaites a l'exterieur");
            foreach (var text in new[] { "< == Lyon ==", "1948", "Palais des Sports, Lyon", "Entretien avec Hugo Martin", "Lyon s'impose face à Monaco",
                "Malik Diallo\nPivot", "Journée 4 | @ Nantes | 78-82 | V" })
                Assert.Contains(text, screen.Replace("\r", ""));
            LeagueAppFixture.Do("tap Entretien avec Hugo Martin");
            Assert.Equal(9, Shown<OneNews>().news.id);
            LeagueAppFixture.Do("back");
            LeagueAppFixture.Do("tap Malik Diallo");
            Assert.Equal("102", Shown<OnePlayer>().selectedPlayer_id);
        }

        [Fact]
        public void OnePlayer_ShowsDetailsAndStats()
        {
            Home();
            LeagueAppFixture.Do("tap Plus");
            Show("tap Top journée", "- Malik Diallo | 14");
            var screen = Show("tap Malik Diallo", "Journée 4 | Nantes | 17 | 14 | 2");
            foreach (var text in new[] { "< == Malik Diallo ==", "Position\nPivot", "Sénégal", "Dakar", "2,11", "02/11/1995", "Poids\n112", "\n12\n" })
                Assert.Contains(text, screen.Replace("\r", ""));
        }

        [Fact]
        public void Pagers_HideTheArrowAtTheFirstAndLastRoundOrMonth()
        {
            Home();
            // News opens at its latest page, which has no right arrow; one step back brings the
            // right arrow into view.
            Assert.DoesNotContain("rightarrowc.png", Show("tap Actus", "Paris recrute un meneur"));
            Assert.Contains("<rightarrowc.png>", Show("tap leftarrowc.png", "Lyon s'impose face à Monaco"));

            Show("tap Calendrier", "78 - 82");
            Assert.DoesNotContain("rightarrowc.png", Show("tap rightarrowc.png", "Journée 5"));
            // From round 5, three taps reach round 2 and the fourth, made through Show, reaches
            // round 1, where the left arrow is gone.
            for (int i = 0; i < 3; i++)
                LeagueAppFixture.Do("tap leftarrowc.png");
            var screen = Show("tap leftarrowc.png", "Journée 1");
            Assert.DoesNotContain("leftarrowc.png", screen);
            Assert.Contains("<rightarrowc.png>", screen);

            // The standings open at the latest round, so only the left arrow shows.
            screen = Show("tap Classement", "4-0");
            Assert.DoesNotContain("rightarrowc.png", screen);
            Assert.Contains("<leftarrowc.png>", screen);
        }
    }
}
