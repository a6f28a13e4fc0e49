/*
 * UI tests drive the league app with text commands through LeagueAppFixture.Do and check a text
 * rendering of the screen, with "== Title ==" headings, "- " list rows, "<image>" markers and a
 * "[menu] " prefix while the menu is open. Each test first calls app.Home() and keeps the returned
 * page to inspect navigation state, opened links and share alerts. Show covers content that loads
 * after a command by polling the screen until the expected text appears.
 */
using System;
using System.Linq;
using MasterDetailPageNavigation.Pages;
using Xamarin.Forms;
using Xunit;

namespace MasterDetailPageNavigation.Tests
{
    [Collection(LeagueAppCollection.Name)]
    public class TabsAndMenuTests
    {
        /// <summary>
        /// Shared by every test in the collection, so tests of this class share one app rather than
        /// each starting its own.
        /// </summary>
        readonly LeagueAppFixture app;

        public TabsAndMenuTests(LeagueAppFixture app) => this.app = app;

        // Runs a command and waits until the screen shows the expected text.
        internal static string Show(string command, string expected)
        {
            var screen = LeagueAppFixture.Do(command);
            // Each poll reads a fresh screen into the captured variable, so a timeout reports the
            // last screen seen as the failure message.
            Assert.True(Forms.WaitUntil(() => (screen = Forms.Screen()).Contains(expected)), screen);
            return screen;
        }

        /// <summary>
        /// Counts list rows only, e.g. "- a\nTitle\n- b" gives 2.
        /// </summary>
        static int Rows(string screen) => screen.Split('\n').Count(l => l.StartsWith("- "));

        [Fact]
        public void TabButtonsAndMenuItems_ShowTheirTabsPagesAndLinks()
        {
            var main = app.Home();
            var screen = LeagueAppFixture.Do("tap Actus");
            Assert.StartsWith("== Actus ==", screen);
            Assert.Contains("<news1.png>", screen);
            // The calendar fills in after the tap, so it is awaited; the right arrow then moves
            // from round 4 to round 5.
            Show("tap Calendrier", "78 - 82");
            Show("tap rightarrowc.png", "Journée 5");
            Assert.StartsWith("== Classement ==", LeagueAppFixture.Do("tap Classement"));
            // Switching to another tab and back is expected to show round 4 again, not the round 5
            // reached before.
            Assert.StartsWith("== Calendrier ==", Show("tap Calendrier", "Journée 4"));
            Assert.StartsWith("== Accueil ==", LeagueAppFixture.Do("tap Accueil"));

            // Every item, tabs included, is reached from the menu, which "tap Plus" opens and
            // which must be showing before the item is tapped.
            foreach (var item in new[] { "Top journée", "Top saison", "Actus", "Calendrier", "Classement", "Accueil" })
            {
                Assert.StartsWith("[menu] ", LeagueAppFixture.Do("tap Plus"));
                Assert.StartsWith("== " + item + " ==", LeagueAppFixture.Do("tap " + item));
            }
            LeagueAppFixture.Do("tap Plus");
            LeagueAppFixture.Do("tap Video");
            // Video is pushed on the root navigation page rather than shown as a tab, so "back" is
            // needed to leave it.
            Assert.IsType<Videos>(main.rootNavigationPage.CurrentPage);
            LeagueAppFixture.Do("back");
            LeagueAppFixture.Do("tap Plus");
            LeagueAppFixture.Do("tap Fantasy League");
            Assert.Equal("http://www.lnbfantasy.fr/", Forms.OpenedUris.Single());
            // Opening the external link must also close the menu.
            Assert.False(main.IsPresented);
        }

        [Fact]
        public void NewsTab_LoadsTheNextPageAtTheListEnd_PagesMonths_OpensANews()
        {
            var main = app.Home();
            var screen = Show("tap Actus", "Paris recrute un meneur");
            // The month header is the current month in the current culture, upper-cased.
            Assert.Contains(DateTime.Now.ToString("MMMM yyyy").ToUpper(), screen);
            Assert.Equal(6, Rows(screen));
            screen = Show("tap leftarrowc.png", "Lyon s'impose face à Monaco");
            Assert.Contains(DateTime.Now.AddMonths(-1).ToString("MMMM yyyy").ToUpper(), screen);
            // The previous month holds 3 news against 6 for the current one.
            Assert.Equal(3, Rows(screen));
            Show("tap rightarrowc.png", "Entretien avec Hugo Martin");

            LeagueAppFixture.Do("tap Retour sur la journée");
            // The title row opens the news whose id is 6.
            Assert.Equal(6, Assert.IsType<OneNews>(main.rootNavigationPage.CurrentPage).news.id);
        }

        [Fact]
        public void OneNews_ShowsTheNews_ShareOpensTheNewsShareUrls()
        {
            var main = app.Home();
            Show("tap Actus", "Retour sur la journée");
            var screen = Show("tap Retour sur la journée", "moments forts de la dernière journée");
            Assert.StartsWith("< == Retour sur la journée ==", screen);
            // That news is dated the 3rd of the current month.
            Assert.Contains(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 3).ToString("dd/MM/yyyy"), screen);

            // A page pushed over the news (the menu swiped open, then Video), then back: the news is still there.
            Forms.Invoke(() => main.IsPresented = true);
            LeagueAppFixture.Do("tap Video");
            // Returning over the pushed page must give back exactly the same news screen.
            Assert.Equal(screen, LeagueAppFixture.Do("back"));

            LeagueAppFixture.Do("tap share.png");
            // The share alert is answered by sending the button label as the command.
            Assert.Equal(new[] { "Twitter", "Facebook", "Cancel" }, Forms.PendingAlert.Buttons.ToArray());
            LeagueAppFixture.Do("Facebook");
            LeagueAppFixture.Do("tap share.png");
            LeagueAppFixture.Do("Twitter");
            // Links keep tap order; the news link is URL-encoded in both, while the Twitter text
            // is the raw title.
            Assert.Equal(new[] {
                "https://www.facebook.com/sharer/sharer.php?u=http%3A%2F%2Fwww.league.example%2Fnews%2F6",
                "https://twitter.com/share?text=Retour sur la journée&url=http%3A%2F%2Fwww.league.example%2Fnews%2F6&hashtags=welvolia,WelvoLiaA" },
                Forms.OpenedUris);
        }

        [Fact]
        public void Share_FromAPageThatIsNoNews_OpensThePlainShareUrls()
        {
            var main = app.Home();
            // The right toolbar icon is set directly, with no news open, so share has no title or
            // link to add.
            Forms.Invoke(() => main.mainTabPage.changeToolbarRightItemIcon(5));
            LeagueAppFixture.Do("tap share.png");
            LeagueAppFixture.Do("Twitter");
            LeagueAppFixture.Do("tap share.png");
            LeagueAppFixture.Do("Facebook");
            Assert.Equal(new[] { "https://twitter.com/share?text=", "https://www.facebook.com/sharer/sharer.php?u=" }, Forms.OpenedUris);
        }

        [Fact]
        public void TopTabs_RoundPager_LogoOpensTheTeam_NameOpensThePlayer()
        {
            var main = app.Home();
            LeagueAppFixture.Do("tap Plus");
            // Top rows read "name | score".
            var screen = Show("tap Top journée", "- Hugo Martin | 28");
            Assert.Contains("Journée 4", screen);
            Assert.Contains("- Louis Fournier | 29", Show("tap leftarrowc.png", "Journée 3"));
            Show("tap rightarrowc.png", "- Hugo Martin | 28");
            // The logo image name matches the team id opened.
            LeagueAppFixture.Do("tap 1.png");
            Assert.Equal(1, Assert.IsType<OneTeam>(main.rootNavigationPage.CurrentPage).selectedTeam_id);

            LeagueAppFixture.Do("back");
            LeagueAppFixture.Do("tap Plus");
            screen = Show("tap Top saison", "- Louis Fournier | 25.5");
            Assert.Contains("Saison", screen);
            LeagueAppFixture.Do("tap Louis Fournier");
            // Player ids are kept as strings.
            Assert.Equal("501", Assert.IsType<OnePlayer>(main.rootNavigationPage.CurrentPage).selectedPlayer_id);
        }

        [Fact]
        public void Videos_ListsTheVideos_APictureOpensThatVideo()
        {
            var main = app.Home();
            LeagueAppFixture.Do("tap Plus");
            var screen = Show("tap Video", "- Top 5 de la Pro B");
            Assert.Contains("- Résumé : Monaco - Paris | <http://media.league.example/videos/502.jpg>", screen);
            Assert.Equal(3, Rows(screen));
            LeagueAppFixture.Do("tap 502.jpg");
            var page = Assert.IsType<OneVideo>(main.rootNavigationPage.CurrentPage);
            // Tapping the thumbnail opens the matching video, whose video field holds the video
            // key.
            Assert.Equal("x8monpar", page.video.video);
        }
    }
}
