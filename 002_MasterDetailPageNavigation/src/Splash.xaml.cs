/*
 * Splash page that builds its XAML layout, then shows an image whose source string comes from
 * Requests.getSplashUrl.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Cache;
using FFImageLoading;

namespace MasterDetailPageNavigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Splash : ContentPage
    {
        public Splash()
        {

            // Must run first, because it creates the XAML-named starterImage that the following
            // lines assign to.
            InitializeComponent();
            string url = Requests.getSplashUrl();
            // The string converts implicitly to an ImageSource.
            starterImage.Source = url;
        }
    }
}
