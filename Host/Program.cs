// The program's start: does Unity's part for the game. Scenes are built in code (Host/Scenes, one class a scene with a
// static Build()), frames run on the engine stand-in's clock, typed commands become input (Commands.cs).
//   dotnet run --project Host [-- SceneName]      (default: TreeScene, the game's first scene)
// Persistent data (PlayerPrefs, save.json) live in the folder $BLACKIES_DATA, else ./save; web requests read files
// under $BLACKIES_WEB, else web/ beside the program, built from Host/web (see Host.csproj and UnityWebRequest in
// stubs/UnityEngine/Assets.cs).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var data = Path.GetFullPath(Environment.GetEnvironmentVariable("BLACKIES_DATA") ?? "save");
            Console.WriteLine("Persistent data: " + data);
            Start(data, args.Length > 0 ? args[0] : "TreeScene");
            var shown = Commands.Shown();
            Commands.Run("show");
            string line;
            while ((line = Console.ReadLine()) != null && (line = line.Trim()) != "quit")
            {
                if (line.Length == 0) continue;
                Console.WriteLine("> " + line);
                try
                {
                    if (!Commands.Run(line)) Console.WriteLine("Commands: click <path>, tap x y, hold <path> <s>, drag x1 y1 x2 y2, swipe left|right|up|down, key <KeyCode>, wait <s>, show, board, quit");
                }
                catch (Exception e) // a mistyped command, or the game failing in a click as Unity would log it
                {
                    Console.WriteLine(e is ArgumentException || e is FormatException || e is IndexOutOfRangeException ? "Failed: " + e.Message : "Exception: " + e);
                }
                var now = Commands.Shown();
                if (line != "show" && line != "board") Commands.PrintChanges(shown, now);
                shown = now;
            }
            Driver.Reset(data); // writes PlayerPrefs out, as quitting the app does
            return 0;
        }

        // A fresh engine on the persistent folder, every scene registered, the scene loaded and run for half a second.
        public static void Start(string persistentFolder, string scene)
        {
            Driver.Reset(persistentFolder);
            Driver.ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
            Driver.WebRoot = Path.GetFullPath(Environment.GetEnvironmentVariable("BLACKIES_WEB") ?? Path.Combine(AppContext.BaseDirectory, "web"));
            foreach (var t in typeof(Program).Assembly.GetTypes())
            {
                var build = t.Namespace == "Host.Scenes" ? t.GetMethod("Build", BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes) : null;
                // A scene whose name can't be a class name ("2048") gives it in a `public const string Name`.
                if (build != null) Driver.RegisterScene(t.GetField("Name")?.GetRawConstantValue() as string ?? t.Name, build.CreateDelegate<Action>());
            }
            // The game's achievements as the Play console lists them (GPGSIds, as the plugin writes that list), id → name.
            GooglePlayGames.PlayGamesPlatform.GameAchievements = typeof(GPGSIds).GetFields().Where(f => f.Name.StartsWith("achievement_"))
                .ToDictionary(f => (string)f.GetRawConstantValue(), f => f.Name.Substring("achievement_".Length));
            Driver.IsEditor = scene == "Editor"; // the level editor's own start is the only one in the editor
            Driver.LoadScene(scene);
            Driver.RunSeconds(0.5f);
        }
    }
}
