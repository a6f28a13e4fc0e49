/*
 * Shows the games of one league round as a scrollable list, and lets the user step between rounds
 * with a pager. Reload picks the current round, and the pager handlers move current_round back or
 * forward. Both then show the spinner, hide the scroll view and call reloadGames. reloadGames
 * fetches the games, rebuilds the CalendarItem children from calendar_games and swaps the spinner
 * back out. A "TeamSelected" message re-runs the load for the round already shown.
 */
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Calendario : StackLayout, IPage
    {
        /// <summary>
        /// Read only by reloadGames: 0 rebuilds and shows the list, 1 hides it, and any other value
        /// leaves the list as it was.
        /// </summary>
        public int selectedTabIndex;
        /// <summary>
        /// Stays null until Reload finds a round; calendar_games and every pager handler read it.
        /// </summary>
        public RoundClass current_round;

        /// <summary>
        /// Filters the shared App.games dictionary to the shown round and orders the matches by
        /// date; with no round it yields an empty list.
        /// </summary>
        public IEnumerable<GameClass> calendar_games
        {
            get
            {
                if (current_round != null)
                {
                    var calendario = App.games.Values.Where((a) => a.round_id == current_round.id);

                    if (calendario.Count() > 0)
                        return (calendario.OrderBy((a) => a.date));

                    return calendario;
                }
                else
                {
                    return new List<GameClass>();
                }
            }
        }

        public Calendario()
        {
            InitializeComponent();
            // Reloads the shown round whenever a "TeamSelected" message arrives; if no round is
            // loaded yet, the message is ignored.
            MessagingCenter.Subscribe<Page>(this, "TeamSelected", (Page sender) =>
            {
                if (current_round != null)
                    this.reloadGames(current_round.id);
            });
        }


        protected override void OnParentSet()
        {
            base.OnParentSet();
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Calendar");
            // These handlers are attached each time OnParentSet runs.
            pager.ToLeft += (object sender, EventArgs e) =>
            {
                // At the first round getPrev gives null, so current_round is unchanged and that
                // same round is fetched again.
                RoundClass prev = RoundClass.getPrev(current_round);
                if (prev != null)
                    current_round = prev;
                // Arrow visibility is worked out from the neighbours of the round now shown, not
                // the one just left.
                RoundClass prev_round = RoundClass.getPrev(current_round);
                RoundClass next_round = RoundClass.getNext(current_round);
                pager.setRightVisible(next_round != null);
                pager.setLeftVisible(prev_round != null);


                pager.setCurrentText(current_round.name);


                // The spinner goes up before the load starts; reloadGames takes it down when the
                // load finishes.
                this.spinner.IsVisible = true;
                spinner.IsRunning = true;
                rootScoll.IsVisible = false;

                this.reloadGames(current_round.id);


            };
            pager.ToRight += (object sender, EventArgs e) =>
            {
                RoundClass next = RoundClass.getNext(current_round);
                if (next != null)
                    current_round = next;
                RoundClass next_round = RoundClass.getNext(current_round);
                RoundClass prev_round = RoundClass.getPrev(current_round);
                pager.setRightVisible(next_round != null);
                pager.setLeftVisible(prev_round != null);

                pager.setCurrentText(current_round.name);

                this.spinner.IsVisible = true;
                spinner.IsRunning = true;
                rootScoll.IsVisible = false;

                this.reloadGames(current_round.id);
            };
           
        }
        /// <summary>
        /// Opens the detail page for the tapped item's game; taps without a game, or when the main
        /// page is not a MainPage, do nothing.
        /// </summary>
        void ItemClicked(object sender, EventArgs e)
        {

            CalendarItem i = sender as CalendarItem;

            if (i == null || i.gameclass == null)
                return;
            OneGame page = new OneGame(i.gameclass.id);
          

            MainPage p = App.Current.MainPage as MainPage;
            if (p != null)
                p.rootNavigationPage.PushAsync(page, true);

        }

        /// <summary>
        /// Fetches the round's games only when a league is selected; otherwise it rebuilds the list
        /// from games already held in App.games.
        /// </summary>
        public async Task reloadGames(int? round_id = null)
        {
            if (App.selectedLeague != null)
                await Requests.GetGames(App.selectedLeague.id, round_id);


            List<CalendarItem> cis = new List<CalendarItem>();

            foreach (GameClass c in calendar_games)
            {
                cis.Add(new CalendarItem(c));
            }
            await Task.Delay(250);

            


            // The list children are replaced only for tab 0, so the items built above are dropped
            // for tab 1.
            switch (selectedTabIndex)
            {
                case 0:
                    this.calendaro_list.Children.Clear();

                    foreach (CalendarItem ci in cis)
                    {
                       
                        this.calendaro_list.Children.Add(ci);
                        


                    }
                    if (!calendario.IsVisible)
                        calendario.IsVisible = true;
                    break;
                case 1:
                    calendario.IsVisible = false;
                    break;

            }
            this.spinner.IsVisible = false;
            spinner.IsRunning = false;
            rootScoll.IsVisible = true;



        }


       



        /// <summary>
        /// If no current round is found, it returns early and the list and pager keep their earlier
        /// state.
        /// </summary>
        public void Reload()
        {
            current_round = RoundClass.getCurrentRound(false);
            if(current_round == null)
            {
                return;
            }
            // Arrows follow round numbers here: round 1 hides the left arrow and round
            // App.rounds.Count hides the right one.
            pager.setRightVisible(!(current_round.round == App.rounds.Count));
            pager.setLeftVisible(!(current_round.round == 1));

            pager.setCurrentText(current_round.name);


            this.spinner.IsVisible = true;
            spinner.IsRunning = true;
            rootScoll.IsVisible = false;
            // Not awaited, so Reload returns and the scroll to the top begins while the games are
            // still loading.
            this.reloadGames(current_round != null ? current_round.id : (int?)null);
            rootScoll.ScrollToAsync(0, 0, true);

        }

        void Handle_Scrolled(object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            // Hides the bottom element within 20 units of the end: with content height 1000 and
            // view height 600, it shows while ScrollY is below 380.
            this.bottomHider.IsVisible = (e.ScrollY < this.rootScoll.ContentSize.Height - this.Height - 20);
        }

        /// <summary>
        /// Repeats the ToLeft handler attached in OnParentSet.
        /// </summary>
        private void OnPagerLeft(object sender, EventArgs e)
        {
            RoundClass prev = RoundClass.getPrev(current_round);
            if (prev != null)
                current_round = prev;
            RoundClass prev_round = RoundClass.getPrev(current_round);
            RoundClass next_round = RoundClass.getNext(current_round);
            pager.setRightVisible(next_round != null);
            pager.setLeftVisible(prev_round != null);


            pager.setCurrentText(current_round.name);


            this.spinner.IsVisible = true;
            spinner.IsRunning = true;
            rootScoll.IsVisible = false;

            this.reloadGames(current_round.id);
        }

        /// <summary>
        /// Repeats the ToRight handler attached in OnParentSet.
        /// </summary>
        private void OnPagerRight(object sender, EventArgs e)
       {
            RoundClass next = RoundClass.getNext(current_round);
            if (next != null)
                current_round = next;
            RoundClass next_round = RoundClass.getNext(current_round);
            RoundClass prev_round = RoundClass.getPrev(current_round);
            pager.setRightVisible(next_round != null);
            pager.setLeftVisible(prev_round != null);

            pager.setCurrentText(current_round.name);

            this.spinner.IsVisible = true;
            spinner.IsRunning = true;
            rootScoll.IsVisible = false;

            this.reloadGames(current_round.id);
        }
    }
}
