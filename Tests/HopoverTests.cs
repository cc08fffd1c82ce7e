// The hop-over level list (packs bought with coins), a hop-over puzzle (moves, undo, walkthrough, stars,
// next level) and the rate-us prompt after a victory; then the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Grid;
using Assets.Scripts.LevelsView;
using Gamelogic.Grids;
using Newtonsoft.Json;
using State;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HopoverTests
    {
        static Assets.Scripts.Domain.JsonSave Save => StateHolder.Instance.Save;

        // A folder holding a save the test wrote: coins, levels completed (pack-number-variant) and parts opened.
        static string SaveWith(int coins = 0, IEnumerable<string> completed = null, string[] opened = null, bool dontAskRateUs = false)
        {
            var folder = Game.NewFolder();
            File.WriteAllText(Path.Combine(folder, "save.json"), JsonConvert.SerializeObject(new
            {
                coins, Version = 2, dontAskRateUs, Events = new[] { "google_auth_ask" },
                completed = (completed ?? new string[0]).ToDictionary(k => k, k => (object)null),
                opened = opened ?? new string[0],
            }));
            return folder;
        }

        static IEnumerable<string> Pack1Done => Enumerable.Range(1, 20).Select(n => "1-" + n + "-0");

        static bool Shows(string line) => Game.Shown().Any(s => s.Contains(line));

        // Taps the cell (x, y) of the board where it is on screen.
        static void Tap(int x, int y)
        {
            var world = GridBuilder.root.TransformPoint(GridBuilder.map[new RectPoint(x, y)]);
            Game.Do("tap " + (world.x + Screen.width / 2f) + " " + (world.y + Screen.height / 2f));
        }

        // A move as a player makes it: the cat, then where it lands; then the jump and its effects play out.
        static void Move(int x1, int y1, int x2, int y2)
        {
            Tap(x1, y1);
            Tap(x2, y2);
            Game.Do("wait 1");
        }

        static MapEntity At(int x, int y, MapLayer layer = MapLayer.Top) =>
            SimpleSingleton<EntitiesController>.Instance.GetByPoint(new RectPoint(x, y), layer, null);

        static int Pieces => SimpleSingleton<EntitiesController>.Instance.GetByLayer(MapLayer.Top).Count;

        // Opens level `number` of the page on screen of the level list.
        static void OpenLevel(int number)
        {
            Game.Do("click " + number);
            Game.Do("wait 1");
        }

        [Fact]
        public void ChooseLevelAndUnlockPackWithCoins()
        {
            Game.Start("HopoverLevelsScene", SaveWith(coins: 100, completed: Pack1Done));
            Assert.Contains("LevelsView/PackName \"1. Forest\"", Game.Shown());
            Game.Do("click LevelsView/NextButton");
            Assert.Contains("LevelsView/PackName \"2. Beach\"", Game.Shown());
            Assert.Contains("LevelsView/PageText \"2/3\"", Game.Shown());

            Game.Do("click 50"); // the top lock of pack 2, priced from pack 1's second part
            Game.Do("wait 1");
            Assert.Contains("2-1", Save.opened);
            Assert.Equal(50, Save.coins);
            Assert.Equal(16, Save.hints); // a hint comes with each part bought
            Assert.Contains("LevelsView/Coins \"50\"", Game.Shown());

            OpenLevel(1);
            Assert.Equal(21, Settings.Instance.levelNumber);
            Assert.Contains("BoardView/LevelNameText \"2-1\"", Game.Shown());
        }

        [Fact]
        public void TooFewCoinsLeaveThePackLocked()
        {
            Game.Start("HopoverLevelsScene", SaveWith(coins: 30));
            Game.Do("click LevelsView/ScrollArea/Content/LevelsPage(Clone)/BottomLock/Button");
            Assert.Equal(30, Save.coins);
            Assert.Empty(Save.opened);
            Assert.Contains("MessageView/Text \"Not enough coins. Visit the shop?\"", Game.Shown());
            OpenLevel(9); // still locked: nothing opens
            Assert.Null(Object.FindObjectOfType<InputController>());
        }

        [Fact]
        public void PlayALevelToVictoryAndGoToTheNext()
        {
            Game.Start("HopoverLevelsScene", SaveWith());
            OpenLevel(1);
            Assert.Equal("1-1", Settings.Instance.GetBaseLevelName());
            Move(0, 1, 2, 1);
            Game.Do("wait 3");
            Assert.True(InputController.Instance.IsSolved);
            Assert.Contains("1-1-0", Save.completed.Keys);
            Assert.Contains("VictoryView/Coins \"8\"", Game.Shown());
            Assert.Equal(8, Save.coins); // the coins shown are granted
            Assert.Contains("VictoryView/VictoryBottomStars/Crown(Clone) [IconCrown]", Game.Shown()); // its one solution found

            Game.Do("click VictoryView/Click");
            Game.Do("wait 1");
            Assert.Equal("1-2", Settings.Instance.GetBaseLevelName());
            Assert.False(Shows("VictoryView/Click"));
            Assert.Equal(3, Pieces);
        }

        [Fact]
        public void UndoAMoveAndBuyAWalkthroughStep()
        {
            Game.Start("HopoverLevelsScene", SaveWith(completed: new[] { "1-1-0" }));
            OpenLevel(2);
            Move(1, 2, 1, 0);
            Assert.Equal(2, Pieces);
            Game.Do("click BoardView/Undo");
            Assert.IsType<SimpleCatController>(At(1, 2));
            Assert.IsType<SimpleCatController>(At(1, 1));
            Assert.Null(At(1, 0));

            Game.Do("click BoardView/Hint");
            Game.Do("click OneMoreView/Click");
            Assert.Equal(14, Save.hints);
            Assert.Equal(1, Save.solutionOnLevels["1-2-0"]);
            Assert.Contains("BoardView/IsHintsUsed/SolutionPin(Clone)/ON [SolutionPin]", Game.Shown());
            var arrow = Object.FindObjectOfType<HintArrowController>();
            Assert.Equal(GridBuilder.GetLocalPosition(new RectPoint(1, 1), MapLayer.HintOverlay), arrow.transform.localPosition);

            Move(1, 2, 1, 0);
            Move(2, 0, 0, 0);
            Game.Do("wait 3");
            Assert.Contains("1-2-0", Save.completed.Keys);
            // The first of two solutions: one star full, one to find, and the button to find it.
            Assert.Contains("VictoryView/ClickMoreStars (button)", Game.Shown());
            var stars = Game.Shown().Where(s => s.StartsWith("VictoryView/VictoryBottomStars/")).ToList();
            Assert.Equal(new[] { "[IconStarFull]", "[IconStarHollow]" }, stars.Select(s => s.Substring(s.IndexOf('['))));

            Game.Do("click VictoryView/ClickMoreStars");
            Game.Do("wait 2");
            Assert.Equal(1, Settings.Instance.solutionVariant);
            Assert.IsType<FinishController>(At(2, 2, MapLayer.Fin));
            Assert.Equal(3, Pieces);
        }

        [Fact]
        public void RateTheGameFromAVictory()
        {
            Game.Start("HopoverLevelsScene", SaveWith(completed: Pack1Done, opened: new[] { "2-1" }));
            Game.Do("click LevelsView/NextButton");
            OpenLevel(1);
            SolveLevel21();
            Assert.Contains("RateUsView/btnYes (button)", Game.Shown());
            Game.Do("click RateUsView/btnYes");
            Assert.True(Save.dontAskRateUs);
            Assert.Contains("https://play.google.com/store/apps/details?id=com.meldefen.blackies", Driver.OpenedUrls);
        }

        // The arrow at (2, 3) slides the first jumper back west; the gun at (1, 1) is hopped over last but one.
        static void SolveLevel21()
        {
            Move(0, 3, 2, 3);
            Move(1, 0, 1, 2);
            Move(0, 3, 2, 1);
            Move(3, 1, 1, 1);
            Game.Do("wait 1");
        }

        [Theory]
        [InlineData(false, "RateUsView/btnNo")]
        [InlineData(true, null)]
        public void TheRatePromptIsAskedUntilAnswered(bool dontAsk, string answer)
        {
            Game.Start("HopoverLevelsScene", SaveWith(completed: Pack1Done, opened: new[] { "2-1" }, dontAskRateUs: dontAsk));
            Game.Do("click LevelsView/NextButton");
            OpenLevel(1);
            SolveLevel21();
            Assert.Equal(!dontAsk, Shows("RateUsView/btnYes"));
            if (answer != null) Game.Do("click " + answer);
            Assert.False(Shows("RateUsView/btnYes"));
            Assert.Equal(dontAsk, Save.dontAskRateUs);
            Assert.DoesNotContain(Driver.OpenedUrls, u => u.Contains("com.meldefen.blackies"));
        }

        [Fact]
        public void OnlyAJumpOverAPieceOntoAFreeCellIsAMove()
        {
            Game.Start("HopoverLevelsScene", SaveWith(completed: new[] { "1-1-0" }));
            OpenLevel(2);
            Move(1, 2, 0, 1); // a step, no piece hopped
            Move(1, 2, 1, 1); // onto a piece
            Move(1, 1, 1, 3); // off the board
            Assert.Equal(3, Pieces);
            Assert.Empty(InputController.Instance.steps);

            Move(1, 2, 1, 0); // over (1, 1), in any of the 8 directions
            Assert.Null(At(1, 2));
            Assert.Null(At(1, 1));
            Assert.IsType<SimpleCatController>(At(1, 0));
        }

        [Fact]
        public void ALastCatOffTheFinishDoesNotSolve()
        {
            Game.Start("HopoverLevelsScene", SaveWith(completed: new[] { "1-1-0" }));
            OpenLevel(2);
            Move(2, 0, 0, 2);
            Move(0, 2, 2, 2); // the one cat left stands on the other solution's finish
            Game.Do("wait 2");
            Assert.Equal(1, Pieces);
            Assert.False(InputController.Instance.IsSolved);
            Assert.False(Shows("VictoryView/Click"));
            Assert.DoesNotContain(Save.completed.Keys, k => k.StartsWith("1-2"));
        }

        [Fact]
        public void ACatLandingOnAnArrowSlidesAndUndoPutsTheArrowBack()
        {
            Game.Start("HopoverLevelsScene", SaveWith(completed: Pack1Done, opened: new[] { "2-1" }));
            Game.Do("click LevelsView/NextButton");
            OpenLevel(1);
            Move(0, 3, 2, 3);
            Assert.IsType<SimpleCatController>(At(0, 3)); // slid west from the arrow back to its start
            Assert.Null(At(2, 3, MapLayer.Bg)); // a simple arrow is used up
            Assert.Null(At(1, 3));

            Game.Do("click BoardView/Undo");
            Assert.IsType<SimpleArrowController>(At(2, 3, MapLayer.Bg));
            Assert.IsType<SimpleCatController>(At(1, 3));
            Assert.IsType<SimpleCatController>(At(0, 3));
        }

        [Fact]
        public void AFixedCatNeverJumps()
        {
            Game.Start("HopoverLevelsScene", SaveWith(completed: Pack1Done.Take(9), opened: new[] { "1-9" }));
            OpenLevel(10);
            Assert.IsType<FixedCatController>(At(1, 1));
            Tap(1, 1);
            Assert.DoesNotContain(Object.FindObjectsOfType<tk2dSprite>(), s => s.name == "Dot(Clone)");
            Move(1, 1, 1, 3);
            Assert.IsType<FixedCatController>(At(1, 1));
        }

        // Stars of a level in the list: one per solution variant found, up to three; a crown once all are found.
        [Theory]
        [InlineData(new[] { "1-3-0" }, new[] { "IconStarFull", "IconStarHollow", "IconStarHollow" })]
        [InlineData(new[] { "1-3-0", "1-3-2" }, new[] { "IconStarFull", "IconStarHollow", "IconStarFull" })]
        [InlineData(new[] { "1-3-0", "1-3-1", "1-3-2" }, new[] { "IconCrown" })]
        public void StarsShowTheSolutionsFound(string[] completed, string[] icons)
        {
            Game.Start("HopoverLevelsScene", SaveWith(completed: completed));
            var page = Object.FindObjectsOfType<Assets.TK2DEasyBinding.Bindings.tk2dItemsBinding>().First(b => b.Path == "1");
            var ticks = page.ItemBindings[2].GameObject.transform.Find("Body/Ticks");
            var shown = ticks.Cast<Transform>().Where(t => t.gameObject.activeSelf).OrderBy(t => t.localPosition.x) // left to right
                .Select(t => t.GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Equal(icons, shown);
        }

        // A part's price: 70 % of the coins its levels' stars give, rounded down to tens; a pack's first part costs four
        // one-star rewards more and its second four less, except for the first pack's first part.
        [Theory]
        [InlineData("1-0", 40)]
        [InlineData("1-1", 50)]
        [InlineData("2-0", 40)]
        public void APackPartsPrice(string part, int price)
        {
            Game.Start("HopoverLevelsScene", SaveWith());
            Assert.Equal(price, StateHolder.Instance.Index.packPartInfos[part].GetPrice());
        }
    }
}
