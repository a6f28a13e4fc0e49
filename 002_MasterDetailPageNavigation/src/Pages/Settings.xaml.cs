/*
 * Shows the user's favorite team on a settings page and saves that choice as JSON in local
 * storage. The static favorite_team property loads the file on first read and rewrites it on every
 * set, blocking on the async file calls. The button pushes a team-selection page onto the main
 * navigation stack. OnAppearing refreshes the label and logo so a choice made there shows on
 * return.
 */
using PCLStorage;
using System;
using Xamarin.Forms;
using Newtonsoft.Json;
using MasterDetailPageNavigation.Elements;
using MasterDetailPageNavigation.Classes;
using Plugin.GoogleAnalytics;
using Plugin.FirebasePushNotification;

namespace MasterDetailPageNavigation.Pages {
	public partial class Settings : ContentPage{

		public static string DataFilename = "PersonalData.dat";

        public static TeamClass _favorite_team = null;

		public static TeamClass favorite_team {
			get {
				// While nothing is loaded, each read checks the file again; read or parse errors
				// are swallowed and leave null.
				if(_favorite_team == null) {
					try {
						var folder = FileSystem.Current.LocalStorage;

						if(folder.CheckExistsAsync(DataFilename).Result == ExistenceCheckResult.FileExists) {
							string jsonData = folder.GetFileAsync(DataFilename).Result.ReadAllTextAsync().Result;
							_favorite_team = JsonConvert.DeserializeObject<TeamClass>(jsonData);
						}
					} catch(Exception e){

					}
				}
				return _favorite_team;
			}
			set {
                _favorite_team = value;

                try{
					// A null team serializes as "null", which later loads back as null.
					string jsonData = JsonConvert.SerializeObject(_favorite_team);
					FileSystem.Current.LocalStorage.CreateFileAsync(DataFilename, CreationCollisionOption.OpenIfExists).Result.WriteAllTextAsync(jsonData).Wait();
				} catch(Exception e){

				}
			}
		}

		/// <summary>
		/// The constructor sets the page itself as the command parameter, so this lambda can reach
		/// the page instance.
		/// </summary>
		public Command change_command = new Command((sender) => {
			var view = sender as Settings;
			if(view != null) {
				view.changeButtonPressed();
			}
		});

		public Settings (){
			InitializeComponent();

			pager.setCurrentText("Équipe favorite");
            teamSelectBtn.CommandParameter = this;
            teamSelectBtn.Command = change_command;
			update();
        }

		public void changeButtonPressed() {
			var view = Application.Current.MainPage as MainPage;
			if(view != null) {
				view.rootNavigationPage.Navigation.PushAsync(new SelectTeam());
			}
		}

		private void update() {
			if(favorite_team != null) {
				favoriteTeam_label.Text = favorite_team.name;
				favImage.Source = favorite_team.logo;
			} else {
				favImage.Source = null;
				favoriteTeam_label.Text = "-";
			}
		}

		protected override void OnAppearing() {
			GoogleAnalytics.Current.Tracker.SendView("Settings");

			update();
		}
	}
}
