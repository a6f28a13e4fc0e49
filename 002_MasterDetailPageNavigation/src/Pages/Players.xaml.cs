/*
 * Shows league standings one round at a time, with a pager to step between rounds. Reload picks
 * the current round, sets up the pager and starts reloadStandings. That method fetches standings,
 * then on the main thread filters App.standings into a new collection and binds it to the list.
 * The pager handlers, attached in OnParentSet, read current_round, which Reload sets, and move it
 * before reloading the same way.
 */
using System;
using System.Net.Http;

using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;

using FFImageLoading.Forms;
using FFImageLoading;
using Plugin.GoogleAnalytics;

using MasterDetailPageNavigation.Pages;
using MasterDetailPageNavigation.Elements;
using MasterDetailPageNavigation.Classes;

namespace MasterDetailPageNavigation.Pages
{
    public partial class Players : StackLayout, IPage
	{
		public ObservableCollection<string> tabs
		{
			get { return _tabs; }
			set { _tabs = value;
			}
		}

		/// <summary>
		/// Returns whatever collection reloadStandings last built, because each reload replaces
		/// _standings rather than changing its contents.
		/// </summary>
		public ObservableCollection<StandingClass> standings
		{
			get { return _standings; }
		}
		public ObservableCollection<string> _tabs = new ObservableCollection<string>();
		public ObservableCollection<StandingClass> _standings = new ObservableCollection<StandingClass>();

        public int selectedTabIndex;

		public RoundClass current_round;
		
		public Players()
		{
			tabs.Add("Classifica");
			InitializeComponent();
            pager.setLeftText("Prev");
            pager.setRightText("Next");
		}

		protected override void OnParentSet() {
			base.OnParentSet();
			GoogleAnalytics.Current.Tracker.SendView("Players");

            // Removing before adding keeps exactly one subscription per handler when the parent is
            // set more than once.
            pager.ToLeft -= OnPagerLeft;
            pager.ToRight -= OnPagerRight;
            pager.ToLeft += OnPagerLeft;
            pager.ToRight += OnPagerRight;
		}
		
		/// <summary>
		/// A round_id above zero selects that round's rows. Null or zero selects the rows flagged
		/// current == 1. With no selected league, nothing is fetched and the existing App.standings
		/// is filtered.
		/// </summary>
		async public Task reloadStandings(int? round_id = null) {
            
            if (App.selectedLeague != null) {
                await Requests.GetStandings(App.selectedLeague.id, round_id);
            }

            // Control changes are posted to the main thread because the fetch may finish on
            // another thread.
            Device.BeginInvokeOnMainThread(() => {

                if (round_id != null && round_id > 0)
                {
                    _standings = new ObservableCollection<StandingClass>(App.standings.Values.Where((a) => a.round_id == round_id));
                }
                else
                {
                    _standings = new ObservableCollection<StandingClass>(App.standings.Values.Where((a) => a.current == 1));
                }
                
				// Index 0 shows the grid, and 1 hides it. Any other value leaves visibility
				// unchanged, and the field starts at 0.
				switch(selectedTabIndex) {
					
					case 0:
						// Clearing first, then assigning, rebinds the list to the collection just
						// built.
						standings_list.ItemsSource = null;
						standings_list.ItemsSource = standings;
						standings_grid.IsVisible = true;
						break;
					
					case 1:
						standings_grid.IsVisible = false;
						break;
                }

                spinner.IsVisible = false;
                spinner.IsRunning = false;
			});

		}

		public void Reload() {
            current_round = RoundClass.getCurrentRound();
            if (current_round != null) pager.setCurrentText(current_round.name);
            if (current_round != null) pager.setLeftVisible(RoundClass.getPrev(current_round) != null);
            if (current_round != null) pager.setRightVisible(RoundClass.getNext(current_round) != null);
            spinner.IsVisible = true;
            spinner.IsRunning = true;
            // This call is not awaited; the spinner is hidden inside reloadStandings once the data
            // is bound.
            reloadStandings(current_round != null ? current_round.id : (int?)null);
        }

        private void OnPagerLeft(object sender, EventArgs e)
        {
            RoundClass prev = RoundClass.getPrev(current_round);
            // At the first round, prev is null, so current_round stays and the left arrow is
            // hidden below.
            if (prev != null) current_round = prev;
            RoundClass current_prev = RoundClass.getPrev(current_round);
            RoundClass current_next = RoundClass.getNext(current_round);

            pager.setRightVisible(current_next != null);
            pager.setLeftVisible(current_prev != null);

            pager.setCurrentText(current_round.name);

            spinner.IsVisible = true;
            spinner.IsRunning = true;
            reloadStandings(current_round.id);
        }

        /// <summary>
        /// Mirrors OnPagerLeft: it moves forward if a next round exists, then refreshes both
        /// arrows, the label and the data.
        /// </summary>
        private void OnPagerRight(object sender, EventArgs e)
        {
            RoundClass next = RoundClass.getNext(current_round);
            if(next != null) current_round = next;
            RoundClass current_next = RoundClass.getNext(current_round);
            RoundClass current_prev = RoundClass.getPrev(current_round);

            pager.setRightVisible(current_next != null);
            pager.setLeftVisible(current_prev != null);

            pager.setCurrentText(current_round.name);

            spinner.IsVisible = true;
            spinner.IsRunning = true;
            reloadStandings(current_round.id);
        }
    }
}
