/*
 * A header row built from its compiled XAML; disableSeparator hides the separator element, and
 * this class has no way to show it again.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassificaHeader : StackLayout
    {
        public ClassificaHeader()
        {
            InitializeComponent();
        }

        public void disableSeparator()
        {
            separator.IsVisible = false;
        }
    }
}
