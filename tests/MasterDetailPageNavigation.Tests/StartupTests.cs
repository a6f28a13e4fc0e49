using System.Linq;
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

        [Fact]
        public void Start_LoadsTheLeagueAndAsksForAFavouriteTeam_IgnorerGoesHome()
        {
            var main = app.StartApp();

            Assert.Equal("PROA", App.selectedLeague.name);
            Assert.NotEmpty(App.teams);
            Assert.NotEmpty(App.rounds);
            var screen = Forms.Screen();
            Assert.Contains("== Choisis une équipe ==", screen);

            screen = LeagueAppFixture.Do("tap Ignorer");
            Assert.Contains("== Accueil ==", screen);
            Assert.Contains("Lyon Lions", screen);
            Assert.Single(main.rootNavigationPage.Navigation.NavigationStack);
        }
    }
}
