/*
 * A grid showing one news record: the constructor stores it, builds the XAML layout, then makes
 * that record the layout's binding context.
 */
using MasterDetailPageNavigation.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsItem : Grid
    {
        public NewsClass news { get; set; }

        public NewsItem(NewsClass _news)
        {
            news = _news;
            InitializeComponent();
            BindingContext = news;
        }
    }
}
