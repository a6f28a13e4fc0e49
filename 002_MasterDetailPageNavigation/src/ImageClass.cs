/*
 * Holds one image record as three settable values: an integer id, a URL string and an integer
 * team_id.
 */
namespace MasterDetailPageNavigation
{
    public class ImageClass
    {
        public int id { get; set; }
        public string url { get; set; }
        public int team_id { get; set; }

        /// <summary>
        /// Leaves id and team_id at zero and url null until they are assigned.
        /// </summary>
        public ImageClass()
        {

        }

        public ImageClass(int _id,string _url,int _team_id)
        {
            id = _id;
            url = _url;
            team_id = _team_id;
        }
    }
}
