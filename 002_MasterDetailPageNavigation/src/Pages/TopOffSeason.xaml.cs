/*
 * A page listing season-wide top performers. Reload shows the spinner and starts reloadTopOffs
 * without awaiting it. That method clears App.topoffseason, requests the season data for the
 * selected league, lays out what the dictionary then holds two per row through TopOff.fillTopOffs,
 * and hides the spinner.
 */
using System.Threading.Tasks;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;

namespace MasterDetailPageNavigation.Pages
{
    public partial class TopOffSeason : StackLayout, IPage
    {
        public TopOffSeason()
        {
            InitializeComponent();

            pager.setCurrentText("Saison");
        }

        public async Task reloadTopOffs()
        {
            // Cleared first, so with no league selected the grid ends up empty.
            App.topoffseason.Clear();
            if (App.selectedLeague != null)
            {
                await Requests.GetTopOffSeason(App.selectedLeague.id, 1);
            }

            TopOff.fillTopOffs(topoffs_grid, App.topoffseason.Values);

            spinner.IsVisible = false;
            spinner.IsRunning = false;
            rootScoll.IsVisible = true;
        }

        public void Reload()
        {
            GoogleAnalytics.Current.Tracker.SendView("TopOffSeason");
            spinner.IsVisible = true;
            spinner.IsRunning = true;
            rootScoll.IsVisible = false;
            reloadTopOffs();
        }

        void Handle_Scrolled(object sender, ScrolledEventArgs e)
        {
            bottomHider.IsVisible = e.ScrollY < rootScoll.ContentSize.Height - Height - 20;
        }
    }
}
