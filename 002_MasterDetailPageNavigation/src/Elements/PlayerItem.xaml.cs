/*
 * A grid showing one player record: the constructor stores it, builds the XAML layout, then makes
 * that record the binding context of that layout.
 */
using MasterDetailPageNavigation.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MasterDetailPageNavigation.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerItem : Grid
    {
        public PlayerClass playerclass { get; set; }

        public PlayerItem(PlayerClass _player)
        {
            playerclass = _player;
            InitializeComponent();
            BindingContext = playerclass;
        }
    }
}
