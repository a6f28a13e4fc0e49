/*
 * Shows the teams held in App.teams as a tappable ticket list inside a StackLayout, and opens a
 * team's ticket_url when its row is selected. Reload shows the spinner, then reloadTickets binds
 * the list and hides the spinner again.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MasterDetailPageNavigation.Classes;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tickets : StackLayout, IPage
    {
        private ObservableCollection<TeamClass> ticket;

        public Tickets()
        {
            // The collection copies the dictionary's values at construction, so teams added to
            // App.teams later do not appear.
            ticket = new ObservableCollection<TeamClass>(App.teams.Values);
           
            InitializeComponent();
            this.ticketList.ItemAppearing += (sender, e) =>
            {
            };
        }

        void List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, which this
            // guard ignores.
            if (e.SelectedItem == null)
            {
                return;
            }
            var item = e.SelectedItem as TeamClass;

            if (item == null)
            {
                return;
            }

            // new Uri throws if ticket_url is null or not an absolute URI.
            Device.OpenUri(new Uri(item.ticket_url));
            // Resetting the selection lets the same row be tapped again.
            ticketList.SelectedItem = null;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // This override runs on every Parent change, so each attach logs a "Tickets" view.
            Plugin.GoogleAnalytics.GoogleAnalytics.Current.Tracker.SendView("Tickets");
        }

        public async Task reloadTickets(int? month = null)
        {
            ticketList.ItemsSource = ticket;
            spinner.IsRunning = false;
            spinner.IsVisible = false;
        }

        public void Reload()
        {
            spinner.IsRunning = true;
            spinner.IsVisible = true;
            reloadTickets();
        }

        protected override void OnRemoved(Xamarin.Forms.View view)
        {
            base.OnRemoved(view);
            GC.Collect();
        }

        private void Handle_Scrolled(object sender, ScrolledEventArgs e)
        {

        }
    }
}
