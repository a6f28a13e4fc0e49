/*
 * Lists the videos held in App.videos and opens a tapped one on its own OneVideo page. Reload
 * hides the list behind a spinner, awaits Requests.GetPageVideos, clears each video's play flag
 * and binds a snapshot of the values to the list.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MasterDetailPageNavigation.Classes;
using FFImageLoading.Forms;

using Plugin.GoogleAnalytics;

namespace MasterDetailPageNavigation.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Videos : ContentPage, IPage
	{
		public Videos ()
		{
			InitializeComponent ();

			Reload ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing ();
			GoogleAnalytics.Current.Tracker.SendView ("Videos");
		}

		/// <summary>
		/// Because this is async void, the constructor does not wait for it; the page shows the
		/// spinner until the request returns.
		/// </summary>
		public async void Reload() {
			IsBusy = true;

			spinner.IsVisible = true;
			spinner.IsRunning = true;
			videoList.IsVisible = false;

			await Requests.GetPageVideos ();

			foreach (var pair in App.videos)
				pair.Value.play = false;

			videoList.ItemsSource = App.videos.Values.ToList ();

			IsBusy = false;

			spinner.IsVisible = false;
			spinner.IsRunning = false;
			videoList.IsVisible = true;
		}

		/// <summary>
		/// The sender is a row's cached image, whose BindingContext is that row's VideoClass. The
		/// page is pushed only when the app's main page is a MainPage, onto its root navigation
		/// stack.
		/// </summary>
		void Handle_Tapped (object sender, EventArgs e)
		{
			var postImage = sender as CachedImage;
			if (postImage == null)
				return;

			var video = postImage.BindingContext as VideoClass;
			if (video == null)
				return;

			MainPage mainPage = Xamarin.Forms.Application.Current.MainPage as MainPage;
			if (null != mainPage)
			{
				OneVideo pg = new OneVideo (video);
				mainPage.rootNavigationPage.Navigation.PushAsync (pg);
			}
		}

		void Handle_ItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection lets the same row be selected again.
			videoList.SelectedItem = null;
		}

	}
}
