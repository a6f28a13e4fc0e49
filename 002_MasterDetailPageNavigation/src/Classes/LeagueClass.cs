/*
 * Plain settable fields for one league, with no checks or computed values.
 */
namespace MasterDetailPageNavigation.Classes
{
    public class LeagueClass
    {
        public int id { get; set; }
        public string name { get; set; }
        public string app_name { get; set; }
        public string color { get; set; }
        public int is_default { get; set; }
        public int list_order { get; set; }

        public LeagueClass() { }
    }
}
