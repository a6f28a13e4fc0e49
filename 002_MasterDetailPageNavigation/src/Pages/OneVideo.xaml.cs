/*
 * Shows one video full-screen in a web view. The page keeps the VideoClass it was given. Each time
 * it appears, it logs an analytics view, unlocks rotation, hides the Android navigation and status
 * bars, and loads an HTML player for the video. On disappearing, it unloads that player, locks the
 * device to portrait and brings the Android bars back.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Services;
using FFImageLoading.Forms;

using Plugin.DeviceOrientation.Abstractions;
using Plugin.GoogleAnalytics;

namespace MasterDetailPageNavigation.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OneVideo : ContentPage
	{
        /// <summary>
        /// Set before InitializeComponent and read on every appearance: id names the analytics view
        /// and the video field is inserted into the player script.
        /// </summary>
        public VideoClass video;

		public OneVideo (VideoClass _video)
		{
            video = _video;

            InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();

			GoogleAnalytics.Current.Tracker.SendView ("Video/" + video.id);

			Plugin.DeviceOrientation.CrossDeviceOrientation.Current.UnlockOrientation ();

			if (Device.OS == TargetPlatform.Android) {
				NavigationPage.SetHasNavigationBar (this, false);
				DependencyService.Get<IStatusBar> ().HideStatusBar ();
				NavigationPage.SetHasNavigationBar (this, false);
			} 

			// The video field sits inside a double-quoted JavaScript string. The player fills the
			// view at 100% width and height, autoplays unmuted, pauses before unload, and on
			// resize takes the window's inner height in pixels.
			String urlVideo = "<script src=\"https://api.dmcdn.net/all.js\"></script>\r\n" +
                "<div id=\"player\"></div>\r\n" +
                "<script>\r\n" +
                "var player = DM.player(document.getElementById(\"player\"), {\r\n" +
                "    video: \"" + video.video + "\",\r\n" +
                "    width: \"100%\",\r\n" +
                "    height: \"100%\",\r\n" +
                "    fullscreen: true,\r\n" +
                "    params: {\r\n" +
                "        autoplay: true,\r\n" +
                "        mute: false\r\n" +
                "    }\r\n" +
                "});\r\n" +
                "window.onbeforeunload = function(){\r\n" +
                "    player.pause();\r\n" +
                "}\r\n" +
                "window.onresize = function(event) {    player.height = (event.srcElement || event.currentTarget).innerHeight + \"px\";   var pl = document.getElementById(\"player\");};</script><style>body{ padding: 0; margin: 0; }</style>";

            videoPlayer.Source = new HtmlWebViewSource { Html = urlVideo };
            videoPlayer.VerticalOptions = LayoutOptions.FillAndExpand;
		}

        protected override void OnDisappearing ()
        {
            this.videoPlayer.GoBack();
            // An empty HTML source replaces the player page, unloading the player script.
            this.videoPlayer.Source = new HtmlWebViewSource();
			base.OnDisappearing ();

			// Returns to portrait after OnAppearing unlocked rotation for this page.
			Plugin.DeviceOrientation.CrossDeviceOrientation.Current.LockOrientation (DeviceOrientations.Portrait);

			if (Device.OS == TargetPlatform.Android) {
				NavigationPage.SetHasNavigationBar (this, true);
				DependencyService.Get<IStatusBar> ().ShowStatusBar ();
			} 
			System.GC.Collect();
		}
		
	}
}
