/*
 * Shared colors: two brand colors from hex, plus plain black and white.
 */
using Xamarin.Forms;

namespace MasterDetailPageNavigation
{
    public static class MyColors
    {
        public static Color blue = Color.FromHex("#2b2950");

        public static Color orange = Color.FromHex("#ff9a24");

        public static Color black = Color.Black;

        public static Color white = Color.White;
    }
}
