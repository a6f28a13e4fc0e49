/*
 * A content view carrying a page name and a title, used as one tab's body by BetterTabs.
 */
using Xamarin.Forms;
using MasterDetailPageNavigation.Pages;

namespace BetterTabControls
{
    public class BetterTab : ContentView, IAppPage
    {
        public string pageName { get; set; }
        public string pageTitle { get; set; }
    }
}
