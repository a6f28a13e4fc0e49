/*
 * Hosts the Final Eight, Tickets, Players and Gallery screens inside the running app and checks
 * their paging and their links. Final Eight is pushed straight onto the root navigation page, and
 * Tickets is selected as a tab. Players and Gallery are wrapped in a ContentPage by Show, which
 * pushes the page and then loads the view. Because the screens fetch their data from the server,
 * most checks wait through Until for a known text before reading the screen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Elements;
using MasterDetailPageNavigation.Pages;
using Xamarin.Forms;
using Xunit;

namespace MasterDetailPageNavigation.Tests
{
    // League screens that nothing in this program opens, hosted in the running app as their caller would.
    [Collection(LeagueAppCollection.Name)]
    public class LeagueScreensTests
    {
        readonly LeagueAppFixture app;

        public LeagueScreensTests(LeagueAppFixture app) => this.app = app;

        /// <summary>
        /// Runs through Forms.Invoke; the view is pushed before load is called on it.
        /// </summary>
        static void Show<T>(MainPage main, Func<T> create, Action<T> load) where T : View => Forms.Invoke(() =>
        {
            var content = create();
            main.rootNavigationPage.Navigation.PushAsync(new ContentPage { Content = content });
            load(content);
        });

        // The screen once it shows text (the pages load their data from the server).
        static string Until(string text)
        {
            // On a timeout, the assertion message is the current screen text.
            Assert.True(Forms.WaitUntil(() => Forms.Screen().Contains(text)), Forms.Screen());
            return Forms.Screen();
        }

        [Fact]
        public void FinalEight_ProgramThenTicketsAndPartners_PagersSwitchPages_AFinishedGameOpensOneGame()
        {
            var main = app.Home();
            Forms.Invoke(() => main.rootNavigationPage.Navigation.PushAsync(new FinalEight()));
            // The program page is the first of two pages.
            Assert.Contains("page 1/2", Until("82 - 78"));

            LeagueAppFixture.Do("tap BIGLIETTI");
            var screen = Until("Banca Sport");
            Assert.Contains("page 2/2", screen);
            Assert.Contains("90 € + prevendita", screen);
            // Walks the current page's element tree to the partner label; its parent three levels
            // up must be a Frame.
            var partner = Forms.Invoke(() => StartupTests.Tree(main.rootNavigationPage.CurrentPage).OfType<Label>().First(l => l.Text == "Banca Sport"));
            Assert.IsType<Frame>(partner.Parent.Parent.Parent);
            LeagueAppFixture.Do("tap viva.png");
            // Only the ticket link is recorded as opened.
            Assert.Equal("http://www.vivaticket.it/ita/location/sala-b1/15305", Forms.OpenedUris.Single());

            // The cumulative tab returns to the first page, where a finished game can be tapped.
            Assert.Contains("page 1/2", LeagueAppFixture.Do("tap CUMULÉ"));
            LeagueAppFixture.Do("tap Lyon Lions");
            Until("Final Eight - Quarti di Finale");
            Assert.IsType<OneGame>(Forms.Invoke(() => main.rootNavigationPage.CurrentPage));
        }

        [Fact]
        public void Tickets_ShownInItsTab_ARowOpensItsTicketUrl()
        {
            var main = app.Home();
            // Selects the tab by its page name on the UI thread, then waits for the screen to
            // settle before reading it.
            Forms.Invoke(() => main.mainTabPage.selectPage("Tickets"));
            Forms.Settle();
            var screen = Forms.Screen();
            Assert.Contains("== Biglietti ==", screen);
            Assert.Contains("- Cholet Chênes", screen);

            LeagueAppFixture.Do("tap Monaco Marins");
            Assert.Equal("http://tickets.league.example/monaco", Forms.OpenedUris.Single());
        }

        [Fact]
        public void Players_InAPage_ShowsTheRoundsStandings_PagerPagesThroughRounds()
        {
            var main = app.Home();
            // The Players view loads its data only when Reload is called after the push.
            Show(main, () => new Players(), players => players.Reload());
            Assert.Contains("Journée 4", Until("- 1 | Lyon Lions | 8 | 4-0"));

            // Prev steps back from round 4 to round 3 and Next returns to round 4.
            LeagueAppFixture.Do("tap Prev");
            Assert.Contains("Journée 3", Until("- 1 | Nantes Navigateurs | 6 | 3-0"));
            LeagueAppFixture.Do("tap Next");
            Assert.Contains("Journée 4", Until("- 1 | Lyon Lions | 8 | 4-0"));
        }

        [Fact]
        public async Task Gallery_InAPage_ShowsTheFirstImageBig_AThumbnailTapShowsItsImageBig()
        {
            var main = app.Home();
            // Fills App.gallerys before the view is built, so the gallery receives the images'
            // values.
            await Requests.GetImages(1);
            Show(main, () => new Gallery(), gallery => gallery.reloadGallery(new ObservableCollection<GalleryClass>(App.gallerys.Values)));
            var screen = Forms.Screen();
            Assert.Contains("<http://media.league.example/img/1.jpg>", screen);
            Assert.Contains("<http://media.league.example/img/2_t.jpg>", screen);

            // Tapping the second thumbnail makes its full image the big one in place of the first.
            screen = LeagueAppFixture.Do("tap 2_t.jpg");
            Assert.Contains("<http://media.league.example/img/2.jpg>", screen);
            Assert.DoesNotContain("img/1.jpg>", screen);
        }
    }
}
