// Stand-in for the league API server (Requests.serverUrl): answers the calls of Requests and FinalEight from data.json beside it.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

var D = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
var inv = CultureInfo.InvariantCulture;
var today = DateTime.Today;
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
int I(JsonNode? n) => n == null ? 0 : n.GetValue<int>();
string S(JsonNode? n) => n?.ToString() ?? "";
List<JsonObject> L(string k) => D[k]!.AsArray().Select(n => n!.AsObject()).ToList();
JsonArray Arr(IEnumerable<JsonNode> xs) => new(xs.ToArray());
JsonArray Strs(IEnumerable<string> xs) => Arr(xs.Select(x => (JsonNode)x));
string Day(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss", inv);

var teams = L("teams").ToDictionary(t => I(t["id"]));
var players = L("players");
var rounds = L("rounds").ToDictionary(r => I(r["id"]));
var roundDate = rounds.Values.ToDictionary(r => I(r["id"]), r => today.AddDays(I(r["day"])));
var current = rounds.Values.GroupBy(r => I(r["lid"])).ToDictionary(g => g.Key, g => I(g.MinBy(r => Math.Abs((roundDate[I(r["id"])] - DateTime.Now).Ticks))!["id"]));
var games = L("games");
var favorites = new JsonArray();
int tick = 0;

int Lid(JsonObject g) => I(teams[I(g["h"])]["lid"]);
DateTime GDate(JsonObject g) => (g["r"] == null ? today : roundDate[I(g["r"])]).AddDays(I(g["d"])) + TimeSpan.Parse(S(g["t"]), inv);
IEnumerable<JsonObject> Finished(int lid) => games.Where(g => g["r"] != null && I(g["s"]) == 3 && Lid(g) == lid).OrderBy(GDate);
List<JsonObject> Squad(int team) => players.Where(p => I(p["team_id"]) == team).ToList();
int[][] Q(JsonObject g)
{
	var q = (g["q"]?.AsArray() ?? []).Select(x => x!.AsArray().Select(I).ToArray()).ToArray();
	if (I(g["s"]) == 2) { q[^1][0] += (tick + 1) / 2 * 2; q[^1][1] += tick / 2 * 2; }
	return q;
}
(int h, int a) Score(JsonObject g) { var q = Q(g); return (q.Sum(x => x[0]), q.Sum(x => x[1])); }
int[]? Box(JsonObject g, JsonObject p)
{
	int t = I(p["team_id"]), i = Squad(t).IndexOf(p);
	if (t == I(g["a"])) i += Squad(I(g["h"])).Count; else if (t != I(g["h"])) return null;
	return g["box"]?[i]?.AsArray().Select(I).ToArray();
}
string Table(string[] head, IEnumerable<IEnumerable<object>> rows) =>
	"<table><tr>" + string.Concat(head.Select(h => "<th>" + h + "</th>")) + "</tr>" +
	string.Concat(rows.Select(r => "<tr>" + string.Concat(r.Select(c => "<td>" + c + "</td>")) + "</tr>")) + "</table>";
string PLink(JsonObject p) => $"<a href=\"#\" onclick=\"invokeCSharpAction('player:{p["id"]}')\">{p["name"]}</a>";
string[] boxHead = ["Joueur", "Pts", "Reb", "Pd"];

JsonObject Game(JsonObject g)
{
	int id = I(g["id"]), s = I(g["s"]), r = I(g["r"]);
	JsonObject h = teams[I(g["h"])], a = teams[I(g["a"])];
	var q = Q(g);
	var d = GDate(g);
	var refs = D["refs"]!.AsArray();
	var o = new JsonObject
	{
		["id"] = id, ["date"] = Day(d), ["time"] = d.ToString("HH:mm", inv), ["current"] = r == current[Lid(g)] ? 1 : 0, ["round_id"] = r,
		["round_name"] = g["f8"] != null ? S(g["f8"]) : S(rounds[r]["name"]),
		["champion"] = g["f8"] != null ? "Final Eight" : S(L("leagues").First(l => I(l["id"]) == Lid(g))["app_name"]),
		["gamestate"] = s, ["place"] = S(h["address"]),
		["ref1"] = S(refs[id % 5]), ["ref2"] = S(refs[(id + 1) % 5]), ["ref3"] = S(refs[(id + 2) % 5]),
		["hid"] = I(h["id"]), ["aid"] = I(a["id"]), ["hteam"] = S(h["name"]), ["ateam"] = S(a["name"]),
		["hlogo"] = "http://stats-mobile.example/img/team-logo/" + h["id"] + ".png", ["alogo"] = "http://stats-mobile.example/img/team-logo/" + a["id"] + ".png",
		["gametime"] = s == 2 ? S(g["gt"]) : s == 3 ? "Terminé" : "",
		["periods_title"] = Strs(q.Select((_, i) => i < 4 ? "Q" + (i + 1) : "OT")),
		["periods_singoly"] = Strs(q.Select(x => x[0] + "-" + x[1])),
		["periods_prog"] = Strs(q.Select((_, i) => q.Take(i + 1).Sum(x => x[0]) + "-" + q.Take(i + 1).Sum(x => x[1])))
	};
	if (s > 1) { o["hresult"] = q.Sum(x => x[0]); o["aresult"] = q.Sum(x => x[1]); }
	if (s == 3)
	{
		string Stat(JsonObject t) => Table(boxHead, Squad(I(t["id"])).Select(p => Box(g, p)!.Cast<object>().Prepend(PLink(p))));
		o["home_stat_html"] = Stat(h); o["away_stat_html"] = Stat(a);
		o["stat_html_height"] = 20 * (Math.Max(Squad(I(h["id"])).Count, Squad(I(a["id"])).Count) + 1);
	}
	if (g["bet"] != null)
	{
		o["pariez_link_ios"] = S(D["bet_url"]) + id + "?os=ios"; o["pariez_link_android"] = S(D["bet_url"]) + id + "?os=android";
		o["pariez_text"] = "Parier sur ce match";
	}
	return o;
}

JsonObject Team(JsonObject t)
{
	int id = I(t["id"]);
	var o = t.DeepClone().AsObject();
	var rows = Finished(I(t["lid"])).Where(g => I(g["h"]) == id || I(g["a"]) == id).Select(g =>
	{
		bool home = I(g["h"]) == id; var (hs, as_) = Score(g);
		return (home, won: home == hs > as_, row: new object[] { S(rounds[I(g["r"])]["name"]), (home ? "vs " : "@ ") + S(teams[I(g[home ? "a" : "h"])]["sname"]), hs + "-" + as_, home == hs > as_ ? "V" : "D" });
	}).ToList();
	string[] place = ["", "casa", "fuori"], res = ["", "vinte", "perse"];
	for (int p = 0; p < 3; p++)
		for (int r = 0; r < 3; r++)
			o[p + r == 0 ? "tutte_html" : "solo_" + place[p] + (p > 0 && r > 0 ? "_" : "") + res[r] + "_html"] =
				Table(["Journée", "Adversaire", "Score", "V/D"], rows.Where(x => (p == 0 || x.home == (p == 1)) && (r == 0 || x.won == (r == 1))).Select(x => x.row));
	o["stat_html_height"] = 20 * (rows.Count + 1);
	return o;
}

JsonObject Player(JsonObject p)
{
	var o = p.DeepClone().AsObject();
	int t = I(p["team_id"]);
	var rows = Finished(I(teams[t]["lid"])).Where(g => Box(g, p) != null).Select(g => Box(g, p)!.Cast<object>()
		.Prepend(S(teams[I(g[I(g["h"]) == t ? "a" : "h"])]["sname"])).Prepend(S(rounds[I(g["r"])]["name"]))).ToList();
	o["image"] = "http://media.league.example/players/" + p["id"] + ".jpg";
	o["tname"] = S(teams[t]["name"]);
	o["stat_html"] = Table(["Journée", "Adversaire", "Pts", "Reb", "Pd"], rows);
	o["stat_html_height"] = 20 * (rows.Count + 1);
	return o;
}

JsonArray Standings(int lid, int r)
{
	if (!rounds.TryGetValue(r, out var round) || I(round["lid"]) != lid || roundDate[r] > DateTime.Now) return [];
	var fin = Finished(lid).Where(g => roundDate[I(g["r"])] <= roundDate[r]).Select(g => (g, sc: Score(g))).ToList();
	var table = teams.Values.Where(t => I(t["lid"]) == lid).Select(t =>
	{
		int id = I(t["id"]);
		var mine = fin.Where(x => I(x.g["h"]) == id || I(x.g["a"]) == id).Select(x => I(x.g["h"]) == id ? x.sc.h - x.sc.a : x.sc.a - x.sc.h).ToList();
		int w = mine.Count(x => x > 0), l = mine.Count - w;
		return (t, w, l, pts: 2 * w + l, diff: mine.Sum());
	}).OrderByDescending(x => x.pts).ThenByDescending(x => x.diff).ToList();
	return Arr(table.Select((x, i) => new JsonObject
	{
		["id"] = r * 100 + I(x.t["id"]), ["current"] = r == current[lid] ? 1 : 0, ["round_id"] = r, ["team_id"] = I(x.t["id"]), ["tname"] = S(x.t["name"]),
		["position_string"] = (i + 1).ToString(), ["point_string"] = x.pts.ToString(), ["winloss_string"] = x.w + "-" + x.l,
		["winloss_percent_string"] = (x.w + x.l == 0 ? 0 : 100 * x.w / (x.w + x.l)) + "%"
	}));
}

JsonArray Tops(IEnumerable<JsonObject> fin, JsonObject? round, bool full)
{
	var lines = fin.SelectMany(g => players.Select(p => (p, b: Box(g, p))).Where(x => x.b != null)).GroupBy(x => x.p).ToList();
	string[] types = ["Points", "Rebonds", "Passes"];
	int n = 0;
	return Arr(types.SelectMany((type, k) => lines
		.Select(x => (p: x.Key, v: round != null ? x.Sum(y => y.b![k]) : x.Average(y => y.b![k])))
		.OrderByDescending(x => x.v).ThenBy(x => S(x.p["name"])).Take(full ? lines.Count : 3)
		.Select((x, i) => new JsonObject
		{
			["id"] = ++n, ["type"] = type, ["rank"] = i + 1, ["val"] = x.v.ToString(round != null ? "0" : "0.0", inv),
			["name"] = S(x.p["name"]), ["player_id"] = S(x.p["id"]), ["team_id"] = I(x.p["team_id"]), ["key"] = S(teams[I(x.p["team_id"])]["key"]),
			["himage"] = "http://media.league.example/players/" + x.p["id"] + ".jpg",
			["round_id"] = round == null ? 0 : I(round["id"]), ["round"] = round == null ? "" : S(round["name"]),
			["current"] = round == null || I(round["id"]) == current[I(round["lid"])] ? 1 : 0
		})));
}

DateTime NDate(JsonObject n)
{
	var m = new DateTime(today.Year, today.Month, 1).AddMonths(I(n["m"]));
	int day = Math.Min(I(n["day"]), I(n["m"]) == 0 ? today.Day : DateTime.DaysInMonth(m.Year, m.Month));
	return m.AddDays(day - 1) + TimeSpan.Parse(S(n["t"]), inv);
}

JsonObject News(JsonObject n)
{
	string id = S(n["id"]), content = S(n["content"]);
	return new JsonObject
	{
		["id"] = I(n["id"]), ["date"] = Day(NDate(n)), ["title"] = S(n["title"]), ["source"] = "Ligue", ["url"] = "http://www.league.example/news/" + id,
		["content"] = content, ["contentshort"] = content.Length > 60 ? content[..60] + "…" : content, ["type"] = "news", ["key"] = S(n["key"]),
		["image"] = "http://media.league.example/news/" + id + ".jpg", ["image_mini"] = "http://media.league.example/news/" + id + "_mini.jpg"
	};
}

JsonNode? Answer(string? f, Func<string, string?> P)
{
	int N(string k) => int.TryParse(P(k), out var v) ? v : 0;
	int lid = N("league_id");
	switch (f)
	{
		case "GetLeagues": return D["leagues"]!.DeepClone();
		case "GetTeams": return Arr(teams.Values.Where(t => I(t["lid"]) == lid).Select(Team));
		case "GetTeam": return teams.TryGetValue(N("team_id"), out var team) ? Team(team) : null;
		case "AddToFavorite":
			var fav = new JsonObject { ["league"] = lid, ["team"] = N("team_id"), ["token"] = P("token"), ["type"] = P("type"), ["app_version"] = P("app_version") };
			favorites.Add(fav);
			Console.WriteLine("favorite " + fav.ToJsonString());
			return new JsonObject { ["result"] = "ok" };
		case "Favorites": return favorites.DeepClone();
		case "GetNews":
			var news = L("news").Where(n => (P("id") == null || S(n["id"]) == P("id")) && (P("highlight") != "1" || I(n["hl"]) == 1)
				&& (string.IsNullOrEmpty(P("team")) || S(n["key"]) == P("team"))
				&& (P("month") == null || NDate(n).Month == N("month")) && (P("year") == null || NDate(n).Year == N("year")));
			return Arr(news.OrderByDescending(NDate).ThenByDescending(n => I(n["id"])).Skip(N("from")).Take(4).Select(News));
		case "GetGames":
			tick++;
			int round = P("round") != null ? N("round") : current.GetValueOrDefault(lid);
			return Arr(games.Where(g => g["r"] != null && Lid(g) == lid && I(g["r"]) == round).OrderBy(GDate).Select(Game));
		case "GetGame":
			tick++;
			var game = games.FirstOrDefault(g => I(g["id"]) == N("game_id"));
			return game == null ? null : Game(game);
		case "GetStandings": return Standings(lid, P("round") != null ? N("round") : current.GetValueOrDefault(lid));
		case "GetTopOff":
			if (P("all_season") == "1") return Tops(Finished(lid), null, P("full") == "1");
			var r = rounds.GetValueOrDefault(P("round") != null ? N("round") : current.GetValueOrDefault(lid));
			return r == null || I(r["lid"]) != lid ? [] : Tops(Finished(lid).Where(g => I(g["r"]) == I(r["id"])), r, P("full") == "1");
		case "GetRounds":
			return Arr(rounds.Values.Where(r => I(r["lid"]) == lid).Select(r => new JsonObject
				{ ["id"] = I(r["id"]), ["round"] = I(r["round"]), ["phase"] = I(r["phase"]), ["name"] = S(r["name"]), ["date"] = Day(roundDate[I(r["id"])]) }));
		case "GetPlayers": return Arr(players.Where(p => I(p["team_id"]) == N("team_id")).Select(Player));
		case "GetPlayer":
			var player = players.FirstOrDefault(p => S(p["id"]) == P("player_id"));
			return player == null ? null : Player(player);
		case "GetImages":
			return Arr(L("images").Where(x => I(x["team_id"]) == N("team_id")).Select(x => { var o = x.DeepClone(); o["type"] = 1; return o; }));
		case "GetVideos":
			var videos = L("videos");
			if (P("team_id") == null) return Arr(videos.Select(v => v.DeepClone()));
			return Arr(videos.Where(v => I(v["team_id"]) == N("team_id")).Select(v => new JsonObject
				{ ["type"] = 2, ["id"] = I(v["id"]), ["thumb"] = S(v["image"]), ["big"] = "https://www.dailymotion.com/video/" + v["video"], ["title"] = S(v["title"]), ["team_id"] = I(v["team_id"]) }));
		case "FinalEight": return Arr(games.Where(g => g["f8"] != null).OrderBy(GDate).Select(Game));
		case "FinalEightPartners": return D["partners"]!.DeepClone();
	}
	return null;
}

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "0"));
var app = builder.Build();
IResult Api(HttpRequest rq)
{
	string? P(string k) => rq.Query[k].FirstOrDefault();
	string f = P("f") ?? "", dev = P("device") ?? "";
	if (f is not ("FinalEight" or "FinalEightPartners" or "Favorites") && (dev.Length < 5 ||
		!string.Equals(P("validation"), Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(dev[^5..] + S(D["key"])))), StringComparison.OrdinalIgnoreCase)))
		return Results.StatusCode(403);
	JsonNode? res;
	lock (favorites) res = Answer(f, P);
	return res == null ? Results.NotFound() : Results.Text(res.ToJsonString(json), "application/json");
}
app.MapGet("/", Api);
app.MapGet("/index.php", Api);
app.MapGet("/json/settings.json", () => Results.Text(new JsonObject { ["splash"] = S(D["splash"]) }.ToJsonString(json), "application/json"));
app.Start();
Console.WriteLine("LeagueServer listening on " + app.Urls.First());
app.WaitForShutdown();
