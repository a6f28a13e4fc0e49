/*
 * Fetches league data from one HTTP server and stores it in the app's shared static state. Each
 * request names a server function in an f= query parameter and deserializes the JSON reply with
 * Newtonsoft. Results are written straight into App dictionaries and lists, or handed to the Merge
 * helpers. Every call except getSplashUrl ends its URL with the cached device/validation suffix
 * from mpars. Several methods tag results with App.selectedLeague, so that league should be
 * selected before they run. Exceptions are caught inside each method, so callers learn of a
 * failure only through a false return, and many methods return true even then.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Xamarin.Forms;
using System.Collections.Generic;

namespace MasterDetailPageNavigation
{
    
    public class Requests
    {
        /// <summary>
        /// Base for every request. The "?f=", "json/settings.json" and "index.php" suffixes are
        /// appended directly, so the value must end with a slash.
        /// </summary>
        public static string serverUrl = "http://mobile.league.example/";

        /// <summary>
        /// Shared key that is hashed into the validation parameter and never sent on its own, so
        /// the server can only check the hash if it holds the same key.
        /// </summary>
        private static string sk = "YOUR_SECRET_KEY";

        /// <summary>
        /// Builds the "&amp;device=...&amp;validation=..." suffix once and caches it in vald. The
        /// push token is read only on the first access, so the suffix stays fixed for the rest of
        /// the process.
        /// </summary>
        private static string mpars
        {
            get
            {
                // An empty vald means nothing has been computed yet, because the field starts as
                // "" and is only ever set to a non-empty suffix.
                if (string.IsNullOrEmpty(vald))
                {
                    string device = CrossFirebasePushNotification.Current.Token;
                    // A missing token, or one shorter than five characters, is replaced by a fixed
                    // fallback, which guarantees the five-character Substring below is in range.
                    if (string.IsNullOrEmpty(device) || device.Length < 5)
                    {
                        device = "qwerasdf";
                    }
                    // validation is the lowercase hex MD5 of the token's last five characters
                    // followed by sk, with BitConverter's dashes stripped, giving 32 characters.
                    // For token "abcdefgh", the hashed text is "defgh" followed by the key.
                    string validation = BitConverter.ToString(MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(device.Substring(device.Length - 5, 5) + sk))).Replace("-", "").ToLower();
                    // Starts with "&" because every caller appends it after a query string that
                    // already has "?f=...".
                    vald = "&device=" + device + "&validation=" + validation;
                }
                return vald;
            }
        }

        /// <summary>
        /// Backing cache for mpars; "" means not yet computed.
        /// </summary>
        private static string vald = "";

        /// <summary>
        /// Blocks on a GET of json/settings.json and returns its "splash" value as a string,
        /// without the mpars suffix. A non-success status, a network error or a missing "splash"
        /// key all yield "". In the last case the null JToken's ToString throws and the catch
        /// returns the initial result.
        /// </summary>
        public static string getSplashUrl()
        {
            var client = new HttpClient();
            String result = "";
            try
            {
                var response = client.GetAsync(new Uri(serverUrl + "json/settings.json")).Result;
                if (response.IsSuccessStatusCode)
                {
                    JObject settings_obj = JsonConvert.DeserializeObject<JObject>(response.Content.ReadAsStringAsync().Result);
                    // Reads the "splash" property of the top-level JSON object. A reply that is
                    // not an object makes the indexer throw, which the catch turns into "".
                    result = settings_obj["splash"].ToString();
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
                return result;
            }
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Reloads App.teams with every team of a league and returns false only on an exception. A
        /// non-success status leaves App.teams as it was and still returns true.
        /// </summary>
        public static async Task<bool> GetTeamsAsync(int league_id)
        {
            var client = new HttpClient();
            try
            {
                var response = await client.GetAsync(new Uri(serverUrl + "?f=GetTeams&league_id=" + league_id + mpars));
                if (response.IsSuccessStatusCode)
                {
                    var teams = JsonConvert.DeserializeObject<List<Classes.TeamClass>>(
                        await response.Content.ReadAsStringAsync());

                    // The clear runs after deserialization but before the adds. A failure in the
                    // loop, such as a null list or a duplicate id, therefore leaves App.teams
                    // empty or partly filled when false is returned.
                    App.teams.Clear();
                    foreach (Classes.TeamClass team in teams)
                    {
                        team.league_id = league_id;
                        // Add throws on a repeated id, which ends the loop and makes the method
                        // return false.
                        App.teams.Add(team.id, team);
                    }
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
                return false;
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Blocking counterpart of GetTeamsAsync with the same URL, the same clearing and the same
        /// return rules. It waits on .Result instead of awaiting.
        /// </summary>
        public static bool GetTeams(int league_id)
        {
            var client = new HttpClient();
            try
            {
                var response = client.GetAsync(new Uri(serverUrl + "?f=GetTeams&league_id=" + league_id + mpars)).Result;
                if (response.IsSuccessStatusCode)
                {
                    var teams = JsonConvert.DeserializeObject<List<Classes.TeamClass>>(
                        response.Content.ReadAsStringAsync().Result);
                    App.teams.Clear();
                    foreach (Classes.TeamClass team in teams)
                    {
                        team.league_id = league_id;
                        App.teams.Add(team.id, team);
                    }
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
                return false;
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Sends a GET that registers a team as a favorite for a push token and blocks until it
        /// completes. The platform is reported as "iOS" or, for any other runtime, "Android". The
        /// values are concatenated into the URL as they are, so they must already be URL-safe.
        /// </summary>
        public static bool AddToFavorite(int league_id, int team_id, string token, string app_version)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=AddToFavorite&league_id=" + league_id + "&team_id=" + team_id + "&token=" + token + 
                    "&type=" + ((Device.RuntimePlatform == "iOS") ? "iOS" : "Android") + "&app_version=" + app_version + mpars;
                var response = client.GetAsync(new Uri(url)).Result;
                if (response.IsSuccessStatusCode)
                {
                    // The reply body is read and discarded, so true means only that no exception
                    // occurred, not that the server accepted the request.
                    var favorite = response.Content.ReadAsStringAsync().Result;
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
                return false;
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Requests news with optional filters, each added only when set. For highlight true and
        /// from 20, the URL is "?f=GetNews&amp;highlight=1&amp;from=20" plus mpars. Always returns
        /// true, because every exception is swallowed.
        /// </summary>
        public static async Task<bool> GetNews(bool? highlight = null, string month = null, string year = null, string team = "", int? from = null)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetNews";
                // Compares to true because highlight is nullable, so both null and false leave the
                // filter off.
                if (highlight == true)
                {
                    url += "&highlight=1";
                }
                if (!string.IsNullOrEmpty(month))
                {
                    url += "&month=" + month;
                }
                if (!string.IsNullOrEmpty(year))
                {
                    url += "&year=" + year;
                }
                // team defaults to "" rather than null. A null argument would throw here, inside
                // the try, and skip the request.
                if (team.Length > 0)
                {
                    url += "&team=" + team;
                }
                // Zero and negative offsets are not sent, so they behave the same as omitting
                // from.
                if (from != null && from > 0)
                {
                    url += "&from=" + from;
                }
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var news = JsonConvert.DeserializeObject<List<Classes.NewsClass>>(
                        await response.Content.ReadAsStringAsync());
                    // Highlights replace App.highlights wholesale, while other news goes through
                    // Merge.mergeNews to be combined with what is already held.
                    if (highlight == true)
                    {
                        App.highlights = news;
                    }
                    else
                    {
                        Merge.mergeNews(news);
                    }
                }
                response.Dispose();
            }
            catch { }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Uses the same GetNews endpoint filtered by id. The reply is still a list, which is
        /// merged like other news. Always returns true.
        /// </summary>
        public static async Task<bool> GetNewsById(int id)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetNews";
                url += "&id=" + id + mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var news = JsonConvert.DeserializeObject<List<Classes.NewsClass>>(
                        await response.Content.ReadAsStringAsync());
                    Merge.mergeNews(news);
                }
                response.Dispose();
            }
            catch { }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Blocking fetch of all leagues, passed to Merge.mergeLeagues. This request goes through
        /// "index.php" explicitly, unlike the others. Returns false only on an exception.
        /// </summary>
        public static bool GetLeagues()
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "index.php?f=GetLeagues" + mpars;
                var response = client.GetAsync(new Uri(url)).Result;
                if (response.IsSuccessStatusCode)
                {
                    var leagues = JsonConvert.DeserializeObject<List<Classes.LeagueClass>>(
                        response.Content.ReadAsStringAsync().Result);
                    Merge.mergeLeagues(leagues);
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
                return false;
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Fetches a league's games, optionally for one round, and merges them. Always returns
        /// true.
        /// </summary>
        public static async Task<bool> GetGames(int league_id, int? round = null)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetGames&league_id=" + league_id;
                if (round != null)
                {
                    url += "&round=" + round;
                }
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var games = JsonConvert.DeserializeObject<List<Classes.GameClass>>(
                        await response.Content.ReadAsStringAsync());

                    try
                    {
                        foreach (Classes.GameClass game in games)
                        {
                            // Tags come from App.selectedLeague, not from the league_id argument,
                            // so the two can differ if another league is selected. If tagging
                            // throws, for example when no league is selected, the inner catch
                            // stops it at that item and the merge still runs.
                            game.league_id = App.selectedLeague.id;
                            game.league_name = App.selectedLeague.name;
                        }
                    }
                    catch { }
                    Merge.mergeGames(games);
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Same pattern as GetGames for standings: optional round, tagging from App.selectedLeague,
        /// then Merge.mergeStandings. Always returns true.
        /// </summary>
        public static async Task<bool> GetStandings(int league_id, int? round = null)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetStandings&league_id=" + league_id;
                if (round != null)
                {
                    url += "&round=" + round;
                }
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var standings = JsonConvert.DeserializeObject<List<Classes.StandingClass>>(
                        await response.Content.ReadAsStringAsync());

                    try
                    {
                        foreach (Classes.StandingClass standing in standings)
                        {
                            standing.league_id = App.selectedLeague.id;
                            standing.league_name = App.selectedLeague.name;
                        }
                    }
                    catch { }
                    Merge.mergeStandings(standings);
                }
                response.Dispose();
            }
            catch { }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Calls the server's GetTopOff function with optional round and full values and merges the
        /// result through Merge.mergeTopOffs. Always returns true.
        /// </summary>
        public static async Task<bool> GetTopOffs(int league_id, int? round=null, int? full=null)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetTopOff&league_id=" + league_id;
                if (round != null)
                {
                    url += "&round=" + round;
                }
                if (full != null)
                {
                    // full is sent as its integer value, so a caller passing 0 still adds
                    // "&full=0"; only null omits it.
                    url += "&full=" + full;
                }
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var tops = JsonConvert.DeserializeObject<List<Classes.TopPeople>>(
                        await response.Content.ReadAsStringAsync());

                    try
                    {
                        foreach (Classes.TopPeople peoples in tops)
                        {
                            peoples.league_id = App.selectedLeague.id;
                            peoples.league_name = App.selectedLeague.name;
                        }
                    }
                    catch { }
                    Merge.mergeTopOffs(tops);
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Season-wide variant of GetTopOffs. It has no round filter and sends all_season=1.
        /// </summary>
        public static async Task<bool> GetTopOffSeason(int league_id, int? full = null)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetTopOff&league_id=" + league_id + "&all_season=1";
                if (full != null)
                {
                    url += "&full=" + full;
                }
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var tops = JsonConvert.DeserializeObject<List<Classes.TopPeople>>(
                        await response.Content.ReadAsStringAsync());
                    try
                    {
                        foreach (Classes.TopPeople peoples in tops)
                        {
                            peoples.league_id = App.selectedLeague.id;
                            peoples.league_name = App.selectedLeague.name;
                        }
                    }
                    catch { }
                    // Season results go to Merge.mergeTopOffSeason, kept apart from the per-round
                    // data that GetTopOffs merges.
                    Merge.mergeTopOffSeason(tops);
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Adds a league's rounds to App.rounds keyed by round number, without clearing the
        /// dictionary first. Always returns true.
        /// </summary>
        public static async Task<bool> GetRoundsAsync(int league_id)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetRounds&league_id=" + league_id;
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var rounds = JsonConvert.DeserializeObject<List<RoundClass>>(
                        await response.Content.ReadAsStringAsync());
                    try
                    {
                        foreach (RoundClass round in rounds)
                        {
                            round.league_id = App.selectedLeague.id;
                            round.league_name = App.selectedLeague.name;
                        }
                    }
                    catch { }
                    foreach (RoundClass round in rounds)
                    {
                        // Add throws on a key already present, including one from an earlier call.
                        // The outer catch then skips the remaining rounds.
                        App.rounds.Add(round.round, round);
                    }
                }
                response.Dispose();
            }
            catch { }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Blocking fetch of rounds that keys App.rounds differently from GetRoundsAsync. Always
        /// returns true.
        /// </summary>
        public static bool GetRounds(int league_id)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetRounds&league_id=" + league_id;
                url += mpars;
                var response = client.GetAsync(new Uri(url)).Result;
                if (response.IsSuccessStatusCode)
                {
                    var rounds = JsonConvert.DeserializeObject<List<RoundClass>>(
                        response.Content.ReadAsStringAsync().Result);
                    try
                    {
                        foreach (RoundClass round in rounds)
                        {
                            round.league_id = App.selectedLeague.id;
                            round.league_name = App.selectedLeague.name;
                        }
                    }
                    catch { }
                    try
                    {
                        foreach (RoundClass round in rounds)
                        {
                            // The key is phase and round joined as text and parsed back to an int,
                            // so phase 2, round 5 becomes "25", giving 25. A duplicate key or a
                            // parse failure ends the loop through the inner catch.
                            App.rounds.Add(int.Parse(round.phase.ToString() + round.round.ToString()), round);
                        }
                    }
                    catch { }
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Fetches one game and stores it under the requested id. Always returns true.
        /// </summary>
        public static async Task<bool> GetGame(int game_id)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetGame&game_id=" + game_id;
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var game = JsonConvert.DeserializeObject<Classes.GameClass>(
                        await response.Content.ReadAsStringAsync());
                    if (game != null)
                    {
                        try
                        {
                            game.league_id = App.selectedLeague.id;
                            game.league_name = App.selectedLeague.name;
                        }
                        catch { }

                        // A new game is added as it is. An existing one is passed to
                        // Merge.CopyValues together with the fresh copy, so the dictionary keeps
                        // its original object rather than being given the new one.
                        if (!App.games.ContainsKey(game_id))
                        {
                            App.games.Add(game_id, game);
                        }
                        else
                        {
                            Merge.CopyValues(App.games[game_id], game);
                        }
                    }
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Fetches one team and stores it under team_id, replacing any existing entry with the new
        /// object, unlike GetGame. Always returns true.
        /// </summary>
        public static async Task<bool> GetTeam(int team_id)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetTeam&team_id=" + team_id;
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var team = JsonConvert.DeserializeObject<Classes.TeamClass>(
                        await response.Content.ReadAsStringAsync());
                    // Tagging here is not guarded. If no league is selected, the exception reaches
                    // the outer catch and the team is not stored.
                    if (team != null && !App.teams.ContainsKey(team_id))
                    {
                        team.league_id = App.selectedLeague.id;
                        team.league_name = App.selectedLeague.name;
                        App.teams.Add(team_id, team);
                    }
                    else if (team != null && App.teams.ContainsKey(team_id))
                    {
                        team.league_id = App.selectedLeague.id;
                        team.league_name = App.selectedLeague.name;
                        App.teams[team_id] = team;
                    }

                }
                response.Dispose();
            }
            catch (System.Exception)
            {
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Inserts or replaces every player of a team in App.players by the player's own id. Always
        /// returns true.
        /// </summary>
        public static async Task<bool> GetPlayers(int team_id)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetPlayers&team_id=" + team_id;
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var players = JsonConvert.DeserializeObject<List<Classes.PlayerClass>>(
                        await response.Content.ReadAsStringAsync());
                    foreach (Classes.PlayerClass player in players)
                    {
                        // Entries are upserted, never cleared, so players from earlier calls
                        // remain.
                        if (App.players.ContainsKey(player.id))
                        {
                            App.players[player.id] = player;
                        }
                        else
                        {
                            App.players.Add(player.id, player);
                        }
                    }
                }
                response.Dispose();
            }
            catch { }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Fetches one player and upserts it into App.players. Always returns true.
        /// </summary>
        public static async Task<bool> GetPlayer(string player_id)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetPlayer&player_id=" + player_id;
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var player = JsonConvert.DeserializeObject<Classes.PlayerClass>(
                        await response.Content.ReadAsStringAsync());
                    if (player != null)
                    {
                        // The requested id overwrites whatever id the reply carried, so the
                        // dictionary key always matches what the caller asked for.
                        player.id = player_id;
                        if (App.players.ContainsKey(player.id))
                        {
                            App.players[player.id] = player;
                        }
                        else
                        {
                            App.players.Add(player.id, player);
                        }
                    }
                }
                response.Dispose();
            }
            catch (System.Exception)
            {
            }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Upserts a team's images into App.gallerys by image id. A null reply is skipped. Always
        /// returns true.
        /// </summary>
        public static async Task<bool> GetImages(int team_id)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetImages&team_id=" + team_id;
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var images = JsonConvert.DeserializeObject<List<Classes.GalleryClass>>(
                        await response.Content.ReadAsStringAsync());
                    if (images != null)
                    {
                        foreach (Classes.GalleryClass image in images)
                        {
                            if (App.gallerys.ContainsKey(image.id))
                            {
                                App.gallerys[image.id] = image;
                            }
                            else
                            {
                                App.gallerys.Add(image.id, image);
                            }
                        }
                    }
                }
                response.Dispose();
            }
            catch { }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Fetches a team's videos as GalleryClass items into the same App.gallerys dictionary as
        /// GetImages, so both share one id space.
        /// </summary>
        public static async Task<bool> GetVideos(int team_id)
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetVideos&team_id=" + team_id;
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var images = JsonConvert.DeserializeObject<List<Classes.GalleryClass>>(
                        await response.Content.ReadAsStringAsync());
                    if (images != null)
                    {
                        foreach (Classes.GalleryClass image in images)
                        {
                            if (App.gallerys.ContainsKey(image.id))
                            {
                                App.gallerys[image.id] = image;
                            }
                            else
                            {
                                App.gallerys.Add(image.id, image);
                            }
                        }
                    }
                }
                response.Dispose();
            }
            catch { }
            client.Dispose();
            return true;
        }

        /// <summary>
        /// Fetches videos without a team filter as VideoClass items and upserts them into
        /// App.videos by id. Always returns true.
        /// </summary>
        public static async Task<bool> GetPageVideos()
        {
            var client = new HttpClient();
            try
            {
                string url = serverUrl + "?f=GetVideos";
                url += mpars;
                var response = await client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                {
                    var videos = JsonConvert.DeserializeObject<List<Classes.VideoClass>>(
                        await response.Content.ReadAsStringAsync());
                    if (videos != null)
                    {
                        foreach (Classes.VideoClass video in videos)
                        {
                            if (App.videos.ContainsKey(video.id))
                            {
                                App.videos[video.id] = video;
                            }
                            else
                            {
                                App.videos.Add(video.id, video);
                            }
                        }
                    }
                }
                response.Dispose();
            }
            catch { }
            client.Dispose();
            return true;
        }
    }
}
