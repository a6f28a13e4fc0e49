/*
 * One team's row in a league table. It holds text already formatted for display, a logo address
 * built from team_id, and colors that invert when the team is Settings.favorite_team.
 */
using Xamarin.Forms;
using MasterDetailPageNavigation.Pages;

namespace MasterDetailPageNavigation.Classes
{
    public class StandingClass
    {
        public int id { get; set; }
        public int current { get; set; }
        public int round_id { get; set; }
        public int team_id { get; set; }
        public int league_id { get; set; }
        public string league_name { get; set; }

        public string position_string { get; set; }
        public string tname { get; set; }
        public string point_string { get; set; }
        public string winloss_string { get; set; }
        public string winloss_percent_string { get; set; }

        public string logo { get {
                // Built from team_id on each get, so team_id 12 ends the address in "/12.png".
                return "http://stats-mobile.example/img/team-logo/" + team_id + ".png";
            } }

        private bool isFav
        {
            // False when no favorite team is set.
            get { return Settings.favorite_team != null && Settings.favorite_team.id == team_id; }
        }

        public Color getFavBG
        {
            get { return isFav ? MyColors.blue : MyColors.white; }
        }

        public Color getDetailsColor
        {
            get { return isFav ? MyColors.white : MyColors.blue; }
        }

        public StandingClass() { }
    }
}
