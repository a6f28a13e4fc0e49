using System;
using System.Diagnostics;
using System.IO;
using MasterDetailPageNavigation.Pages;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MasterDetailPageNavigation.Tests
{
    // The league server stand-in on a free port and the platform stand-in set up as the console head does it.
    public class LeagueAppFixture : IDisposable
    {
        readonly Process server;

        public string Url { get; }
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("league-app").FullName;

        public LeagueAppFixture()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            string configuration = dir.Parent.Name;
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "LeagueServer")))
                dir = dir.Parent;
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(dir.FullName, "stubs", "LeagueServer", "bin", configuration, "net10.0", "LeagueServer.dll"));
            // The server has to write its base URL as the last word of its first output line; a
            // slash is appended.
            info.ArgumentList.Add("0");
            server = Process.Start(info);
            Url = server.StandardOutput.ReadLine().Split(' ')[^1] + "/";

            // Set before Init so that all saved data goes to this temporary folder.
            Forms.DataFolder = PCLStorage.FileSystem.LocalStoragePath = DataFolder;
            Forms.Init();
            Requests.serverUrl = Url;
        }

        public string SplashScreen { get; private set; }

        // Starts the app anew, as the console head does; with no favourite team saved unless the saved one is kept.
        public MainPage StartApp(bool keepSaved = false)
        {
            Forms.Reset();
            // Settings is static, so the team chosen by an earlier start would survive without
            // this.
            Settings._favorite_team = null;
            if (!keepSaved)
                File.Delete(Path.Combine(DataFolder, Settings.DataFilename));
            Forms.LoadApplication(() => new App());
            // Read straight after loading, before the main page is up, so it shows the splash.
            SplashScreen = Forms.Screen();
            Assert.True(Forms.WaitUntil(() => Application.Current.MainPage is MainPage));
            Forms.Settle();
            return (MainPage)Application.Current.MainPage;
        }

        // Starts the app and skips the choice of a favourite team: the home.
        public MainPage Home()
        {
            var main = StartApp();
            Do("tap Ignorer");
            return main;
        }

        public static string Do(string command)
        {
            // Settles before reading, so the screen reflects everything the command started.
            Forms.Command(command);
            Forms.Settle();
            return Forms.Screen();
        }

        public void Dispose()
        {
            Forms.Reset();
            // Kills the server's child processes too.
            server.Kill(true);
            server.WaitForExit();
            // Deleted last, once nothing writes into it any more.
            Directory.Delete(DataFolder, true);
        }
    }

    [CollectionDefinition(Name)]
    public class LeagueAppCollection : ICollectionFixture<LeagueAppFixture>
    {
        public const string Name = "LeagueApp";
    }
}
