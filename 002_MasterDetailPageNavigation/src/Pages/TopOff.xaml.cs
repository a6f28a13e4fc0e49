/*
 * A page listing top performers for one round, with pager arrows stepping between rounds. Reload
 * takes the current round and shows it. showRound updates the pager, shows the spinner and starts
 * reloadTopOffs without awaiting it. reloadTopOffs requests the round's data for the selected
 * league, then fills a two-column grid from App.topoffs entries of that round and hides the
 * spinner again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Elements;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;

namespace MasterDetailPageNavigation.Pages
{
    public partial class TopOff : StackLayout, IPage
    {
        /// <summary>
        /// current_round is the round on screen; g_current_round is the current round set by Reload
        /// and caps the right arrow, so it must be set before showRound runs.
        /// </summary>
        public RoundClass current_round, g_current_round;

        public IEnumerable<TopOffClass> topoffs
        {
            get
            {
                if (current_round != null)
                {
                    // Entries are filtered by round id from App.topoffs, which this page never
                    // clears; with no round yet the list is empty.
                    return App.topoffs.Values.Where(a => a.round_id == current_round.id);
                }
                return new List<TopOffClass>();
            }
        }

        public TopOff()
        {
            InitializeComponent();

            pager.ToLeft += (object sender, EventArgs e) => showRound(RoundClass.getPrev(current_round));
            pager.ToRight += (object sender, EventArgs e) => showRound(RoundClass.getNext(current_round));
        }

        public static void fillTopOffs(Grid grid, IEnumerable<TopOffClass> list)
        {
            grid.Children.Clear();
            var i = 0;
            foreach (TopOffClass _t in list)
            {
                var _p = new TopOffItem(_t);
                // Items fill two per row: the fifth item (i = 4) goes to row 2, column 0.
                Grid.SetRow(_p, i / 2);
                Grid.SetColumn(_p, i % 2);
                grid.Children.Add(_p);
                i++;
            }
        }

        void showRound(RoundClass round)
        {
            if (round == null)
            {
                // Stepping past the first or last round gives null here, so the arrow press does
                // nothing.
                return;
            }
            current_round = round;
            pager.setLeftVisible(RoundClass.getPrev(current_round) != null);
            // The right arrow stays visible only while the shown round is dated before the current
            // round.
            pager.setRightVisible(current_round.date < g_current_round.date);
            pager.setCurrentText(current_round.name);
            spinner.IsVisible = true;
            spinner.IsRunning = true;
            rootScoll.IsVisible = false;
            reloadTopOffs(current_round.id);
        }

        public async Task reloadTopOffs(int round_id)
        {
            // With no league selected no request is made, and the grid is filled from whatever
            // App.topoffs already holds.
            if (App.selectedLeague != null)
            {
                await Requests.GetTopOffs(App.selectedLeague.id, round_id, 1);
            }

            fillTopOffs(topoffs_grid, topoffs);

            spinner.IsVisible = false;
            spinner.IsRunning = false;
            rootScoll.IsVisible = true;
        }

        public void Reload()
        {
            GoogleAnalytics.Current.Tracker.SendView("TopOff");
            g_current_round = RoundClass.getCurrentRound(true);
            showRound(g_current_round);
        }

        void Handle_Scrolled(object sender, ScrolledEventArgs e)
        {
            // The bottom hider shows until the scroll is within 20 of the end; content 1000 high
            // in a view 600 high shows it while ScrollY is under 380.
            bottomHider.IsVisible = e.ScrollY < rootScoll.ContentSize.Height - Height - 20;
        }
    }
}
