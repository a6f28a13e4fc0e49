/*
 * Plain data models for news items, menu entries, gallery media, players, videos and stat-table
 * headers, filled from JSON (the news date arrives under the "date" key) or through their
 * constructors, and read by view bindings. Most computed properties are recalculated on every
 * read. NewsClass parses its date string each time and checks the saved favorite team. VideoClass
 * builds a fresh HTML player page on each read. Nothing here stores derived values.
 */
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using MasterDetailPageNavigation.Pages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

namespace MasterDetailPageNavigation.Classes
{
    public class NewsClass
    {
        public int id { get; set; }
        /// <summary>
        /// Every date-derived property below calls DateTime.Parse on this string when read, so a
        /// null or unparseable value makes those reads throw rather than return a default.
        /// </summary>
        [JsonProperty("date")]
        public string datestring { get; set; }
        public string title { get; set; }
        public string source { get; set; }
        public string url { get; set; }
        public string content { get; set; }
        public string image { get; set; }
        public string image_mini { get; set; }
        public string contentshort { get; set; }
        public string type { get; set; }
        public string key { get; set; }

        public string day
        {
            get { return DateTime.Parse(datestring).ToString("dd"); }
        }

        public string month
        {
            // Formats with the current culture's abbreviated month name, then uppercases it; for a
            // date of 5 March 2021 under an English culture, day gives "05" and month gives "MAR".
            get { return DateTime.Parse(datestring).ToString("MMM").ToUpper(); }
        }

        public string dateformat
        {
            get { return DateTime.Parse(datestring).ToString("dd/MM/yyyy"); }
        }

        public int rank
        {
            get
            {
                DateTime d = DateTime.Parse(datestring);
                // Encodes year and month as one sortable number: March 2021 gives 2021*100+3 =
                // 202103. The day is dropped, so items from the same month share a rank.
                return d.Year * 100 + d.Month;
            }
        }

        public Color getCircleColor
        {
            get
            {
                // Orange marks news tied to the saved favorite team, blue everything else.
                if (isFav)
                    return MyColors.orange;
                else
                    return MyColors.blue;
            }
        }

        public bool isFav
        {
            get
            {
                // The null check lets this return false before any favorite is saved. Matching
                // uses string equality on key, so a favorite whose key is null matches items whose
                // key is also null.
                if (Settings.favorite_team != null &&
                    Settings.favorite_team.key == key)
                    return true;
                else
                    return false;
            }
        }

        public string getImage
        {
            get
            {
                // Chooses the full image when the main page is wider than 600 units, else the mini
                // one; it needs Application.Current.MainPage to be set and reflects the width at
                // the moment a binding reads it.
                return Application.Current.MainPage.Width > 600 ? image : image_mini;
            }
        }

        public NewsClass() { }

        /// <summary>
        /// Leaves id, source, url, image_mini, type and key at their defaults, so isFav can only
        /// match a favorite whose key is null.
        /// </summary>
        public NewsClass(string _date, string _title, string _contentshort, string _content, string _image)
        {
            datestring = _date;
            title = _title;
            contentshort = _contentshort;
            content = _content;
            image = _image;
        }

            
    }


    public class LeftMenuItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public string pageName { get; set; }
    }

    public class GalleryClass
    {
        /// <summary>
        /// getBorderColor reads this flag on each access, so it decides the border shown for the
        /// item.
        /// </summary>
        public bool isSelected { get; set; }

        public int type { get; set; }
        public int id { get; set; }
        public string thumb { get; set; }
        public string big { get; set; }
        public string title { get; set; }
        public int team_id { get; set; }

        public Color getBorderColor
        {
            get
            {
                if (isSelected)
                    return MyColors.orange;
                else
                    return MyColors.black;
            }
        }

        public GalleryClass() { }

        public GalleryClass(int _type, int _id, string _thumb, string _big)
        {
            type = _type;
            id = _id;
            thumb = _thumb;
            big = _big;
        }
    }

    public class PlayerClass
    {
        public string id { get; set; }
        public string name { get; set; }
        public string country { get; set; }
        public string city { get; set; }
        public string born { get; set; }
        public string image { get; set; }
        /// <summary>
        /// Appends team_id and ".png" to a fixed base path, so an unset team_id of 0 yields a path
        /// ending in "0.png".
        /// </summary>
        public string timage {get {return "http://team-assets.example/img/team-logo/" + team_id + ".png";} }
        public string tname { get; set; }
        public int no { get; set; }
        public string position { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        public string length { get; set; }
        public string weight { get; set; }
        public int team_id { get; set; }
        public string carrier { get; set; }
        public string personalize { get; set; }

        public List<TableHeaderCell> player_stat_headers { get; set; }
        /// <summary>
        /// Each inner list is one row of cell strings.
        /// </summary>
        public List<List<string>> player_stat_data { get; set; }

        public string stat_html { get; set; }
        public int stat_html_height { get; set; }

        public PlayerClass() {
        }

        public PlayerClass (string _id, string _name) { 
            id = _id;
            name = _name;
        }
    }

    public class VideoClass
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public string video { get; set; }
        public bool play { get; set; }

        /// <summary>
        /// This and ImageViewVisible are always opposites, so exactly one of the video and image
        /// views is visible for a given play value.
        /// </summary>
        public bool VideoViewVisible
        {
            get
            {
                return play;
            }
        }

        public bool ImageViewVisible
        {
            get
            {
                return !play;
            }
        }

        public HtmlWebViewSource videoSource
        {
            get
            {
                // Builds a page that loads the Dailymotion player script and creates a player in
                // the "player" div for the stored video id, set to autoplay with sound on. A new
                // source object is made on every read.
                string html = "<script src=\"https://api.dmcdn.net/all.js\"></script>\r\n" +
                "<div id=\"player\"></div>\r\n" +
                "<script>\r\n" +
                "var player = DM.player(document.getElementById(\"player\"), {\r\n" +
                "    video: \"" + video + "\",\r\n" +
                "    width: \"100%\",\r\n" +
                "    height: \"95%\",\r\n" +
                "    params: {\r\n" +
                "        autoplay: true,\r\n" +
                "        mute: false\r\n" +
                "    }\r\n" +
                "});\r\n" +
                "</script>";
                return new HtmlWebViewSource() { Html = html };
            }
        }

        public VideoClass() { }

        public VideoClass(int _id, string _video) {
            id = _id;
            video = _video;
        }
    }


    public class TableHeaderCell
    {
        public string text { get; set; }
        public int column_spacing { get; set; }
        public int width { get; set; }
        public int align { get; set; }

        public TableHeaderCell() { }

        /// <summary>
        /// align is not set here and stays 0.
        /// </summary>
        public TableHeaderCell(string _text, int _column_spacing, int _width)
        {
            text = _text;
            column_spacing = _column_spacing;
            width = _width;
        }
    }
}
