/*
 * Data holders for teams and ranked people lists, mostly settable properties plus a few computed
 * ones. TeamClass and TopPeople build a logo image address from a numeric team id on every read,
 * so changing id or team_id changes that address at once. TopOffClass groups TopPeople entries for
 * one round and type in a string-keyed dictionary. Its getters report on the entry the dictionary
 * enumerates first, or return empty or zero values when it holds none.
 */
using System.Collections.Generic;


using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System.Linq;
using MasterDetailPageNavigation.Pages;

namespace MasterDetailPageNavigation.Classes
{
    public class TeamClass
    {
        public int id { get; set; }
        public int lid { get; set; }
        public string year { get; set; }
        public string name { get; set; }
        public string sname { get; set; }
        public string key { get; set; }
        public string date_from { get; set; }
        public string site { get; set; }
        public string email { get; set; }
        public string tel { get; set; }
        public string fax { get; set; }
        public string address { get; set; }
        public string ticket_url { get; set; }

        public int league_id { get; set; }
        public string league_name { get; set; }

        /// <summary>
        /// Computed on every read from id and never stored; for id 7 the address ends in
        /// team-logo/7.png.
        /// </summary>
        public string logo { get { 
                return "http://stats-mobile.example/img/team-logo/" + id + ".png";
            } }

        public string tutte_html { get; set; }
        public string solo_vinte_html { get; set; }
        public string solo_perse_html { get; set; }
        public string solo_casa_html { get; set; }
        public string solo_casa_vinte_html { get; set; }
        public string solo_casa_perse_html { get; set; }
        public string solo_fuori_html { get; set; }
        public string solo_fuori_vinte_html { get; set; }
        public string solo_fuori_perse_html { get; set; }

        public int stat_html_height { get; set; }


        public TeamClass()
        {
            
        }

        /// <summary>
        /// Converts lid with Convert.ToInt32, so a null string becomes 0 and non-numeric text
        /// throws FormatException; properties not assigned here keep their defaults.
        /// </summary>
        public TeamClass(int _id, string _lid, string _year, string _name, string _sname, string _logo)
        {
            id = _id;
            lid = System.Convert.ToInt32(_lid);
            year = _year;
            name = _name;
            sname = _sname;
        }

    }

    	public class TopPeople {
		public int id { get; set; }		
		public string val { get; set; }
		/// <summary>
		/// Returns val as text; reading it while val is null throws, so val must be set first.
		/// </summary>
		public string value { get { 
				return this.val.ToString ();
			} 
		}
		public string name { get; set; }
        public string key { get; set; }
        public int team_id { get; set; }
		public string player_id { get; set; }
		public string himage { get; set; }
        /// <summary>
        /// Uses the same address scheme as TeamClass.logo but keys it by team_id, so an unset
        /// team_id of 0 yields a path ending in 0.png.
        /// </summary>
        public string timage
        {
            get {
                return "http://stats-mobile.example/img/team-logo/" + team_id + ".png";
            }
        }
        public int round_id { get; set; }
		public string round { get; set; }
		public string type { get; set; }
		public int current { get; set; }
        public int rank { get; set; }

        public int league_id { get; set; }
        public string league_name { get; set; }

        /// <summary>
        /// Only rank 1 gets orange; every other rank, including the default 0, gets black.
        /// </summary>
        public Color getTextColor {
            get { 
                if (this.rank == 1)
                    return MyColors.orange;
                return MyColors.black;
            }
        }


        public TopPeople () { }
        public TopPeople (string _name) {
			name = _name;
		}

	}


	public class TopOffClass {
		public int current { get; set; }
		public int round_id { get; set; }
		public string round { get; set; }
		public string type { get; set; }

		/// <summary>
		/// Initialised so that a newly constructed instance reports Count 0 instead of failing; the
		/// setter replaces the whole dictionary rather than merging into it.
		/// </summary>
		Dictionary<string, TopPeople> _peoples = new Dictionary<string, TopPeople> ();
		public Dictionary<string, TopPeople> peoples {
			get { return this._peoples; }
			set { this._peoples = value; }
		}

		/// <summary>
		/// The Count check stops First() from throwing InvalidOperationException on an empty
		/// dictionary; otherwise the image comes from the first enumerated entry.
		/// </summary>
		public string getTopHeadImage {
			get { 
				if (this.peoples.Count == 0)
					return "";
				return peoples.Values.First().himage;
			}
		}
		public int getTopTeamId {
			get { 
				if (this.peoples.Count == 0)
					return 0;
				return peoples.Values.First().team_id;
			}
		}
        public string getTopHeadTeamImage
        {
            get
            {
                if (this.peoples.Count == 0)
                    return "";
                return peoples.Values.First().timage;
            }
        }

        public TopOffClass() { }
        /// <summary>
        /// Stores the passed dictionary itself, so later changes the caller makes to it show up in
        /// peoples.
        /// </summary>
        public TopOffClass(string _type, int _round_id, string _round, int _current, Dictionary<string, TopPeople> __peoples)
        {
            type = _type;
            round_id = _round_id;
            round = _round;
            current = _current;
            peoples = __peoples;
        }
    }
}
