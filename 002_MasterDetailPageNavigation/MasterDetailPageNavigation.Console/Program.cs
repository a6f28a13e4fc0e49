using System;
using Xamarin.Forms;

namespace MasterDetailPageNavigation.Console
{
    // The platform head, like MainActivity on a phone: start the platform, point the app at its server, load the app.
    public static class Program
    {
        public static void Main(string[] args)
        {
            Forms.Init();
            Requests.serverUrl = args[0];
            Forms.LoadApplication(() => new App());
            Forms.RunConsole(System.Console.In);
        }
    }
}
