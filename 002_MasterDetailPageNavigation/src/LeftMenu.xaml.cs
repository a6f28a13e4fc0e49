/*
 * Builds the side-menu page. It adjusts padding, title and icon per platform, then fills its list
 * view with eight fixed entries, each pairing a display title and icon file with a page name. The
 * list view is exposed through a public property.
 */
using System.Collections.Generic;

using Xamarin.Forms;


using MasterDetailPageNavigation.Classes;

namespace MasterDetailPageNavigation
{
	public partial class LeftMenu : ContentPage
	{
		public ListView ListView { get { return listView; } }

		public LeftMenu ()
		{
			InitializeComponent ();

			if (Device.OS == TargetPlatform.iOS)
			{
				// Give margins, because with a NavigationBar, there is no space
				Padding = new Thickness(0, 60, 0, 0);
			}

			// Set the header icon
			if (Device.OS != TargetPlatform.iOS) {
				
				// OnPlatform takes the iOS, Android and Windows Phone values in that order, so
				// Android gets "icon.png" and Windows Phone gets "Assets/icon.png".
				var headerIconShortPath = Device.OnPlatform<string> ("", "", "Assets/");
				var headerIconPath = string.Format ("{0}{1}", headerIconShortPath, "icon.png");
				Icon = headerIconPath;


				Title = "Home";
			} else {
				Title = " ";
			}

			// Entries show in the order they are added, and each pageName is what identifies the
			// target page.
			var items = new List<LeftMenuItem> (); 

			items.Add (
				new LeftMenuItem{ 
					Title = "Accueil",
					IconSource = "home.png",
					pageName = "Main"
				}
			);

			items.Add (
				new LeftMenuItem{ 
					Title = "Actus",
					IconSource = "news.png",
					pageName = "News"
				}
			);

			items.Add (
				new LeftMenuItem{ 
					Title = "Calendrier",
					IconSource = "calendar.png",
					pageName = "Calendario"
				}
			);  

			items.Add (
				new LeftMenuItem{ 
					Title = "Classement",
					IconSource = "standing.png",
					pageName = "Standings"
				}
			);

			items.Add (
				new LeftMenuItem{ 
					Title = "Top journée",
					IconSource = "todo.png",
					pageName = "TopOff"
				}
			);

			items.Add (
				new LeftMenuItem{ 
					Title = "Top saison",
					IconSource = "todo.png",
					pageName = "TopOffSeason"
				}
			);

			items.Add (
				new LeftMenuItem{ 
					Title = "Video",
					IconSource = "play.png",
					pageName = "Videos"
				}
			);

			items.Add (
				new LeftMenuItem{ 
					Title = "Fantasy League",
					IconSource = "reminders.png",
					pageName = "FantasyLeague"
				}
			);

			// A List raises no change notifications, so the list must be complete before this
			// assignment.
			listView.ItemsSource = items;
		}
	}
}
