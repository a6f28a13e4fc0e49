/*
 * Shows league standings for one round at a time, with a pager that steps backward and forward
 * through rounds. Reload picks the current round and sets up the pager, and each arrow tap moves
 * current_round and refreshes the list. Each refresh requests that round's standings, then filters
 * the shared App.standings collection by the round's id and rebuilds the rows. While a refresh
 * runs, a spinner replaces the scroll view. A "TeamSelected" message also triggers a refresh of
 * the round being shown.
 */
using System;

using Xamarin.Forms;
using System.Collections.Generic;
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Elements;
using FFImageLoading.Forms;
using System.Threading.Tasks;
using System.Linq;
using Plugin.GoogleAnalytics;

namespace MasterDetailPageNavigation.Pages
{
    public partial class Standings : StackLayout,IPage
    {
        public int selectedTabIndex = 0;
        /// <summary>
        /// current_round is the round being displayed and moves with the pager. g_current_round
        /// holds the round returned by getCurrentRound and serves as the upper limit for the right
        /// arrow in Reload.
        /// </summary>
        public RoundClass current_round, g_current_round;

        public IEnumerable<StandingClass> standings
        {
            get
            {
                if (current_round!=null)
                {
                    // Reads the shared App.standings values lazily, so the result reflects
                    // whatever the most recent request stored there.
                    return App.standings.Values.Where(a => a.round_id == current_round.id);
                }
                else
                {
                    return new List<StandingClass>();
                }
            }
        }
        
        public Standings()
        {

            InitializeComponent();
            MessagingCenter.Subscribe<Page>(this, "TeamSelected", (sender) =>
            {
                if (current_round != null)
                {
                    reloadStandings(current_round.id);
                }
            });
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            GoogleAnalytics.Current.Tracker.SendView("Standings");

            classifica_header.disableSeparator();

            pager.ToLeft += (object sender, EventArgs e) =>
            {
                // When no earlier round exists, current_round stays the same and the same round is
                // reloaded.
                RoundClass prev = RoundClass.getPrev(current_round);
                if (prev != null)
                {
                    current_round = prev;
                }
                RoundClass prev_prev = RoundClass.getPrev(current_round);
                RoundClass next = RoundClass.getNext(current_round);
                pager.setRightVisible(next != null);
                // The left arrow stays visible only if a round exists before the new current
                // round, so it hides on reaching the first round.
                pager.setLeftVisible(prev_prev != null);
                pager.setCurrentText(current_round.name);
                spinner.IsVisible = true;
                spinner.IsRunning = true;
                rootScoll.IsVisible = false;
                reloadStandings(current_round.id);
            };

            pager.ToRight += (object sender, EventArgs e) =>
            {
                RoundClass next = RoundClass.getNext(current_round);
                if (next != null)
                {
                    current_round = next;
                }
                RoundClass next_next = RoundClass.getNext(current_round);
                RoundClass prev = RoundClass.getPrev(current_round);
                pager.setRightVisible(next_next != null);
                pager.setLeftVisible(prev != null);
                pager.setCurrentText(current_round.name);
                spinner.IsVisible = true;
                spinner.IsRunning = true;
                rootScoll.IsVisible = false;
                reloadStandings(current_round.id);
            };
        }

        /// <summary>
        /// With no selected league, nothing is requested and the rows are rebuilt from whatever
        /// App.standings already holds.
        /// </summary>
        public async Task reloadStandings(int? round_id=null)
        {
			if (App.selectedLeague != null) {
				await Requests.GetStandings(App.selectedLeague.id,round_id);
			}
            var cis=new List<ClassificaItem>();
            foreach (var c in standings)
            {
                cis.Add(new ClassificaItem(c));
            }

            // The rows are built before the pause, so the list is replaced all at once after it.
            await Task.Delay(500);
            switch (selectedTabIndex)
            {
                case 0:
                    
                    standings_list.Children.Clear();
                    foreach (var ci in cis)
                    {
                        standings_list.Children.Add(ci);
                    }
                    if (!standings_grid.IsVisible)
                    {
                        
                        standings_grid.IsVisible = true;
                        
                    }
                    break;
                    
                // The second tab only hides the grid, and the rows built above are not added.
                case 1:
                    standings_grid.IsVisible = false;
                    
                    break;

            }
            
            spinner.IsVisible = false;
            spinner.IsRunning = false;
            rootScoll.IsVisible = true;


        }


        public void Reload()
        {
            g_current_round = RoundClass.getCurrentRound(true);
            current_round = RoundClass.getCurrentRound(true);
            if (current_round == null)
            {
                return;
            }
            // Both fields come from the same getCurrentRound call, so at this point the right
            // arrow starts hidden.
            pager.setRightVisible(current_round.round < g_current_round.round);
            pager.setLeftVisible(current_round.round != 1);
            pager.setCurrentText(current_round.name);
            spinner.IsVisible = true;
            spinner.IsRunning = true;
            rootScoll.IsVisible = false;
            reloadStandings(current_round.id);
            
        }

        void Handle_Scrolled(object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            // The marker shows until the view is scrolled to within 20 units of the bottom, for
            // example with content 1000 high in a view 600 high, it shows while ScrollY is below
            // 380.
            bottomHider.IsVisible = e.ScrollY < rootScoll.ContentSize.Height - Height - 20;

        }
    }
}
