/*
 * Shows one TopOffClass entry as a Xamarin.Forms stack layout: its head image, team image, type
 * label and a list of its TopPeople. Selecting a list row pushes an OnePlayer page for that player
 * onto the main page's root navigation stack, then clears the selection. Team image taps go to the
 * shared App.toppoff_team_tap recognizer, with the entry as binding context.
 */
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Pages;

namespace MasterDetailPageNavigation.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopOffItem : StackLayout
    {
        public TopOffClass top_off { get; set; }

        public ObservableCollection<TopPeople> peoples
        {
            // Builds a new collection from top_off.peoples.Values on every read, or an empty one
            // when top_off is null, so edits to it never reach top_off; assignments are ignored.
            get { if (this.top_off != null) return new ObservableCollection<TopPeople>(top_off.peoples.Values); return new ObservableCollection<TopPeople>(); }
            set { }
        }

        public TopOffItem(TopOffClass __top_off)
        {
            this.top_off = __top_off;
            InitializeComponent();

            this.head_image.Source = this.top_off.getTopHeadImage;
            this.team_image.Source = this.top_off.getTopHeadTeamImage;
            this.type_label.Text = this.top_off.type;

            if (this.top_off != null)
                this.list.ItemsSource = this.top_off.peoples.Values;

            this.list.ItemSelected += List_ItemSelected;

            this.team_image.BindingContext = top_off;
            this.team_image.GestureRecognizers.Add(App.toppoff_team_tap);
        }

        private void List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            TopPeople player = e.SelectedItem as TopPeople;
            if (player == null) return;

            MainPage mp = App.Current.MainPage as MainPage;
            if (mp != null)
            {
                // Concatenating with an empty string turns player_id into the string that
                // OnePlayer takes.
                mp.rootNavigationPage.Navigation.PushAsync(new OnePlayer("" + player.player_id));
            }

            // Clearing the selection lets the same row be picked again; the resulting
            // null-selection event is dropped by the check at the top.
            this.list.SelectedItem = null;
        }

        protected override void OnRemoved(View view)
        {
            base.OnRemoved(view);
            return;
        }
    }
}
