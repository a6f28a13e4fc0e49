/*
 * Upserts freshly fetched lists into the shared dictionaries on App. News and standings entries
 * are replaced outright by id. Leagues and games already present keep their stored object, and
 * non-null property values are copied onto it. Top-people rows are grouped into TopOffClass
 * buckets: per round and type, or per type for the season. Each bucket holds a people dictionary
 * keyed by player id. Within one list, a later item with the same key overwrites an earlier one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MasterDetailPageNavigation
{
    public static class Merge
    {
        public static void mergeNews(List<Classes.NewsClass> new_list)
        {
            // A new id is added; an existing id gets the incoming object in place of the old one.
            foreach (Classes.NewsClass m in new_list)
            {
                if (!App.news.ContainsKey(m.id))
                {
                    App.news.Add(m.id, m);
                }
                else
                {
                    App.news[m.id] = m;
                }
            }
        }

        public static void mergeStandings(List<Classes.StandingClass> standing_list)
        {
            foreach (Classes.StandingClass m in standing_list)
            {
                if (!App.standings.ContainsKey(m.id))
                {
                    App.standings.Add(m.id, m);
                }
                else
                {
                    App.standings[m.id] = m;
                }
            }
        }

        /// <summary>
        /// Updates target in place so the object stored in the dictionary stays the same instance.
        /// </summary>
        public static void CopyValues<T>(T target, T source)
        {
            // Uses the compile-time type T, so only properties visible on T are copied, even if
            // the objects are of a subtype.
            var t = typeof(T);

            var properties = t.GetRuntimeProperties().Where(prop => prop.CanRead && prop.CanWrite);

            foreach (var prop in properties)
            {
                var value = prop.GetValue(source, null);
                // A null in source never clears a value on target. Value-type properties box to
                // non-null, so they are always copied, including zeros.
                if (value != null)
                {
                    prop.SetValue(target, value, null);
                }
            }
        }

        public static void mergeLeagues(List<Classes.LeagueClass> league_list)
        {
            foreach (Classes.LeagueClass m in league_list)
            {
                if (!App.leagues.ContainsKey(m.id))
                {
                    App.leagues.Add(m.id, m);
                }
                else
                {
                    // Copies values into the stored league instead of replacing it.
                    Merge.CopyValues(App.leagues[m.id], m);
                }
            }
        }

        public static void mergeGames(List<Classes.GameClass> game_list)
        {
            foreach (Classes.GameClass m in game_list)
            {
                if (!App.games.ContainsKey(m.id))
                {
                    App.games.Add(m.id, m);
                }
                else
                {
                    Merge.CopyValues(App.games[m.id], m);
                }
            }
        }

        public static void mergeTopOffs(List<Classes.TopPeople> tp_list)
        {
            foreach (Classes.TopPeople m in tp_list)
            {
                // Bucket key joins round id and type, e.g. round_id 12 and type "goals" give
                // "12goals".
                string key = m.round_id.ToString() + m.type;
                if (App.topoffs.ContainsKey(key))
                {
                    if (App.topoffs[key].peoples.ContainsKey(m.player_id))
                    {
                        App.topoffs[key].peoples[m.player_id] = m;
                    }
                    else
                    {
                        App.topoffs[key].peoples.Add(m.player_id, m);
                    }
                }
                else
                {
                    // A new bucket takes type, round and current from the first row seen for its
                    // key; later rows only update the people dictionary.
                    App.topoffs.Add(key, new Classes.TopOffClass(m.type, m.round_id, m.round, m.current, new Dictionary<string, Classes.TopPeople>()));
                    App.topoffs[key].peoples.Add(m.player_id, m);
                }
            }
        }

        public static void mergeTopOffSeason(List<Classes.TopPeople> tp_list)
        {
            foreach (Classes.TopPeople m in tp_list)
            {
                string key = m.type;
                if (App.topoffseason.ContainsKey(key))
                {
                    if (App.topoffseason[key].peoples.ContainsKey(m.player_id))
                    {
                        App.topoffseason[key].peoples[m.player_id] = m;
                    }
                    else
                    {
                        App.topoffseason[key].peoples.Add(m.player_id, m);
                    }
                }
                else
                {
                    // Season buckets are keyed by type alone, with round id 0 and an empty round
                    // name.
                    App.topoffseason.Add(key, new Classes.TopOffClass(m.type, 0, "", m.current, new Dictionary<string, Classes.TopPeople>()));
                    App.topoffseason[key].peoples.Add(m.player_id, m);
                }
            }
        }

    }
}
