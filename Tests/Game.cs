// The tests' way into the program: the host's start and commands on a fresh persistent folder.
// The engine is one static world, so the tests run one at a time.
using System;
using System.Collections.Generic;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Game
    {
        private const System.Reflection.BindingFlags Hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;

        // A new, empty persistent folder (save.json, PlayerPrefs, cloud files).
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "blackies-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // Starts the program at a scene, as `dotnet run --project Host -- scene` does.
        public static string Start(string scene = "TreeScene", string folder = null)
        {
            folder ??= NewFolder();
            // A new process starts with no Play Games session, no bundle kept in a static field, no ad and no tree lock.
            typeof(GooglePlayGames.PlayGamesPlatform).GetField("_instance", Hidden).SetValue(null, null);
            typeof(View.TitleViewHandler).GetField("hopoverBundle", Hidden).SetValue(null, null);
            typeof(Assets.MeldeFen.Common.Utils.SimpleSingleton<Assets.Scripts.Ads.AdMob>).GetField("instance", Hidden).SetValue(null, null);
            ((System.Collections.Generic.HashSet<object>)typeof(Tree.TreeView).GetField("locks", Hidden).GetValue(null)).Clear();
            // Nor the plain singletons whose events the challenges subscribe to (the engine's reset destroys their
            // subscribers without messages, so a former test's handlers would still answer a win or a pause).
            typeof(Assets.MeldeFen.Common.Utils.SimpleSingleton<Assets.Scripts.View.VictoryViewBehaviour.M3VictoryViewBehavior>)
                .GetField("instance", Hidden).SetValue(null, null);
            typeof(Assets.MeldeFen.Common.Utils.SimpleSingleton<View.PauseViewBahaviour.M3PauseViewBehaviour>)
                .GetField("instance", Hidden).SetValue(null, null);
            Host.Program.Start(folder, scene);
            return folder;
        }

        // Starts the program as above, with the remote config's server answering remoteConfig (remote_config.json in
        // the web folder, here the persistent folder).
        public static string Start(string scene, string folder, string remoteConfig)
        {
            File.WriteAllText(Path.Combine(folder, "remote_config.json"), remoteConfig);
            var web = Environment.GetEnvironmentVariable("BLACKIES_WEB");
            Environment.SetEnvironmentVariable("BLACKIES_WEB", folder);
            try { return Start(scene, folder); }
            finally { Environment.SetEnvironmentVariable("BLACKIES_WEB", web); }
        }

        // Runs a host command line ("click TitleVM.Play", "wait 2", "swipe left"...).
        public static void Do(string command)
        {
            if (!Host.Commands.Run(command)) throw new ArgumentException("not a command: " + command);
        }

        // What the screen shows, a line an object, as the host's `show` prints it.
        public static List<string> Shown() => Host.Commands.Shown();
    }
}
