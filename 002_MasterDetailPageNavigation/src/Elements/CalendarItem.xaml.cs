/*
 * Shows one game as a tappable calendar cell whose XAML bindings read from the GameClass set as
 * BindingContext. Tapping the cell acts on the game's state: state 2 opens an external address
 * ending in the game id, state 3 pushes a OneGame page onto the main page's navigation stack, and
 * other states do nothing. When the game reports getPariez, a second tap handler on rigth_grid
 * opens a link chosen by platform. An item built with the parameterless constructor has no game,
 * so its taps are ignored.
 */
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarItem : Grid
    {
        public GameClass gameclass { get; set; }
        /// <summary>
        /// Leaves gameclass null, so the null checks in ThisClicked make the tap do nothing until
        /// gameclass is assigned.
        /// </summary>
        public CalendarItem()
        {
            InitializeComponent();
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.NumberOfTapsRequired = 1;
            tapGestureRecognizer.Tapped += (sender, args) => { ThisClicked(sender, args);
            };
            this.GestureRecognizers.Add(tapGestureRecognizer);
        }
        public CalendarItem(GameClass _game)
        {
            gameclass = _game;
            InitializeComponent();
            this.BindingContext = _game;
          
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.NumberOfTapsRequired = 1;
            tapGestureRecognizer.Tapped += (sender, args) => { ThisClicked(sender, args);
            };
            this.GestureRecognizers.Add(tapGestureRecognizer);
            // getPariez is read only here, so changing it after construction neither adds nor
            // removes the second handler.
            if (gameclass.getPariez)
            {
                TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer();
                tapGestureRecognizer2.NumberOfTapsRequired = 1;
                tapGestureRecognizer2.Tapped += (sender, args) => {
                    PariezClicked(sender, args);
                };
                rigth_grid.GestureRecognizers.Add(tapGestureRecognizer2);
            }
        }
        public void ThisClicked(object s, object e)
        {
            if(gameclass!=null && gameclass.gamestate==2)
            {
                Device.OpenUri(new Uri("http://streams.example/?fra_" + gameclass.id));
            }
            else if(gameclass!=null && gameclass.gamestate==3)
            {
                // The cast yields null when the main page is another type, and then the tap does
                // nothing.
                var mp = Application.Current.MainPage as MainPage;
                if (mp != null)
                {
                    mp.rootNavigationPage.Navigation.PushAsync(new OneGame(gameclass.id));
                }
            }
        }
        public void PariezClicked(object s, object e)
        {
            // Every platform other than iOS gets pariez_link_android, not only Android.
            if (Device.RuntimePlatform == "iOS")
            {
                Device.OpenUri(new Uri(gameclass.pariez_link_ios));
            }
            else
            {
                Device.OpenUri(new Uri(gameclass.pariez_link_android));
            }
        }
        protected override void OnRemoved(View view)
        {
          
            base.OnRemoved(view);
        }
    }
}
