/*
 * Holds one round's data and picks rounds from App.rounds by date. getCurrentRound finds the round
 * whose date is closest to local now. It can fall back to the latest past round. getPrev and
 * getNext step to the nearest earlier or later round.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MasterDetailPageNavigation
{
    public class RoundClass
    {
        public int id { get; set; }

        public int round { get; set; }

        public int phase { get; set; }

        public string name { get; set; }

        public DateTime date { get; set; }

        public int league_id { get; set; }

        public string league_name { get; set; }

        public RoundClass() { }

        public RoundClass(int _id, int _round, int _phase, string _name)
        {
            id = _id;
            round = _round;
            phase = _phase;
            name = _name;
        }

        /// <summary>
        /// Returns null when App.rounds is empty. Ties in distance go to the first match in
        /// dictionary order.
        /// </summary>
        public static RoundClass getCurrentRound(bool forOld = false)
        {
            if (App.rounds.Count > 0)
            {
                long now_ticks = DateTime.Now.Ticks;
                var list = App.rounds.Values.ToList();
                var searched_diff = list.Min(a => Math.Abs(a.date.Ticks - now_ticks));
                RoundClass current = list.FirstOrDefault(a => Math.Abs(a.date.Ticks - now_ticks) == searched_diff);

                if (current != null)
                {
                    // With forOld, a closest round that is still in the future is swapped for the
                    // latest round strictly before now. Example: now is day 10 and rounds fall on
                    // day 8 and day 11. Day 11 is closest at 1 day, but it is future, so day 8 is
                    // returned. With no past round, the future one is kept.
                    if (forOld)
                    {
                        if (current.date.Ticks > now_ticks)
                        {
                            var list_old = list.Where(a => now_ticks - a.date.Ticks > 0).ToList();
                            if (list_old.Count > 0)
                            {
                                long searched_old_diff = list_old.Min(a => now_ticks - a.date.Ticks);
                                RoundClass current_old = list.FirstOrDefault(a => now_ticks - a.date.Ticks == searched_old_diff);
                                if (current_old != null)
                                {
                                    return current_old;
                                }
                            }
                        }
                    }
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// Rounds with the same date as searched are excluded. Returns null when no earlier round
        /// exists.
        /// </summary>
        public static RoundClass getPrev(RoundClass searched)
        {
            List<RoundClass> rounds = App.rounds.Values.Where(a => a.date.Ticks < searched.date.Ticks).OrderByDescending(a => a.date.Ticks).ToList();
            if (rounds.Count > 0)
            {
                return rounds.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Mirrors getPrev: it takes the earliest round with a strictly later date, or null if
        /// there is none.
        /// </summary>
        public static RoundClass getNext(RoundClass searched)
        {
            List<RoundClass> rounds = App.rounds.Values.Where(a => a.date.Ticks > searched.date.Ticks).OrderBy(a => a.date.Ticks).ToList();
            if (rounds.Count > 0)
            {
                return rounds.FirstOrDefault();
            }
            return null;
        }
    }
}
