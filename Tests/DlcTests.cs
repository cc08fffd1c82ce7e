// Content packs: the DLC scene queues the packs, downloads them from the host's web folder, checks them
// against the shipped hashes, caches them and goes back to the tree.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Tree.Code;
using Tree.DLC;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DlcTests
    {
        private static readonly string[] Packs = { "treequests", "hopover", "tree2", "tree3", "tree4", "tree5" };

        private static string Message() => Game.Shown().FirstOrDefault(l => l.StartsWith("MessageView/Text "));

        // A returning player who has completed a hop-over level (so the title offers the hop-over), answered the
        // sign-in question and is up to date.
        private static string PlayerFolder(int currentTree = 0)
        {
            var folder = Game.NewFolder();
            var save = new JsonSave
            {
                Version = 20, today = DateTime.UtcNow.ToString("yyyy-MM-dd"), Events = { "google_auth_ask" }, bunldeVersionCode = 1,
                completed = { { "1", null } }, CurrentTree = currentTree
            };
            File.WriteAllText(Path.Combine(folder, "save.json"), FileUtils_M3Core.Serialize(save));
            return folder;
        }

        // The title's hop-over button with the pack not cached: the new-data message, then the DLC scene downloads and
        // caches the pack and goes back to the tree; the button now opens the hop-over levels, also after a restart.
        [Fact]
        public void HopoverButtonDownloadsThePackAndThenOpensTheLevels()
        {
            var folder = Game.Start("TreeScene", PlayerFolder());
            Game.Do("click TitleVM.Play");
            Assert.Contains("New data is available", Message());
            Game.Do("click MessageView.Click"); // covers the screen, loads the DLC scene, which downloads the pack
            Assert.Contains("DLC/webRequestBehaviour/partText \"1/1\"", Game.Shown());
            Game.Do("wait 1");
            Assert.Equal("TreeScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(DLCBehaviour.IsVersionCached("hopover"));

            Game.Start("TreeScene", folder);
            Game.Do("click TitleVM.Play");
            Game.Do("wait 1");
            Assert.Equal("HopoverLevelsScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        // Tree 2 with its pack not cached: the tree waits behind the new-data message; the DLC scene brings the quests'
        // pack and tree 2's, in that order, goes back and the tree is built with its bundle.
        [Fact]
        public void ALockedTreeDownloadsItsPacksAndIsBuiltWithTheBundle()
        {
            TreeController.tree2Bundle = null; // kept over scene loads only, not over a restart
            Game.Start("TreeScene", PlayerFolder(currentTree: 1));
            Assert.DoesNotContain(Game.Shown(), l => l.Contains("/Trunk/Hole/"));
            Assert.Contains("New data is available", Message());
            Game.Do("click MessageView.Click");
            Assert.Contains("DLC/webRequestBehaviour/partText \"2/2\"", Game.Shown());
            Game.Do("wait 1");
            Assert.True(DLCBehaviour.IsVersionCached("treequests") && DLCBehaviour.IsVersionCached("tree2"));
            Assert.NotNull(TreeController.tree2Bundle);
            Assert.Contains(Game.Shown(), l => l.Contains("/Trunk/Hole/Workshop/"));
            TreeController.tree2Bundle = null;
        }

        // Starts the program at the DLC scene with no download asked for: the pack list only.
        private static string StartAtPackList(string folder = null)
        {
            DLCBehaviour.DlcToDownload = null;
            return Game.Start("DLC", folder);
        }

        // Opens the DLC scene for a pack (null: none, the list only) as TreeView.ShowNewDataMessage does, but staying
        // there (not from the tree), and steps a frame at a time, noting the packs in the order they come into the cache.
        private static List<string> Download(string pack)
        {
            WebRequestBehaviour.FROM_TREE = false;
            DLCBehaviour.DlcToDownload = pack;
            Driver.LoadScene("DLC");
            var before = Packs.Where(DLCBehaviour.IsVersionCached).ToList();
            var order = new List<string>();
            for (int frame = 0; frame < 300; frame++)
            {
                Driver.RunFrames(1);
                order.AddRange(Packs.Where(p => !before.Contains(p) && !order.Contains(p) && DLCBehaviour.IsVersionCached(p)));
            }
            return order;
        }

        // A pack of the known list brings the uncached ones before it, in that list's order; others come alone.
        [Theory]
        [InlineData("tree3", "", "treequests tree2 tree3")]
        [InlineData("tree3", "treequests", "tree2 tree3")]
        [InlineData("tree5", "tree2", "tree5")]
        public void PacksAreQueuedInTheKnownOrder(string pack, string cachedBefore, string expected)
        {
            StartAtPackList();
            foreach (var p in cachedBefore.Split(' ', StringSplitOptions.RemoveEmptyEntries)) Download(p);
            Assert.Equal(expected, string.Join(" ", Download(pack)));
        }

        // A copy of a folder with the files that keep says.
        private static string Copy(string folder, Func<string, bool> keep)
        {
            var to = Path.Combine(Game.NewFolder(), Path.GetFileName(folder));
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Where(keep))
            {
                var copy = Path.Combine(to, Path.GetRelativePath(folder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return to;
        }

        // The pack list's rows, "name status".
        private static List<string> Rows()
        {
            var shown = Game.Shown().Where(l => l.StartsWith("DLC/Items/")).Select(l => l.Split('"')[1]).ToList();
            return Enumerable.Range(0, shown.Count / 2).Select(i => shown[2 * i] + " " + shown[2 * i + 1]).ToList();
        }

        // Cached packs read as cached after a restart, until a build ships another hash for one: that pack is then
        // not cached and is queued again.
        [Fact]
        public void APackCachedUnderAnOlderHashCountsAsNotCached()
        {
            var folder = StartAtPackList();
            Download("tree2");
            StartAtPackList(folder);
            Download("tree3");
            StartAtPackList(folder);
            Assert.Equal(new[] { "treequests Cached", "tree2 Cached", "tree3 Cached" }, Rows());

            var resources = Copy(Driver.ResourcesRoot, file => true);
            File.WriteAllText(Path.Combine(resources, "AssetBundlesHash", "treequests-StandaloneWindows"), "0123456789abcdef0123456789abcdef");
            Driver.Reset(folder);
            Driver.ResourcesRoot = resources;
            Download(null);
            Assert.Equal(new[] { "treequests Not cached", "tree2 Cached", "tree3 Cached" }, Rows());
            Assert.Equal(new[] { "treequests" }, Download("tree3"));
        }

        // With no connection the download offers to try again; once the connection is back, that fetches the pack.
        [Fact]
        public void NoConnectionOffersToTryAgain()
        {
            StartAtPackList();
            var web = Driver.WebRoot;
            Driver.WebRoot = Path.Combine(Game.NewFolder(), "web");
            Assert.Empty(Download("hopover"));
            Assert.Contains("No internet connection", Message());

            Driver.WebRoot = web;
            Game.Do("click MessageView.Click"); // Try again
            Game.Do("wait 1");
            Assert.True(DLCBehaviour.IsVersionCached("hopover"));
        }

        // A pack the server hasn't got fails with the error message; "No" goes back to the tree with nothing cached.
        [Fact]
        public void AFailedDownloadGoesBackToTheTreeOnNo()
        {
            StartAtPackList();
            Driver.WebRoot = Copy(Driver.WebRoot, file => Path.GetFileName(file) != "tree4");
            Assert.Empty(Download("tree4"));
            Assert.Contains("Something went wrong", Message());

            Game.Do("click MessageView.Click1"); // No
            Game.Do("wait 1");
            Assert.Equal("TreeScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.False(DLCBehaviour.IsVersionCached("tree4"));
        }
    }
}
