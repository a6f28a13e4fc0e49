// Stand-in for Plugin.GoogleAnalytics: the tracker records the views it is sent.
using System.Collections.Generic;
using Plugin.GoogleAnalytics.Abstractions;

namespace Plugin.GoogleAnalytics.Abstractions
{
    public class Config
    {
        public string TrackingId { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
    }

    public class Tracker
    {
        public List<string> Views { get; } = new List<string>();

        public void SendView(string viewName)
        {
            lock (Views) Views.Add(viewName);
        }
    }
}

namespace Plugin.GoogleAnalytics
{
    public class GoogleAnalytics
    {
        public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

        public Config Config { get; } = new Config();
        public Tracker Tracker { get; } = new Tracker();
        /// <summary>
        /// Empty here: Config is never read, and SendView stores names instead of sending hits.
        /// </summary>
        public void InitTracker()
        {
        }
    }
}
