// The three mini-games from their start: 2048 from the title's challenge button to its reward, Packman's grid
// with its triggers and its grid file, the card game's board, slots and traced paths; then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _1ROYALBLAST;
using _2048;
using _3000Packman;
using Assets.MeldeFen.Common.Utils;
using MeldeFen.Match3;
using Newtonsoft.Json;
using State;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class MiniGamesTests
    {
        const string Button2048 = "TitleView/challengeButtons/Button2048(Clone)";

        // The host's `board` lines, top row first, each cell's name apart.
        static List<string[]> Board()
        {
            var output = Console.Out;
            var text = new StringWriter();
            Console.SetOut(text);
            try { Game.Do("board"); }
            finally { Console.SetOut(output); }
            return text.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(1)
                .Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToList();
        }

        static string Cell(int x, int y) { var b = Board(); return b[b.Count - 1 - y][x]; }

        static bool Shows(string text) => Game.Shown().Any(l => l.Contains(text));

        // ---- 2048 ----

        // The title with a save at `level` whose last 2048 game was `daysAgo` days ago, the remote flag served as given.
        static void Title(double daysAgo, int level, bool remoteFlag)
        {
            var folder = Game.NewFolder();
            File.WriteAllText(Path.Combine(folder, "save.json"), JsonConvert.SerializeObject(new
            {
                currentM3Puzzle = level, last2048Date = DateTime.UtcNow.AddDays(-daysAgo), Version = 2, hints = 10,
                Events = new[] { "google_auth_ask" }
            }));
            Game.Start("TreeScene", folder, "{\"ENABLE_2048\": " + (remoteFlag ? "true" : "false") + "}");
        }

        [Fact]
        public void Plays2048FromTheTitleToItsReward()
        {
            Title(4, 16, true);
            Game.Do("click " + Button2048);
            Game.Do("wait 1");
            Assert.True(Shows("Rules2048View/Text"));
            Game.Do("click Rules2048View/OkButton");
            Assert.Equal("1", Cell(0, 0));
            Assert.Equal("2", Cell(0, 2));

            Game.Do("swipe down");
            Game.Do("swipe down");
            Assert.Equal("3", Cell(0, 0));
            Assert.Contains("View2048/movesText \"198\"", Game.Shown());
            Assert.Equal(3, ProgressionItem.HighestValue);

            Game.Do("click View2048/closeButton");
            Game.Do("click MessageView/Click");
            Game.Do("wait 3");
            Assert.Equal(13, StateHolder.Instance.Save.hints); // 10 and the third step's 3
            Assert.True((DateTime.UtcNow - StateHolder.Instance.Save.last2048Date).TotalMinutes < 1);
            Assert.True(Shows("TitleView"));
            Assert.False(Shows(Button2048)); // three days to wait again
        }

        [Theory]
        [InlineData(2.9, 16, true)]
        [InlineData(4, 15, true)]
        [InlineData(4, 16, false)]
        public void The2048ButtonIsHiddenUnlessEveryRuleHolds(double daysAgo, int level, bool remoteFlag)
        {
            Title(daysAgo, level, remoteFlag); // (4 days, level 16, flag on: the button, as the first test plays it)
            Assert.False(Shows(Button2048));
        }

        // The board starts 1, 1, 2 up the first column: swiping down joins the two 1s, and the new 2 does not join the
        // 2 that slides behind it in the same swipe; the next swipe joins those.
        [Fact]
        public void AMergedTileJoinsNoMoreInTheSameSwipe()
        {
            Game.Start("2048");
            Game.Do("swipe down");
            Assert.Equal(new[] { "2", "2" }, new[] { Cell(0, 0), Cell(0, 1) });
            Assert.Equal(2, ProgressionItem.HighestValue);
            Game.Do("swipe down");
            Assert.Equal("3", Cell(0, 0));
            Assert.Equal(".", Cell(0, 1));
            // The third step of the track opens: its cover is gone and its fairy dust shows.
            var third = Object.FindObjectsOfType<ProgressionItem>().Single(i => i.Value == 3);
            Assert.False(third.fg.activeSelf);
            Assert.True(third.fairyDust.gameObject.activeSelf);
        }

        [Fact]
        public void ASwipeThatMovesNothingCostsNoMoveAndAddsNoTile()
        {
            Game.Start("2048");
            Game.Do("swipe left");
            Assert.Equal(3, Board().SelectMany(r => r).Count(c => c != "."));
            Assert.DoesNotContain(Game.Shown(), l => l.StartsWith("View2048/movesText"));
            Game.Do("swipe right");
            Assert.Equal(4, Board().SelectMany(r => r).Count(c => c != "."));
            Assert.Contains("View2048/movesText \"199\"", Game.Shown());
        }

        // Swiping round until no tile can move (or the moves run out) ends the game; its message pays the reward of the
        // highest tile made.
        [Fact]
        public void GameOverPaysTheRewardOfTheHighestTile()
        {
            var folder = Game.NewFolder();
            File.WriteAllText(Path.Combine(folder, "save.json"), "{\"hints\": 10, \"Version\": 2, \"Events\": [\"google_auth_ask\"]}");
            Game.Start("2048", folder);
            var ways = new[] { "down", "left", "up", "right" };
            for (int i = 0; i < 400 && !Shows("Game over"); i++) Game.Do("swipe " + ways[i % 4]);
            Assert.True(Shows("MessageView/Text \"Game over"));
            var highest = Board().SelectMany(r => r).Where(c => c != ".").Max(int.Parse);
            Assert.Equal(highest, ProgressionItem.HighestValue);
            var reward = Object.FindObjectOfType<ViewHandler2048>().rewards[highest - 1].amount;
            Game.Do("click MessageView/Click");
            Game.Do("wait 3");
            Assert.Equal(10 + reward, StateHolder.Instance.Save.hints);
        }

        // A step whose reward is coins pays coins: leaving before any merge pays the second step's.
        [Fact]
        public void ACoinStepPaysCoinsNotHints()
        {
            var folder = Game.NewFolder();
            File.WriteAllText(Path.Combine(folder, "save.json"), "{\"hints\": 10, \"Version\": 2, \"Events\": [\"google_auth_ask\"]}");
            Game.Start("2048", folder);
            Object.FindObjectOfType<ViewHandler2048>().rewards[1] = new Reward2048Object { type = RewardType.Coins, amount = 5 };
            Game.Do("click View2048/closeButton");
            Game.Do("click MessageView/Click");
            Game.Do("wait 3");
            Assert.Equal(5, StateHolder.Instance.Save.coins);
            Assert.Equal(10, StateHolder.Instance.Save.hints);
        }

        // ---- Packman ----

        // A folder whose grid3000.json shows the given cells ("x,y" or "x,y:Mechanic").
        static string Grid(params string[] cells)
        {
            var folder = Game.NewFolder();
            var level = new JsonLevel { zoomFactor = 1 };
            foreach (var c in cells)
            {
                var parts = c.Split(':');
                var xy = parts[0].Split(',').Select(int.Parse).ToArray();
                level.cells.Add(new JsonCell { x = xy[0], y = xy[1], isVisible = true, mechanics = parts.Skip(1).ToList() });
            }
            File.WriteAllText(Path.Combine(folder, "grid3000.json"), FileUtils_M3Core.Serialize(level));
            return folder;
        }

        static string Row(int y, int from, int to) => string.Join(" ", Enumerable.Range(from, to - from + 1).Select(x => x + "," + y));

        static string[] Cells(params string[] rowsAndCells) => rowsAndCells.SelectMany(s => s.Split(' ')).ToArray();

        [Fact]
        public void PackmanEatsACoinHitsANeedleAndItsGridIsSavedAndLoaded()
        {
            var folder = Grid(Cells(Row(0, 0, 1), "2,0:Coin", Row(0, 3, 4), "5,0:Needle"));
            Game.Start("_3000Packman", folder);
            Assert.Equal("P . C . . N #", string.Join(" ", Board().Last().Take(7)));

            Game.Do("swipe right");
            Assert.Equal("P", Cell(5, 0));
            Assert.Equal(".", Cell(2, 0)); // the coin is gone
            Assert.True(Shows("FloatingText(Clone) \"Coins +1!\""));
            Assert.False(Shows("\"Ouch!\""));
            Game.Do("wait 0.5"); // the needle's spike comes out under Packman
            Assert.True(Shows("FloatingText(Clone) \"Ouch!\""));

            // A click on a hidden cell, Delete shows it, 2 puts a fly in it; S writes the grid file, L reads it back.
            var cell = Grid3000.StaticMap[new Gamelogic.Grids.RectPoint(6, 0)];
            Game.Do($"tap {cell.x + Screen.width / 2f} {cell.y + Screen.height / 2f}");
            Game.Do("key Delete");
            Game.Do("key Alpha2");
            Game.Do("key S");
            var saved = FileUtils_M3Core.Deserialize<JsonLevel>(File.ReadAllText(Path.Combine(folder, "grid3000.json")));
            Assert.Equal(new[] { "Fly" }, saved.cells.Single(c => c.x == 6 && c.y == 0).mechanics);
            Game.Do("key L");
            Assert.Equal("P . C . . N F #", string.Join(" ", Board().Last().Take(8)));
        }

        // A hidden cell stops Packman like a wall; a needle passed over says nothing, a needle stopped on says "Ouch!"
        // once its spike is out, a fly says it at once.
        [Theory]
        [InlineData("0,0 1,0 2,0:Needle 3,0", "3,0", false)]
        [InlineData("0,0 1,0 2,0:Needle 4,0", "2,0", true)]
        [InlineData("0,0 1,0:Fly 2,0 3,0", "3,0", true)]
        public void PackmanStopsAtHiddenCellsAndFeelsWhatItMeets(string cells, string end, bool ouch)
        {
            Game.Start("_3000Packman", Grid(cells.Split(' ')));
            Game.Do("swipe right");
            Game.Do("wait 1");
            var xy = end.Split(',').Select(int.Parse).ToArray();
            Assert.Equal("P", Cell(xy[0], xy[1]));
            Assert.Equal(ouch, Shows("\"Ouch!\""));
        }

        // Entering a corner from the south turns Packman east once its move up is over.
        [Fact]
        public void ACornerTurnsPackman()
        {
            Game.Start("_3000Packman", Grid(Cells(Row(0, 0, 0), "0,1 0,2:Corner 0,3", Row(3, 1, 4))));
            Game.Do("swipe up");
            Game.Do("wait 1");
            Assert.Equal("P", Cell(4, 3));
        }

        // ---- The card game ----

        static void TapScreen(Vector3 world) => Game.Do($"tap {world.x + Screen.width / 2f} {world.y + Screen.height / 2f}");

        static void TapBoard(int x, int y) => TapScreen(GameObject.Find(x + "," + y).transform.position);

        static CardSlot Slot(int i) => Object.FindObjectOfType<CardSlots>().Items[i];

        static string Dots(Card card) => string.Concat(card.dots.Select(d => d.gameObject.activeSelf ? "1" : "0"));

        static string SlotDots(int i) => Dots(Slot(i).transform.Find("Sprite").GetComponentInChildren<Card>());

        // The board cells the path marks sit in.
        static HashSet<string> Marked(IEnumerable<Transform> marks)
        {
            var cells = Object.FindObjectsOfType<CellController>();
            return new HashSet<string>(marks.Select(m => cells.OrderBy(c => Vector3.Distance(c.transform.position, m.position)).First().name));
        }

        static List<Transform> Marks() => Object.FindObjectsOfType<Transform>().Where(t => t.name == "Mark(Clone)").ToList();

        [Fact]
        public void CardGamePlacesAPickedCardAndTracesAPath()
        {
            Game.Start("_1ROYALBLAST");
            var picked = SlotDots(1);
            TapScreen(Slot(1).transform.position);
            Assert.True(Slot(1).selection.gameObject.activeSelf);
            TapBoard(4, 4);
            Assert.Equal(picked, Cell(4, 4));
            Assert.False(Slot(1).selection.gameObject.activeSelf);

            TapBoard(0, 0); // no slot picked: a path to the far corner
            var path = Marked(Marks());
            Assert.Contains("0,0", path);
            Assert.Contains("8,8", path);
            Assert.Equal("*", Cell(8, 8));
        }

        // A later path goes around the cells an earlier one marked (the far corner, its goal, aside).
        [Fact]
        public void APathGoesAroundMarkedCells()
        {
            Game.Start("_1ROYALBLAST");
            TapBoard(0, 0);
            var first = Marks();
            TapBoard(8, 0);
            var second = Marks().Except(first).ToList();
            Assert.NotEmpty(second);
            Assert.Equal(new[] { "8,8" }, Marked(second).Intersect(Marked(first)));
        }

        // A placed card goes to the bottom of the deck and the slot takes the top one: with six cards, four dealt, the
        // third card placed from a slot brings back the first.
        [Fact]
        public void APlacedCardGoesBackUnderTheDeck()
        {
            Game.Start("_1ROYALBLAST");
            var first = SlotDots(0);
            for (int i = 0; i < 3; i++)
            {
                TapScreen(Slot(0).transform.position);
                TapBoard(i, 0);
            }
            Assert.Equal(first, Cell(0, 0));
            Assert.Equal(first, SlotDots(0));
        }
    }
}
