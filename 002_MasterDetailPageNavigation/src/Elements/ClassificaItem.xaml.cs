/*
 * Shows one standing as a tappable grid row. Tapping it opens that team's page on the main page's
 * navigation stack. The constructor that takes a standing also makes it the binding context for
 * the XAML.
 */
using FFImageLoading.Forms;
using MasterDetailPageNavigation.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassificaItem : Grid
    {
        /// <summary>
        /// Source of the team_id that ThisClicked reads. The parameterless constructor leaves it
        /// unset.
        /// </summary>
        public Classes.StandingClass standing { get; set; }

        public ClassificaItem()
        {
            InitializeComponent();

            // Each constructor registers its own single-tap recognizer that forwards to
            // ThisClicked.
            var gestureRecognizer = new TapGestureRecognizer
                                    {
                                        NumberOfTapsRequired = 1
                                    };

            gestureRecognizer.Tapped += (sender, args) => {
                ThisClicked(sender, args);
                };

            GestureRecognizers.Add(gestureRecognizer);
        }

        public ClassificaItem(Classes.StandingClass _standing)
        {
            this.standing = _standing;
            InitializeComponent();
            // XAML bindings resolve against the standing's properties.
            BindingContext = standing;

            var gestureRecognizer = new TapGestureRecognizer
                                    {
                                        NumberOfTapsRequired = 1
                                    };

            gestureRecognizer.Tapped += (sender, args) => {
                ThisClicked(sender, args);
                };

            GestureRecognizers.Add(gestureRecognizer);
        }

        public void ThisClicked(object s, object e)
        {
            // If the app's MainPage is not a MainPage, the tap does nothing.
            var _page = App.Current.MainPage as MainPage;
            if (_page != null)
            {
                // PushAsync is not awaited, so the handler returns before the page push finishes.
                _page.rootNavigationPage.Navigation.PushAsync(new OneTeam(standing.team_id));
            }
        }
    }
}
