/*
 * Shows one month of news at a time in a list, with a pager that steps between months and a
 * bottom-of-list trigger that loads more items. The month is kept as a rank, year * 100 + month,
 * in crank. The pager handlers change crank and call reloadNews, which rebuilds the list from
 * App.news for that rank. getMoreNews appends further items for the same rank when the last row
 * appears. Tapping a row opens a OneNews page on the main navigation stack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using FFImageLoading.Forms;
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Elements;
using PCLStorage;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Pages {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class News : StackLayout, IPage, INotifyPropertyChanged {

        /// <summary>
        /// Created on first read, so the getter never returns null.
        /// </summary>
        private ObservableCollection<NewsClass> _news;
        public ObservableCollection<NewsClass> news {
            get {
                if (_news == null) {
                    _news = new ObservableCollection<NewsClass>();
                }
                return _news;
            }
            set {
                _news = value;
            }
        }
        /// <summary>
        /// max_rank is the rank for the month at construction and is the upper bound for paging
        /// right; crank starts equal to it.
        /// </summary>
        private int max_rank;
        private int crank;
        /// <summary>
        /// Set while getMoreNews runs, so repeated appearances of the last row start only one load.
        /// </summary>
        private bool load_new = false;
        public News () {
            DateTime calendarCurrentTime = DateTime.Now;

            int current_month = calendarCurrentTime.Month;
            int current_year = calendarCurrentTime.Year;

            max_rank = (current_year * 100) + current_month;
            crank = (current_year * 100) + current_month;
            news = new ObservableCollection<NewsClass> ();

            InitializeComponent ();
            // crank equals max_rank at this point, so the right arrow starts hidden.
            this.pager.setRightVisible (crank < max_rank);
            this.pager.setLeftVisible (crank > 199001);


            this.newsList.ItemAppearing += (object sender, ItemVisibilityEventArgs e) => {
                var item = e.Item as NewsClass;
                if(item != null)
                {
                    // Only the last row triggers loading; the row index is looked up in the
                    // current news collection.
                    int currentrow = this.news.IndexOf (item);
                    if(news.Count - 1 == currentrow && !load_new)
                    {
                        load_new = true;
                        // Not awaited; load_new holds off further triggers until the call
                        // completes.
                        getMoreNews();
                    }
                }
            };
        }
        private async Task getMoreNews()
        {
            // Splits the rank back into its parts, for example 100 * year + 7 gives month 7.
            int current_year = (int)Math.Floor((double)crank / (double) 100);
            int current_month = (crank) % 100;
            // The current item count is passed as the last argument; the shown code afterwards
            // reads only App.news.
            await Requests.GetNews (null, current_month.ToString(), current_year.ToString(),"", news.Count);

            // Items for the current rank are taken from App.news with the latest datestring first;
            // any already in the list are skipped.
            foreach(var item in App.news.Values.Where(a => a.rank == crank).OrderByDescending(a => a.datestring).ToList())
            {
                if (!news.Contains (item)) {
                    // An item whose id is higher than the first row's id goes to the top;
                    // otherwise it goes to the end.
                    if (news.Count > 0 && news.First ().id < item.id) {
                        news.Insert (0, item);
                    } else {
                        news.Add (item);
                    }
                }
            }
            load_new = false;
        }

        void List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return; // dont do anything if we just de-selected the row

            var item = e.SelectedItem as NewsClass; // cast the selected item to what you bound to it

            if (item == null) {
                return;
            }

            // Navigation happens only when the main page is a MainPage; the row is still
            // deselected either way.
            var mp = (Application.Current.MainPage as MainPage);

            if (mp != null) {
                OneNews onenews = new OneNews (item);
                mp.rootNavigationPage.Navigation.PushAsync (onenews);
            }

            newsList.SelectedItem = null; // de-select the row after ward
        }

        protected override void OnParentSet ()
        {
            base.OnParentSet ();
            GoogleAnalytics.Current.Tracker.SendView ("News");
            pager.ToLeft += (object sender, EventArgs e) => {
                crank--;
                // After a decrement, a rank ending in 00 wraps to month 12 of the previous year
                // (YYYY00 becomes (YYYY-1)12).
                if(crank % 100 == 0) {
                    crank = crank - 100 + 12;
                }
                this.pager.setRightVisible (crank < max_rank);
                this.pager.setLeftVisible (crank > 199001);

                int year_r = (int)Math.Floor((double)crank / (double) 100);
                int month_r = (crank) % 100;
                // Builds the pager label from the new rank as an upper-case month and year.
                String month_c = new DateTime (year_r, month_r, 1).ToString ("MMMM yyyy").ToUpper ();
                this.pager.setCurrentText (month_c);
                spinner.IsVisible = true;
                spinner.IsRunning = true;
                this.reloadNews ();
            };
            pager.ToRight += (object sender, EventArgs e) => {
                crank++;
                // After an increment, a rank ending in 13 wraps to month 01 of the next year.
                if(crank % 100 == 13) {
                    crank = crank + 100 - 12;
                }
                this.pager.setRightVisible (crank < max_rank);
                this.pager.setLeftVisible (crank > 199001);

                int year_r = (int)Math.Floor((double)crank / (double) 100);
                int month_r = (crank) % 100;
                String month_c = new DateTime (year_r, month_r, 1).ToString ("MMMM yyyy").ToUpper ();
                this.pager.setCurrentText (month_c);
                spinner.IsVisible = true;
                spinner.IsRunning = true;
                this.reloadNews ();
            };
        }

        public async Task reloadNews() {
            int current_year = (int)Math.Floor((double)crank / (double) 100);
            int current_month = (crank) % 100;

            // The list is emptied before the request so it shows nothing while the spinner runs.
            newsList.ItemsSource = null;
            await Requests.GetNews (null, current_month.ToString(), current_year.ToString(), "", null);
            await Task.Delay (300);
            string month = new DateTime (current_year, current_month, 1).ToString ("MMMM yyyy").ToUpper ();


            // Replaces the collection with a new instance; the ItemAppearing handler reads
            // this.news, so later appends go to this instance.
            news = new ObservableCollection <NewsClass>(App.news.Values.Where(a => a.rank == crank).OrderByDescending(a => a.datestring).ToList());

            pager.setCurrentText (month);

            // When the month has no items, ItemsSource stays null and the list stays empty.
            if (news.Count > 0) {
                newsList.ItemsSource = news;
            }
            if (newsList.ItemsSource != null) {
                // Scrolls the first item into view without animation so a newly chosen month opens
                // at its top.
                List<NewsClass> notinlist = newsList.ItemsSource.OfType<NewsClass>().ToList ();
                if (notinlist.Count > 0) {
                    NewsClass firstormax = notinlist.FirstOrDefault ();
                    if (firstormax != null) {
                        newsList.ScrollTo (firstormax, ScrollToPosition.Start, false);
                    }
                }
            }

            spinner.IsRunning = false;
            spinner.IsVisible = false;


        }
        /// <summary>
        /// Starts a reload for the current crank without awaiting it; reloadNews turns the spinner
        /// off when it finishes.
        /// </summary>
        public void Reload()
        {
            spinner.IsRunning = true;
            spinner.IsVisible = true;
            this.reloadNews ();
        }
        protected override void OnRemoved (View view)
        {
            base.OnRemoved (view);
            GC.Collect();
        }

        void Handle_Scrolled (object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            // The handler does nothing.
            return;
        }
}
}
