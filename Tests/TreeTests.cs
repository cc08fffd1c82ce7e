// The tree: restoring rooms with meta stars, inviting residents, story quests, switching trees, dressing,
// playing with and giving projects to a resident, the intro; and the rules they rest on (prices, cleared floors,
// the next tree). Each test starts from a save (and dev settings) it writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using State;
using Tree;
using Tree.Code.Tasks;
using Tree.Tasks;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TreeTests : IDisposable
    {
        // No lock of the tree outlives a test (the next one, of any class, starts as a new process would).
        public void Dispose() => Fresh();

        // Tree 1's floors from the bottom up, the order they are repaired in.
        private static readonly string[] BottomUp = TreeDescriptors.Trees[0].FLOORS.Reverse().ToArray();

        // A returning player past the first level (no intro), up to date, who answered the sign-in question, with the
        // given meta stars and the first `finished` floors (bottom up) repaired; `residents` of them have a resident
        // besides the first one.
        private static JsonSave Save(int metaStars, int finished = 0, int residents = 0)
        {
            var tree = new JsonTreeState();
            foreach (var floor in BottomUp.Take(finished))
                tree.FloorStates[floor] = Floor(9);
            foreach (var floor in BottomUp.Take(residents))
                tree.Blackies.Add(new BlackieInTreeJson { RoomKey = floor });
            return new JsonSave
            {
                MetaStars = metaStars, currentM3Puzzle = 3, bunldeVersionCode = 1, Version = 5,
                today = DateTime.UtcNow.ToString("yyyy-MM-dd"), Events = { "google_auth_ask", "open_apparels_patch" },
                TreeStates = new Dictionary<string, JsonTreeState> { { "0", tree } }
            };
        }

        private static JsonFloorState Floor(int pieces) =>
            new JsonFloorState { Fixed = new HashSet<string>(Enumerable.Range(1, pieces).Select(i => i.ToString())) };

        private static string Start(JsonSave save, JsonDevSettings dev = null)
        {
            Fresh();
            var folder = Game.NewFolder();
            File.WriteAllText(Path.Combine(folder, "save.json"), FileUtils_M3Core.Serialize(save));
            if (dev != null) File.WriteAllText(Path.Combine(folder, "dev.json"), FileUtils_M3Core.Serialize(dev));
            return Game.Start("TreeScene", folder);
        }

        // Statics a new process starts without: a tree switch by hand, a loaded quest pack, the tree's locks (held by
        // tweens an earlier test's end cut short).
        private static void Fresh()
        {
            TreeController.FROM_OTHER_TREE = false;
            TreeView.questsDLC1Bundle = null;
            TreeController.tree2Bundle = null;
            ((HashSet<object>)typeof(TreeView).GetField("locks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        private static JsonSave Saved => StateHolder.Instance.Save;
        private static JsonTreeState Tree0 => Saved.GetTreeState(0);
        private static JsonSave OnDisk(string folder) =>
            FileUtils_M3Core.Deserialize<JsonSave>(File.ReadAllText(Path.Combine(folder, "save.json")));
        private static List<TaskView> Tasks => TreeView.Instance.TasksView.TasksView.Items;
        private static bool Shows(string start) => Game.Shown().Any(l => l.StartsWith(start));

        private static void Click(tk2dUIItem item)
        {
            item.SimulateClick();
            Game.Do("wait 0.5");
        }

        // Opens the task list and takes the task at the index; its scroll and zoom then run.
        private static void TakeTask(int index)
        {
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Click(Tasks[index].FixButton);
            Game.Do("wait 4");
        }

        private static void FixPiece()
        {
            TakeTask(0);
            Game.Do("click TreeView/FixView/Button");
            Game.Do("wait 3");
        }

        // A new floor's first piece costs one star; fixing it shows the repaired piece and saves both changes.
        [Fact]
        public void FixingAPieceSpendsItsPriceAndSavesIt()
        {
            var folder = Start(Save(metaStars: 3));
            Assert.Contains("TreeView/Buttons/Stars/StarsText \"3\"", Game.Shown());
            FixPiece();
            Assert.Equal(new[] { "1" }, Tree0.FloorStates["Basement"].Fixed);
            Assert.Equal(2, Saved.MetaStars);
            Assert.True(Shows("TreeView/TreeArea/Content/Floor(Clone)/Trunk/Hole/Basement/BasementGoodMechanicNode(Clone)/Objects/1_Good"));
            Assert.False(Shows("TreeView/TreeArea/Content/Floor(Clone)/Trunk/Hole/Basement/BasementBadMechanicNode(Clone)/Objects/1_Bad"));
            var disk = OnDisk(folder);
            Assert.Equal(2, disk.MetaStars);
            Assert.Equal(new[] { "1" }, disk.GetTreeState(0).FloorStates["Basement"].Fixed);
        }

        [Fact]
        public void TooFewStarsFixNothingAndSayHowToGetMore()
        {
            Start(Save(metaStars: 0));
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Click(Tasks[0].FixButton);
            Assert.Contains("MessageView/Text \"Pass levels to get more stars!\"", Game.Shown());
            Game.Do("wait 4");
            Assert.False(Shows("TreeView/FixView"));
            Assert.Empty(Tree0.FloorStates);
            Assert.Equal(0, Saved.MetaStars);
        }

        // A piece costs more the higher its floor: 1 star on the bottom floor, one more a floor up, at most 4 on tree 1.
        [Theory]
        [InlineData(1, 2)]
        [InlineData(3, 4)]
        [InlineData(6, 4)]
        public void PriceGrowsFloorByFloorUpToFour(int finished, int price)
        {
            Start(Save(metaStars: 10, finished, residents: finished));
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Assert.Equal(BottomUp[finished], RoomHanlder.ActiveFloor);
            Assert.Equal(price.ToString(), Tasks[0].PriceTextMesh.text);
            Click(Tasks[0].FixButton);
            Assert.Equal(10 - price, Saved.MetaStars);
        }

        // The last piece clears the floor: the banner and its chest (a prize into the save), the next floor up becomes
        // the one to repair, and the resident moves there.
        [Fact]
        public void LastPieceClearsTheFloorAndTheChestPays()
        {
            var save = Save(metaStars: 1);
            save.TreeStates["0"].FloorStates["Basement"] = Floor(8);
            Start(save);
            FixPiece();
            Assert.Contains("TreeView/FloorClearedView/Text \"Floor cleared!\"", Game.Shown());
            Assert.Contains("Basement", Tree0.GetOpenFloorKeys());
            Assert.Equal("BoilerRoom", RoomHanlder.ActiveFloor);
            int wealth = Saved.coins + Saved.hints;
            Game.Do("click TreeView/FloorClearedView/Chest");
            Game.Do("wait 3");
            Assert.True(Saved.coins + Saved.hints > wealth);
            Assert.False(Shows("TreeView/FloorClearedView/Text"));
            Assert.Equal("BoilerRoom", TreeView.Instance.Blackie.transform.parent.name);
        }

        // The top floor's last piece clears the whole tree: the banner, and the second tree is ready.
        [Fact]
        public void TopFloorsLastPieceMakesTheNextTreeReady()
        {
            var save = Save(metaStars: 4, finished: 8, residents: 8);
            save.TreeStates["0"].FloorStates["Entrance"] = Floor(8);
            Start(save);
            Assert.Equal(1, TreeController.TreesReadyCount);
            Assert.False(Shows("TreeView/Buttons/Tree2Button"));
            FixPiece();
            Assert.Contains("TreeView/FloorClearedView/Text \"Floor cleared!\"", Game.Shown());
            Assert.Equal(2, TreeController.TreesReadyCount);
        }

        // A finished floor without a resident offers an invitation; taking it moves a new resident in.
        [Fact]
        public void InvitingAResidentMovesThemIntoTheFinishedFloor()
        {
            Start(Save(metaStars: 5, finished: 1));
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Assert.Equal("Invite a friend to help!", Tasks[1].FixText.text);
            Click(Tasks[1].FixButton);
            Game.Do("wait 3");
            Assert.Equal(2, Tree0.Blackies.Count);
            Assert.Equal("Basement", Tree0.Blackies[1].RoomKey);
            Assert.Equal(4, Saved.MetaStars);
            Assert.True(Shows("TreeView/TreeArea/Content/Floor(Clone)/Trunk/Hole/Basement/Blackie(Clone)/Body"));
        }

        [Fact]
        public void NoInvitationWhileEveryFinishedFloorHasAResident()
        {
            Start(Save(metaStars: 5, finished: 2, residents: 2));
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Assert.Equal(2, Tasks.Count);
            Assert.All(Tasks, t => Assert.NotEqual("Invite a friend to help!", t.FixText.text));
        }

        // The guest room's quest (its objects from Resources, as the dev settings say; its texts from the English terms):
        // its step costs stars, plays its dialog page by page and advances the quest in the save.
        private static readonly JsonDevSettings QuestsFromResources =
            new JsonDevSettings { loadAssetBundlesFromResources = true };

        [Fact]
        public void QuestStepPlaysItsDialogAndAdvances()
        {
            Start(Save(metaStars: 5, finished: 3, residents: 3), QuestsFromResources);
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Assert.Equal("Tidy up the living room", Tasks[1].FixText.text);
            Assert.Equal("2", Tasks[1].PriceTextMesh.text);
            Click(Tasks[1].FixButton);
            Game.Do("wait 4");
            Assert.Contains(Game.Shown(), l => l.StartsWith("TreeView/DialogBoxView/Text \"Well, the cleaning is done"));
            Assert.Contains("QuestObjectsRoot/QuestObjectsInCenter/WarmReminder/Note(Clone) [Note]", Game.Shown());
            Game.Do("click TreeView/DialogBoxView/Next");
            Assert.Contains("TreeView/DialogBoxView/Text \"I wonder what it all means?\"", Game.Shown());
            Assert.Equal(1, Tree0.QuestStates["WarmReminder"]);
            Assert.Equal(3, Saved.MetaStars);
            Game.Do("wait 3");
            Game.Do("click TreeView/DialogBoxView/Next");
            Assert.False(Shows("TreeView/DialogBoxView"));
            Assert.True(Shows("TreeView/Buttons/Center/TasksButton"));
        }

        // The quest's last step leaves its object in the room and ends with the quest banner; the next quest whose room
        // is open takes its place.
        [Fact]
        public void LastQuestStepEndsTheQuestAndTheNextOneIsOffered()
        {
            var save = Save(metaStars: 9, finished: 3, residents: 3);
            int steps = Quest2.WarmReminderQuest.Defs.Count;
            save.TreeStates["0"].QuestStates["WarmReminder"] = steps - 1;
            Start(save, QuestsFromResources);
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Assert.Equal("Pin the medal in the living room", Tasks[1].FixText.text);
            Click(Tasks[1].FixButton);
            Game.Do("wait 4");
            Game.Do("click TreeView/DialogBoxView/Next");
            Assert.Equal(steps, Tree0.QuestStates["WarmReminder"]);
            Assert.Contains("TreeView/FloorClearedView/Text \"Quest completed!\"", Game.Shown());
            Assert.True(Shows("TreeView/TreeArea/Content/Floor(Clone)/Trunk/Hole/GuestRoom/GuestRoomGoodMechanicNode(Clone)/Objects/QuestObjects/WarmReminder/MedalOnPicture"));
            Game.Do("wait 2"); // the chest shows after the banner's punch
            Game.Do("click TreeView/FloorClearedView/Chest");
            Game.Do("wait 3");
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Assert.Equal("Tidy up the boiler room", Tasks[1].FixText.text); // the next open room's quest instead
        }

        // Once tree 1 is repaired its button switches to tree 2, kept in the save; tree 2's rooms come from its pack.
        [Fact]
        public void SwitchButtonMovesToTheNextTreeOnceTheFirstIsRepaired()
        {
            var folder = Start(Save(metaStars: 0, finished: 9, residents: 9));
            Assert.Equal(2, TreeController.TreesReadyCount);
            Game.Do("click TreeView/Buttons/Tree2Button");
            Game.Do("wait 1");
            Assert.Equal(1, Saved.CurrentTree);
            Assert.Equal(1, OnDisk(folder).CurrentTree);
            Assert.True(TreeController.FROM_OTHER_TREE);

            Game.Do("click MessageView.Click"); // "New data is available": tree 2's pack is downloaded
            var output = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { Game.Do("wait 1"); }
            finally { Console.SetOut(output); }
            Assert.True(Shows("TreeView/TreeArea/Content/Floor(Clone)/Trunk/Hole/Workshop/WorkshopBadMechanicNode(Clone)/Objects/1_Bad"));
            Assert.DoesNotContain("loaded from Resources: Workshop", log.ToString()); // but from the pack
        }

        // With nothing left to do on a tree the task list moves the player on to the next one by itself, the fourth and
        // fifth too.
        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        [InlineData(3)]
        public void NothingLeftToDoMovesOnToTheNextTree(int tree)
        {
            var save = Save(metaStars: 0, finished: 9, residents: 9);
            for (var t = 1; t <= tree; t++)
                save.TreeStates[t.ToString()] = new JsonTreeState
                {
                    FloorStates = TreeDescriptors.Trees[t].FLOORS.ToDictionary(floor => floor, floor => Floor(9)),
                    Blackies = TreeDescriptors.Trees[t].FLOORS.Select(floor => new BlackieInTreeJson { RoomKey = floor }).ToList()
                };
            save.CurrentTree = tree;
            Start(save);
            if (tree > 0)
            {
                Game.Do("click MessageView.Click"); // "New data is available": the tree's pack is downloaded
                Game.Do("wait 1");
            }
            Assert.Equal(tree, Saved.CurrentTree);
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Game.Do("wait 1");
            Assert.Equal(tree + 1, Saved.CurrentTree);
        }

        // Holding the resident opens its menu; an owned outfit is worn at once, glasses likewise; both are saved.
        [Fact]
        public void DressingAResidentSavesTheOutfitAndGlasses()
        {
            Start(Save(metaStars: 0));
            Game.Do("hold Blackie 1");
            Game.Do("click ApparelButton");
            Game.Do("click Outfits");
            Game.Do("wait 1");
            Game.Do("click Scarf");
            Game.Do("wait 1");
            Assert.Equal("Scarf", Tree0.Blackies[0].ApparelName);
            Assert.Contains("TreeView/TreeArea/Content/Floor(Clone)/Trunk/Hole/Basement/Blackie/ApparelRoot/Scarf(Clone) [Scarf]", Game.Shown());
            Game.Do("hold Blackie 1");
            Game.Do("click ApparelButton");
            Game.Do("click Glasses");
            Game.Do("wait 1");
            Game.Do("click RoundGlasses");
            Game.Do("wait 1");
            Assert.Equal("RoundGlasses", Tree0.Blackies[0].GlassesName);
        }

        // An outfit above the player's level can't be had; one with a price is bought when the purse holds it.
        [Theory]
        [InlineData("Bow", 100, 15, true, 70, 15)]   // 30 coins
        [InlineData("Bow", 10, 15, false, 10, 15)]   // too few coins
        [InlineData("Cap", 0, 15, true, 0, 12)]      // 3 hints
        [InlineData("Crown", 100, 15, false, 100, 15)] // from level 4
        public void PricedOutfitsAreBoughtAndLockedOnesRefused(string outfit, int coins, int hints, bool worn, int coinsAfter, int hintsAfter)
        {
            var save = Save(metaStars: 0);
            (save.coins, save.hints) = (coins, hints);
            Start(save);
            Game.Do("hold Blackie 1");
            Game.Do("click ApparelButton");
            Game.Do("click Outfits");
            Game.Do("wait 1");
            Game.Do("click " + outfit);
            Game.Do("wait 1");
            Assert.Equal(worn ? outfit : null, Tree0.Blackies[0].ApparelName);
            Assert.Equal(worn, Saved.UnlockedApparels.Contains(outfit));
            Assert.Equal((coinsAfter, hintsAfter), (Saved.coins, Saved.hints));
        }

        // The one-time patch at the start unlocks the outfits a player's level has reached.
        [Fact]
        public void StartUnlocksTheOutfitsTheLevelHasReached()
        {
            var save = Save(metaStars: 0);
            save.Events.Remove("open_apparels_patch");
            Start(save);
            Assert.Subset(Saved.UnlockedApparels, new HashSet<string> { "Nothing", "Scarf", "Bow", "Cap" });
            Assert.DoesNotContain("Crown", Saved.UnlockedApparels);
            Assert.Contains("open_apparels_patch", Saved.Events);
        }

        // A short touch makes the resident jump the way the finger moved (up to 200 px, less the more the finger's
        // way, read in the squeezed body's space, slants); a jump that would land past 450 px turns back.
        [Fact]
        public void TouchingAResidentMakesItJumpAndTurnAtTheEdge()
        {
            Start(Save(metaStars: 0));
            var blackie = TreeView.Instance.Blackie;
            var xs = new List<float> { blackie.transform.localPosition.x };
            for (int i = 0; i < 3; i++)
            {
                var body = blackie.UIItem.transform.position;
                Game.Do(FormattableString.Invariant($"drag {body.x + 540} {body.y + 960} {body.x + 640} {body.y + 960}"));
                Game.Do("wait 1");
                xs.Add(blackie.transform.localPosition.x);
            }
            Assert.True(xs[1] > xs[0] + 150 && xs[2] > xs[1] + 150, string.Join(", ", xs)); // right, right
            Assert.True(xs[3] < xs[2] - 150, string.Join(", ", xs)); // past the edge: back left
            Assert.True(blackie.UIItem.enabled); // landed
            Assert.False(TreeView.IsLocked);
        }

        [Fact]
        public void PlayersWithoutADevAccountSeeOnlyTheOutfitsButton()
        {
            Start(Save(metaStars: 0));
            Game.Do("hold Blackie 1");
            Assert.True(Shows("TreeView/TreeArea/Content/Floor(Clone)/Trunk/Hole/Basement/Blackie/ApparelButton"));
            Assert.False(Shows("TreeView/TreeArea/Content/Floor(Clone)/Trunk/Hole/Basement/Blackie/ProfileButton"));
        }

        // The first start shows the intro's pages; after the last the resident greets and points at the play button.
        [Fact]
        public void FirstStartShowsTheIntroThenPointsAtPlay()
        {
            Fresh();
            Game.Start();
            Game.Do("click MessageView/Click1"); // no cloud save
            foreach (var page in new[] { "Page1", "Page2", "Page3" })
            {
                Assert.True(Shows("TreeView/IntroView/" + page));
                Game.Do("click TreeView/IntroView/Next");
            }
            Game.Do("wait 2");
            Assert.False(Shows("TreeView/IntroView"));
            Assert.Contains("TreeView/TreeArea/Content/Floor(Clone)/Trunk/Hole/Basement/Blackie/Message/MessageText \"Welcome home! <sprite=2>\"", Game.Shown());
            Game.Do("wait 3");
            Assert.Contains("TreeView/M3/DownFingerPos/DownFinger(Clone)/Sprite [Finger]", Game.Shown());
        }

        [Fact]
        public void NoIntroPastTheFirstLevel()
        {
            Start(Save(metaStars: 0));
            Assert.False(Shows("TreeView/IntroView"));
        }
    }
}
