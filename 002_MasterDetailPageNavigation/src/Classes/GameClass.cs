/*
 * Holds one game's fields together with read-only display values worked out from them. These are
 * the day and month, a score-or-time text, a TV icon name, whether a betting link exists for this
 * platform, and colors that swap when either team is Settings.favorite_team. Every computed
 * property reads the fields and Settings again on each get, so it follows later changes without
 * any refresh step.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using MasterDetailPageNavigation.Pages;

namespace MasterDetailPageNavigation.Classes
{
    public class GameClass
    {
        public int id { get; set; }
        public string date { get; set; }
        public string time { get; set; }
        public int current { get; set; }
        public int round_id { get; set; }
        public string round_name { get; set; }
        public string champion { get; set; }
        public int league_id { get; set; }
        public string league_name { get; set; }
        public int gamestate { get; set; }
        public string place { get; set; }
        public string ref1 { get; set; }
        public string ref2 { get; set; }
        public string ref3 { get; set; }
        public int hid { get; set; }
        public int aid { get; set; }
        public string hteam { get; set; }
        public string ateam { get; set; }
        public string hlogo { get; set; }
        public string alogo { get; set; }
        public string hresult { get; set; }
        public string aresult { get; set; }
        public string gametime { get; set; }
        /// <summary>
        /// These lists start empty rather than null.
        /// </summary>
        public List<string> periods_title { get; set; } = new List<string>();
        public List<string> periods_singoly { get; set; } = new List<string>();
        public List<string> periods_prog { get; set; } = new List<string>();
        public string home_stat_html { get; set; }
        public string away_stat_html { get; set; }
        public int stat_html_height { get; set; }
        public string pariez_link_ios { get; set; }
        public string pariez_link_android { get; set; }
        public string pariez_text { get; set; }

        public string day
        {
            // date is parsed on each get with the current culture and throws if it is null or
            // cannot be parsed; a date on the 5th gives "05".
            get { return DateTime.Parse(date).ToString("dd"); }
        }

        public string month
        {
            // The abbreviated month name in the current culture, upper-cased, e.g. "JAN" for
            // January in English.
            get { return DateTime.Parse(date).ToString("MMM").ToUpper(); }
        }

        public string getResult
        {
            get
            {
                // States 2 and 3 show the score, e.g. hresult "81" and aresult "77" give "81 -
                // 77"; every other state shows the time text.
                if (gamestate == 2 || gamestate == 3)
                    return hresult + " - " + aresult;
                else
                    return time;
            }
        }

        public bool isTV
        {
            get { return gamestate == 2; }
        }

        public string gameTV
        {
            // Null outside state 2, so no icon name is given.
            get { return isTV ? "tv.png" : null; }
        }

        public bool getPariez
        {
            get
            {
                // Both the text and the link of the running platform must be non-empty; any
                // platform other than iOS is checked against the android link.
                return !string.IsNullOrEmpty(pariez_text) &&
                    !string.IsNullOrEmpty(Device.RuntimePlatform == "iOS" ? pariez_link_ios : pariez_link_android);
            }
        }

        private bool isFav
        {
            get
            {
                // False when no favorite team is set; true when its id matches the home or the
                // away team id.
                if (Settings.favorite_team != null &&
                    (Settings.favorite_team.id == hid || Settings.favorite_team.id == aid))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// These color pairs invert for a favorite's game: blue background with white text instead
        /// of white background with blue and black text.
        /// </summary>
        public Color getFavBG
        {
            get { return isFav ? MyColors.blue : MyColors.white; }
        }

        public Color getDateColor
        {
            get { return isFav ? MyColors.white : MyColors.blue; }
        }

        public Color getVLineColor
        {
            get { return isFav ? MyColors.white : MyColors.orange; }
        }

        public Color getTitleColor
        {
            get { return isFav ? MyColors.white : MyColors.black; }
        }

        public Color getDetailsColor
        {
            get { return isFav ? MyColors.orange : MyColors.blue; }
        }

        public GameClass() { }
    }
}
