// The start: does the phone's part and no more. It reads the app's manifest (start page,
// capabilities, background agent), creates the App, raises Launching and navigates to the start
// page, or to the page given on the command line (as the phone does when a pinned tile or a hub
// item is tapped), lets the UI thread run a while and prints what the page shows. Each
// --pinned URI is a tile the user pinned in an earlier run. With --agent it then invokes the scheduled agent the app
// registered, as the OS does, and prints the tiles.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Phone.Scheduler;
using PhoneStandIn;

namespace PhoneHost
{
    public static class Phone
    {
        /// <summary>The app's manifest, installed beside the app.</summary>
        public static XElement Manifest
        {
            get { return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml")).Root.Element("App"); }
        }

        /// <summary>Starts the app at its start page, or at the page a tile or hub item names.</summary>
        public static Application Start(string uri)
        {
            var app = Manifest;
            Emulator.Capabilities = app.Element("Capabilities").Elements("Capability").Select(c => (string)c.Attribute("Name")).ToList();
            var appType = Assembly.Load("VelveNix").GetTypes().First(t => t.IsSubclassOf(typeof(Application)));
            var application = Emulator.StartApplication(appType);
            if (Emulator.Terminated == null)
            {
                Emulator.Navigate(uri ?? "/" + (string)app.Element("Tasks").Element("DefaultTask").Attribute("NavigationPage"));
            }
            return application;
        }

        /// <summary>Invokes the agent of the manifest for the periodic task the app scheduled, if any.</summary>
        public static ScheduledTaskAgent RunAgent(TimeSpan wait)
        {
            var agent = Manifest.Element("Tasks").Element("ExtendedTask").Element("BackgroundServiceAgent");
            PeriodicTask task = null;
            Emulator.WaitFor(() => (task = ScheduledActionService.GetActions<PeriodicTask>().FirstOrDefault()) != null, wait);
            if (task == null)
            {
                Emulator.Show("Agent", "the app scheduled no task");
                return null;
            }
            var agentType = Assembly.Load((string)agent.Attribute("Source")).GetType((string)agent.Attribute("Type"));
            var running = Emulator.InvokeAgent(agentType, task);
            Emulator.WaitFor(() => running.IsComplete, wait);
            Emulator.RunUntilIdle(wait);
            return running;
        }

        static int Main(string[] args)
        {
            bool runAgent = args.Contains("--agent");
            string uri = null;
            TimeSpan wait = TimeSpan.FromSeconds(15);
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--pinned" && i + 1 < args.Length)
                {
                    Emulator.PinTile(args[++i]);
                }
                else if (args[i].StartsWith("/"))
                {
                    uri = args[i];
                }
            }

            Start(uri);
            Emulator.RunUntilIdle(wait);
            Emulator.Show("Page", Emulator.Frame == null ? "none" : Emulator.Frame.CurrentSource + "");
            foreach (string line in Emulator.Screen())
            {
                Console.WriteLine("  " + line);
            }
            if (runAgent && Emulator.Terminated == null)
            {
                RunAgent(wait);
                foreach (var tile in Microsoft.Phone.Shell.ShellTile.ActiveTiles)
                {
                    Emulator.Show("Tile", tile.NavigationUri + " count " + tile.Data.Count + ", back title " + tile.Data.BackTitle + ", back image " + tile.Data.BackBackgroundImage);
                }
            }
            return Emulator.Terminated == null ? 0 : 1;
        }
    }
}
