/*
 * Sets up the master-detail shell. Choosing a left-menu item opens an external link, pushes the
 * Videos page, or switches the tab page to that item's page. App reaches the tab page and the root
 * navigation stack through mainTabPage and rootNavigationPage, and calls setFrameColor after
 * construction to tint the bar with the league colour. The push-notification events are subscribed
 * to, but their handlers take no action.
 */
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using Plugin.GoogleAnalytics;
using System;
using Xamarin.Forms;
using MasterDetailPageNavigation.Pages;
using MasterDetailPageNavigation.Classes;

namespace MasterDetailPageNavigation
{
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Wraps the tabPage field. setFrameColor and the menu handler use the field directly, so
        /// replacing it here changes their target too.
        /// </summary>
        public TabPage mainTabPage
        {
            get
            {
                return tabPage;
            }
            set
            {
                tabPage = value;
            }
        }

        public MainPage mainPage {
            get {
                return this;
            }
        }
        public NavigationPage rootNavigationPage {
            get
            {
                return rootNavigation;
            }
        }

        public MainPage()
        {
            InitializeComponent();

            leftMenu.ListView.ItemSelected += OnItemSelected;

            var os = Device.OS;

            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                foreach (var data in p.Data)
                {
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationError += (s, p) =>
            {
            };

            NavigationPage.SetHasBackButton(this, false); // Hidden back button
            rootNavigationPage.BarBackgroundColor = MyColors.blue;
            rootNavigationPage.BarTextColor = Color.White;
            mainTabPage.Title = "  Accueil";
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

        }
        public void setFrameColor()
        {
            // With no league selected, the bar keeps the blue set in the constructor.
            if (App.selectedLeague != null && rootNavigationPage != null)
            {
                rootNavigationPage.BarBackgroundColor = App.selectedHeaderColor;
                tabPage.setBottomColor(App.selectedHeaderColor);
            }
        }
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            LeftMenuItem item = e.SelectedItem as LeftMenuItem;

            // Fire your item tap event here...
            if (item != null)
            {
                if (item.pageName == "FantasyLeague")
                {
                    Device.OpenUri(new Uri("http://www.lnbfantasy.fr"));
                }
                else if (item.pageName == "Videos")
                {
                    // Looks up the app's main page rather than using this instance, so the push is
                    // skipped while this page is not yet the main page.
                    MainPage mp = Application.Current.MainPage as MainPage;
                    if(mp != null) {
                        mp.rootNavigationPage.Navigation.PushAsync(new Videos());
                    }
                }else{
                    tabPage.selectPage(item.pageName);
                }
                // Clearing the selection lets the same item fire again later. The resulting event
                // carries a null item, which the check above ignores.
                leftMenu.ListView.SelectedItem = null;
                IsPresented = false;
            }
        }

        private void rootNavigation_Popped(object sender, NavigationEventArgs e)
        {
            // Restores the bar title to the current tab's title once a pushed page is popped.
            mainTabPage.Title = tabPage.getPageTitle();
        }
    }
}
