// The match-3 level through M3Scene as the host builds it: play to a win, start boosters, pickaxe, out of
// moves, pause, lucky box; and the rules these rest on (win, defeat, reverted swaps, lives, loading, pop and refill).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Domain;
using Assets.TK2DEasyBinding.Bindings;
using Gamelogic.Grids;
using MeldeFen.Match3.Token;
using State;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Each test starts the program through Game, either at M3Scene on a save written beforehand or
    /// at another scene, and drives it with Game.Do commands. It then checks what is on screen
    /// through Shows, the board through Core and the player's state through Save.
    /// </summary>
    public class Match3Tests
    {
        /// <summary>
        /// Looked up again on every use, so after Open restarts the program it returns the M3Core
        /// of the scene now running rather than one from an earlier start.
        /// </summary>
        private static M3Core Core => Object.FindObjectOfType<M3Core>();
        /// <summary>
        /// Read through StateHolder.Instance each time, so the asserts see the save as the running
        /// program holds it, not the JsonSave object handed to Open.
        /// </summary>
        private static JsonSave Save => StateHolder.Instance.Save;

        // The program started at M3Scene on a save written first (none: a new player's, asked to sign in first).
        private static string Open(JsonSave save = null)
        {
            // The save, when given, is written into this folder before Game.Start, so the program
            // reads it as it starts.
            var folder = Game.NewFolder();
            // This has to come before the serialization below, or the event would not reach the
            // file; with no save nothing is written and the prompt stays.
            save?.Events.Add("google_auth_ask"); // asked about cloud saves already: no sign-in prompt in front
            if (save != null)
                File.WriteAllText(Path.Combine(folder, "save.json"), FileUtils_M3Core.Serialize(save));
            Game.Start("M3Scene", folder);
            return folder;
        }

        private static void Play()
        {
            // Presses the start view's play button, then waits two seconds for the board to come
            // in.
            Game.Do("click M3StartView.Click");
            Game.Do("wait 2");
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a line is matched exactly unless it holds a quote;
        /// then it is matched as a prefix. For example, MessageView/Text followed by a quote and
        /// the translation, left unclosed, matches however the shown text goes on, while
        /// Shows("VictoryView") needs a shown line that is exactly VictoryView.
        /// </summary>
        private static bool Shows(string line) => Game.Shown().Any(l => l == line || line.Contains('"') && l.StartsWith(line));
        /// <summary>
        /// A prefix match on view/key, for elements that show with more after their path.
        /// </summary>
        private static bool Shows(string view, string key) => Game.Shown().Any(l => l.StartsWith(view + "/" + key));

        /// <summary>
        /// Only SimpleToken cells are kept, so bombs, rainbows and other specials act as gaps that
        /// end a line in Matched and never take part in a swap from Pairs.
        /// </summary>
        private static Dictionary<RectPoint, TokenColor> Colours() =>
            Core.tokens.Where(kv => kv.Value is SimpleToken).ToDictionary(kv => kv.Key, kv => kv.Value.Color);

        /// <summary>
        /// The cell's world position less the world point at the screen's origin, which is its
        /// offset from the bottom-left corner; drag and tap commands take this pair as their
        /// coordinates.
        /// </summary>
        private static Vector3 ScreenOf(RectPoint p) => Core.Cells[p].transform.position - Camera.main.ScreenToWorldPoint(Vector3.zero);

        // The player's drag from cell a to cell b, then (up to) the time for the pops and the refill to settle.
        private static void Drag(RectPoint a, RectPoint b, float settle = 2)
        {
            // Both points are read before the drag, while the cells are still where they were.
            Vector3 s = ScreenOf(a), t = ScreenOf(b);
            // Invariant formatting keeps the decimal point a dot whatever the machine's culture,
            // so the host can read the numbers.
            Game.Do(FormattableString.Invariant($"drag {s.x} {s.y} {t.x} {t.y}"));
            // Waits in half seconds and stops early only once a full second has passed and the
            // board has settled. With settle 2 that is at most four waits; with settle 0.1 the
            // loop waits just once, since 0.5 is already past 0.1.
            for (float waited = 0; waited < settle && !(waited >= 1 && Settled()); waited += 0.5f)
                Game.Do("wait 0.5");
        }

        /// <summary>
        /// Settled means nothing is falling, nothing is waiting to pop, and every cell that is not
        /// hidden holds a token again.
        /// </summary>
        private static bool Settled() => Core.movingTokens.Count == 0 && Core.GoingToPopAttempt.Count == 0
            && Core.Cells.Keys.All(p => Core.HiddenCells.Contains(p) || Core.tokens.ContainsKey(p));

        // The cells of plain tokens a swap of a and b would line up by three or more.
        private static HashSet<RectPoint> Matched(Dictionary<RectPoint, TokenColor> colours, RectPoint a, RectPoint b)
        {
            // A copy, so that the trial swap leaves the caller's colours untouched.
            var c = new Dictionary<RectPoint, TokenColor>(colours);
            (c[a], c[b]) = (c[b], c[a]);
            // Only runs through the two swapped cells count, because any other run of three would
            // already have popped before the swap.
            var hit = new HashSet<RectPoint>();
            foreach (var p in new[] { a, b })
                foreach (var d in new[] { new RectPoint(1, 0), new RectPoint(0, 1) })
                {
                    var line = new List<RectPoint> { p };
                    // Each run is walked both ways from p along one axis. The walk stops at the
                    // first other colour or at a key not in the map, which is the board edge, a
                    // hidden cell or a special token. For example, red swapped into a with reds at
                    // a+(1,0) and a-(1,0) gives a line of 3, which is a hit.
                    for (var q = p + d; c.TryGetValue(q, out var k) && k == c[p]; q += d) line.Add(q);
                    for (var q = p - d; c.TryGetValue(q, out var k) && k == c[p]; q -= d) line.Add(q);
                    if (line.Count >= 3) hit.UnionWith(line);
                }
            return hit;
        }

        /// <summary>
        /// Each neighbouring pair comes once, rightward or upward, and pairs of the same colour are
        /// skipped because their swap changes nothing.
        /// </summary>
        private static IEnumerable<(RectPoint a, RectPoint b)> Pairs(Dictionary<RectPoint, TokenColor> c) =>
            from a in c.Keys from d in new[] { new RectPoint(1, 0), new RectPoint(0, 1) }
            where c.ContainsKey(a + d) && c[a] != c[a + d] select (a, a + d);

        // The matching swap that scores highest on the colours its line-up holds (after the swap).
        private static (RectPoint a, RectPoint b) BestSwap(Func<List<TokenColor>, int> score)
        {
            // The score is given the colours the line-up will hold after the swap: a cell at a
            // takes b's colour and the other way round.
            var c = Colours();
            // OrderByDescending is stable, so among swaps of equal score the first in Pairs' order
            // wins.
            var best = Pairs(c).Select(p => (p, m: Matched(c, p.a, p.b))).Where(x => x.m.Count > 0)
                .OrderByDescending(x => score(x.m.Select(q => q == x.p.a ? c[x.p.b] : q == x.p.b ? c[x.p.a] : c[q]).ToList()))
                .Select(x => x.p).ToList();
            // The test fails here when the board offers no swap that lines up three.
            Assert.NotEmpty(best);
            return best[0];
        }

        private static void PlayUntil(Func<bool> done, Func<List<TokenColor>, int> score, int moves)
        {
            // done is checked before each swap, so no move is played once it holds, and at most
            // moves swaps are made.
            for (int i = 0; i < moves && !done(); i++)
            {
                var (a, b) = BestSwap(score);
                // Four seconds at most per move, enough for the pops and the refill to settle
                // before the next swap is chosen.
                Drag(a, b, 4);
            }
            // On failure the message lists every shown view line, to show where the level stood.
            Assert.True(done(), string.Join("\n", Game.Shown().Where(l => l.Contains("View/"))));
        }

        [Fact]
        public void PlayALevelToAWinAndGoOnWithNext()
        {
            Game.Start("TreeScene"); // a new player: the title's match-3 button
            Game.Do("click TitleView/M3PlayButton");
            Game.Do("wait 1");
            Assert.Equal("M3Scene", SceneManager.GetActiveScene().name);
            Assert.True(Shows("M3StartView/levelTitle \"Level 1\""));
            Assert.True(Shows("M3StartView/TargetItems/M3TargetItem(Clone)/Text \"Collect 12\""));
            Play();
            // The press on play spent one life; the win gives it back further down.
            Assert.Equal(4, Save.lives);
            Assert.True(Shows("M3BoardView/Steps \"20\""));
            PlayUntil(() => Shows("VictoryView"), m => m.Count(k => k == TokenColor.Red) * 10 + m.Count, 20);

            Assert.True(Shows("M3BoardView/Targets/M3WrappedItem(Clone)/Text \"12/12\""));
            Assert.Equal(2, Save.currentM3Puzzle);
            Assert.Equal(5, Save.lives); // the life spent on start comes back with the win
            Assert.Equal(10, Save.coins);
            Assert.Equal(1, Save.MetaStars);
            Game.Do("click VictoryView.Click");
            // Waits at most twelve half seconds for the victory view to leave and level 2's start
            // view to come in.
            for (int i = 0; i < 12 && (!Shows("M3StartView/levelTitle \"Level 2\"") || Shows("VictoryView")); i++)
                Game.Do("wait 0.5");
            Assert.True(Shows("M3StartView/levelTitle \"Level 2\""), string.Join("\n", Game.Shown().Where(l => l.Contains("View"))));
            Assert.False(Shows("VictoryView"));
        }

        // The victory of every 17th level asks for a rating (the board's win, as the level being won calls it).
        [Theory]
        [InlineData(17, true)]
        [InlineData(18, false)]
        public void AWinOnEvery17thLevelAsksForARating(int level, bool asks)
        {
            Open(new JsonSave { currentM3Puzzle = level, Version = 1 });
            Play();
            // The win is called on the controller directly rather than played, since only what
            // follows a victory is under test.
            Core.UIController.OnWin();
            Game.Do("wait 2");
            Assert.True(Shows("VictoryView"));
            // Level 17 asks and level 18 does not.
            Assert.Equal(asks, Shows("RateUsView/btnYes (button)"));
            if (!asks) return;
            // Answering yes marks the save so it is not asked again.
            Game.Do("click RateUsView/btnYes");
            Assert.True(Save.dontAskRateUs);
        }

        [Fact]
        public void ChooseAndBuyStartBoosters()
        {
            // Twenty hints, with no Bombs left and one Rainbow.
            Open(new JsonSave { hints = 20, Boosters = new Dictionary<string, int> { { "Bombs", 0 }, { "Rainbow", 1 }, { "RainbowBomb", 0 } }, Version = 1 });
            Game.Do("click Bombs"); // none left: the purchase view
            Assert.True(Shows("M3BoosterPurchaseView/Price \"12\""));
            Game.Do("click M3BoosterPurchaseView.Click");
            Game.Do("wait 1");
            // Twenty hints less the price of 12 leave 8, and the purchase gives 3 Bombs.
            Assert.Equal(8, Save.hints);
            Assert.Equal(3, Save.Boosters["Bombs"]);

            // Both boosters are chosen on the start view; they take effect once the level is
            // played.
            Game.Do("click Bombs");
            Game.Do("click Rainbow");
            Play();
            var kinds = Core.tokens.Values.Select(t => t.GetType().Name).ToList();
            Assert.Equal(2, kinds.Count(k => k == "BombMatch5")); // the "Bombs" booster
            Assert.Contains("RainbowToken", kinds);
            // One of the three bought Bombs is used and the only Rainbow is gone: 3-1=2 and 1-1=0.
            Assert.Equal(2, Save.Boosters["Bombs"]);
            Assert.Equal(0, Save.Boosters["Rainbow"]);
        }

        [Fact]
        public void BoosterPurchaseWithoutEnoughHintsBuysNothing()
        {
            // Five hints are short of the price of 12.
            Open(new JsonSave { hints = 5, Boosters = new Dictionary<string, int> { { "Bombs", 0 } }, Version = 1 });
            Game.Do("click Bombs");
            Game.Do("click M3BoosterPurchaseView.Click");
            // Nothing changes on either side of the purchase.
            Assert.Equal(5, Save.hints);
            Assert.Equal(0, Save.Boosters["Bombs"]);
            Assert.True(Shows("MessageView/Text \"" + StateHolder.GetTranslation("not_enough_hints")));
        }

        [Fact]
        public void PickaxeRemovesTheTokenTappedAndOneWithNoneLeftOffersMore()
        {
            Open(new JsonSave { pickaxes = 1, hints = 20, Version = 1 });
            Play();
            // The cell is taken from puzzle-1's layout, so the red it holds counts toward a red
            // target.
            var cell = new RectPoint(0, 0); // red in puzzle-1
            var token = Core.tokens[cell];
            Game.Do("click M3BoardView.Pickaxe");
            Assert.True(Shows("M3ChooseCellView"));
            var s = ScreenOf(cell);
            Game.Do(FormattableString.Invariant($"tap {s.x} {s.y}"));
            Game.Do("wait 2");
            Assert.DoesNotContain(token, Core.tokens.Values);
            Assert.True(Core.tokens.ContainsKey(cell)); // refilled
            // The token the pickaxe removed counts as one red collected.
            Assert.Equal(1, Core.PuzzleValues.GetValue(PuzzleTargetType.CollectTokens, TokenColor.Red));
            Assert.Equal(0, Save.pickaxes);
            // The pickaxe spends no move.
            Assert.Equal(0, Core.currentStep);

            Game.Do("click M3BoardView.Pickaxe"); // none left: buy 3 for 14 hints
            Assert.True(Shows("M3OutOfPickaxesView/Price \"14\""));
            Game.Do("click M3OutOfPickaxesView.Click");
            Assert.Equal(3, Save.pickaxes);
            // Twenty hints less 14 leave 6.
            Assert.Equal(6, Save.hints);
        }

        [Fact]
        public void OutOfMovesBuyMovesThenGiveUpAndTryAgain()
        {
            // Level 5 has 28 moves (see ALevelLoadsAsItsFileDescribes); 100 coins pay for the
            // purchases below.
            Open(new JsonSave { currentM3Puzzle = 5, coins = 100, Version = 1 });
            Play();
            // Plays the least useful swaps (no red or green, small lines) until the 28 moves are gone.
            Func<List<TokenColor>, int> poor = m => -m.Count(k => k == TokenColor.Red || k == TokenColor.Green) * 10 - m.Count;
            // Forty swaps bound the play above the level's 28 moves, in case some swaps end early.
            PlayUntil(() => Shows("M3OutOfMovesView"), poor, 40);
            Assert.True(Shows("M3OutOfMovesView/Price \"6\""));
            Assert.False(Core.PuzzleValues.IsComplete);

            Game.Do("click M3OutOfMovesView.Continue");
            // The first five moves cost 6 coins: 100-6=94, and 28+5=33.
            Assert.Equal(94, Save.coins);
            Assert.Equal(33, Core.maxSteps);
            Assert.True(Shows("M3BoardView/Steps \"5\""));
            // Ten swaps at most are enough to spend the five bought moves.
            PlayUntil(() => Shows("M3OutOfMovesView"), poor, 10);
            Assert.True(Shows("M3OutOfMovesView/Price \"9\"")); // the next purchase costs more

            Game.Do("click M3OutOfMovesView.Exit");
            Game.Do("wait 1");
            Assert.True(Shows("M3TryAgainView/levelTitle \"Level 5\""));
            Game.Do("click M3TryAgainView.Click");
            Game.Do("wait 1");
            Assert.True(Shows("M3StartView/levelTitle \"Level 5\""));
            // The 4 are what was left after the single start; giving up and trying again spends no
            // more lives.
            Assert.Equal(4, Save.lives);
            Assert.Equal(5, Save.currentM3Puzzle);
        }

        [Fact]
        public void BuyingMovesWithoutCoinsAddsNone()
        {
            // Three coins are short of the first price of 6.
            Open(new JsonSave { coins = 3, Version = 1 });
            Play();
            // The count is set one move short of the end, so a single swap uses up the moves.
            Core.currentStep = Core.maxSteps - 1; // one move left
            // The scorer picks the smallest line-up.
            var (a, b) = BestSwap(m => -m.Count);
            Drag(a, b, 4);
            Assert.True(Shows("M3OutOfMovesView"));
            Game.Do("click M3OutOfMovesView.Continue");
            Assert.Equal(3, Save.coins);
            // The moves stay at level 1's 20.
            Assert.Equal(20, Core.maxSteps);
            Assert.True(Shows("MessageView/Text \"" + StateHolder.GetTranslation("not_enough_coins")));
        }

        [Fact]
        public void PauseResumeRestartAndLeave()
        {
            Open();
            Play();
            var (a, b) = BestSwap(m => m.Count);
            Drag(a, b);
            Game.Do("click M3BoardView.Pause");
            Game.Do("click PauseView.Resume");
            Assert.False(Shows("PauseView"));
            // The one swap before the pause counted as a move.
            Assert.Equal(1, Core.currentStep);

            Game.Do("click M3BoardView.Pause");
            // Resume is pressed through its tk2dUIItem directly, so the next Pause click comes
            // while the resume is still under way.
            Object.FindObjectsOfType<tk2dUIItem>().Single(i => i.GetComponent<tk2dOnClickBinding>()?.Path == "PauseView.Resume").SimulateClick();
            Game.Do("click M3BoardView.Pause"); // again before the resume's slide-back ends: it stays open
            Assert.True(Shows("PauseView"));
            Game.Do("click PauseView.Resume");

            Game.Do("click M3BoardView.Pause");
            Game.Do("click PauseView.Restart");
            Game.Do("wait 1");
            Assert.True(Shows("M3StartView/levelTitle \"Level 1\""));
            Play();
            Assert.Equal(0, Core.currentStep);
            // Two starts from the new save, Play and then Restart followed by Play, have each
            // spent a life.
            Assert.Equal(3, Save.lives); // a life each start

            Game.Do("click M3BoardView.Pause");
            Game.Do("click PauseView.Levels");
            Game.Do("wait 1");
            Assert.Equal("TreeScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LuckyBoxGivesAPrizeOnceIn24Hours()
        {
            // Last opened 25 hours ago, which is past the 24-hour wait.
            var before = new JsonSave { lastDLSDate = DateTime.UtcNow.AddHours(-25), Version = 1 };
            Open(before);
            Game.Do("click M3StartView.OpenDSLView");
            Game.Do("click M3DSLView/ChestButton");
            // Opening the box stamps the present time.
            Assert.True((DateTime.UtcNow - Save.lastDLSDate).TotalMinutes < 1);
            Assert.Single(Game.Shown(), l => l.StartsWith("M3DSLView/PrizePivot/DLS") && l.EndsWith("]")); // its picture
            Assert.True(Save.coins > 0 || Save.hints > 15 || Save.pickaxes > 5 || Save.Boosters.Values.Sum() > 9
                || Save.UnlimitedLivesSecondsLeft() > 0, "no prize"); // a new save's 0 coins, 15 hints, 5 pickaxes, 3+3+3
            // A snapshot of the whole save after the prize, to compare after the second try.
            var after = FileUtils_M3Core.Serialize(Save);

            Game.Do("click M3DSLView.Back");
            Game.Do("wait 1");
            Game.Do("click M3StartView.OpenDSLView");
            // The countdown starts from just under 24 hours.
            Assert.Contains(Game.Shown(), l => l.StartsWith("M3DSLView/TimeText \"23:59:"));
            Game.Do("click M3DSLView/ChestButton"); // waits: nothing more
            Assert.Equal(after, FileUtils_M3Core.Serialize(Save));
        }

        [Fact]
        public void LuckyBoxButtonIsHiddenUntil24HoursHavePassed()
        {
            // At 23 hours the button is hidden; at 24 hours and a minute, below, it is shown.
            Open(new JsonSave { lastDLSDate = DateTime.UtcNow.AddHours(-23), Version = 1 });
            Game.Do("wait 1");
            Assert.False(Shows("M3StartView", "BottomLeft/DLSButton"));
            Open(new JsonSave { lastDLSDate = DateTime.UtcNow.AddHours(-24).AddMinutes(-1), Version = 1 });
            Game.Do("wait 1");
            Assert.True(Shows("M3StartView", "BottomLeft/DLSButton"));
        }

        [Fact]
        public void WinOnlyWhenEveryTargetIsReached()
        {
            // Level 2 collects blue and green.
            Open(new JsonSave { currentM3Puzzle = 2, Version = 1 });
            Play();
            // Twenty is more than the blue target, and the count stops at 15.
            Core.PuzzleValues.IncTarget(PuzzleTargetType.CollectTokens, TokenColor.Blue, 20);
            Assert.Equal(15, Core.PuzzleValues.GetValue(PuzzleTargetType.CollectTokens, TokenColor.Blue)); // capped
            Assert.False(Core.PuzzleValues.IsComplete);
            // Fourteen green still leave the target one short.
            Core.PuzzleValues.IncTarget(PuzzleTargetType.CollectTokens, TokenColor.Green, 14);
            Assert.False(Core.PuzzleValues.IsComplete);
            Core.PuzzleValues.IncTarget(PuzzleTargetType.CollectTokens, TokenColor.Green);
            Assert.True(Core.PuzzleValues.IsComplete);
        }

        [Fact]
        public void DefeatWhenTheMovesRunOutAndNoInputAfter()
        {
            Open();
            Play();
            // One move left, so IsOutOfActions is still false.
            Core.currentStep = Core.maxSteps - 1;
            Assert.False(Core.IsOutOfActions());
            var (a, b) = BestSwap(m => -m.Count);
            Drag(a, b, 4);
            Assert.True(Core.IsOutOfActions());
            Assert.True(Shows("M3OutOfMovesView"));
            // A snapshot of the colours, to show that the second drag changes nothing.
            var colours = Colours();
            (a, b) = BestSwap(m => m.Count);
            Drag(a, b);
            Assert.Equal(colours, Colours()); // the board takes no more swaps
            // The count stays at level 1's 20 moves.
            Assert.Equal(20, Core.currentStep);
        }

        [Fact]
        public void ASwapWithoutAMatchIsSwappedBackAndCostsNoMove()
        {
            Open();
            Play();
            var c = Colours();
            // The first pair whose swap lines up nothing.
            var (a, b) = Pairs(c).First(p => Matched(c, p.a, p.b).Count == 0);
            var token = Core.tokens[a];
            var start = token.transform.localPosition;
            Vector3 s = ScreenOf(a), t = ScreenOf(b);
            // The drag is driven frame by frame, so the token's motion can be watched.
            Driver.SetMousePosition(s);
            Driver.MouseDown();
            Driver.RunFrames(2);
            Driver.SetMousePosition(t);
            Driver.RunFrames(2);
            Driver.MouseUp();
            var farthest = 0f;
            // Sixty frames, with the largest distance the token reached from its start kept.
            for (int i = 0; i < 60; i++)
            {
                Driver.RunFrames(1);
                farthest = Mathf.Max(farthest, (token.transform.localPosition - start).magnitude);
            }
            // The token has to travel at least 50 local units toward the other cell and then come
            // back to exactly where it began.
            Assert.True(farthest > 50, "the token did not move toward the other cell");
            Assert.Equal(start, token.transform.localPosition);
            Assert.Same(token, Core.tokens[a]);
            Assert.Equal(c, Colours());
            Assert.Equal(0, Core.currentStep);
            Assert.True(Shows("M3BoardView/Steps \"20\""));
        }

        [Theory]
        [InlineData(5, false, 4, true)]
        [InlineData(0, false, 0, false)] // no lives: the out-of-lives view instead of the board
        [InlineData(0, true, 0, true)] // unlimited lives: none spent
        public void PlaySpendsALifeOncePerStart(int lives, bool unlimited, int livesAfter, bool started)
        {
            // The unlimited-lives date is an hour ahead when unlimited is set and an hour past
            // otherwise.
            Open(new JsonSave { lives = lives, unlimitedLivesTillDate = DateTime.UtcNow.AddHours(unlimited ? 1 : -1), Version = 1 });
            // The press is made twice without a wait between, so a double press must still spend
            // one life at most (5 to 4).
            var play = Object.FindObjectsOfType<tk2dUIItem>().Single(i => i.GetComponent<tk2dOnClickBinding>()?.Path == "M3StartView.Click");
            play.SimulateClick();
            play.SimulateClick(); // a double press
            Game.Do("wait 2");
            Assert.Equal(livesAfter, Save.lives);
            Assert.Equal(started, Shows("M3BoardView/Steps \"20\""));
            Assert.Equal(!started, Shows("M3OutOfLivesView"));
            if (started)
            {
                var (a, b) = BestSwap(m => m.Count);
                Drag(a, b);
                Assert.Equal(livesAfter, Save.lives); // moves spend none
            }
        }

        [Fact]
        public void ALevelLoadsAsItsFileDescribes()
        {
            Open(new JsonSave { currentM3Puzzle = 5, Version = 1 });
            Play();
            // Puzzle-5's file gives a 9 by 9 board with 28 moves.
            Assert.Equal((9, 9, 28), (Core.width, Core.height, Core.maxSteps));
            Assert.Equal(new[] { "CollectTokens:Red:20", "CollectTokens:Green:20", "BombsMatch5:All:1" },
                Core.targets.Select(t => t.Type + ":" + t.tokenColor + ":" + t.amount));
            var hidden = new[] { new RectPoint(0, 0), new RectPoint(8, 0) };
            // Its two bottom corners are hidden.
            Assert.Equal(hidden.ToHashSet(), Core.HiddenCells);
            // The 81 cells of 9 by 9 include the hidden ones.
            Assert.Equal(81, Core.Cells.Count);
            // Every cell that is not hidden holds a token.
            Assert.Equal(Core.Cells.Keys.Except(hidden).ToHashSet(), Core.tokens.Keys.ToHashSet());

            // A second start with no save, which opens puzzle-1.
            Open();
            Play();
            var row = Enumerable.Range(0, 7).Select(x => Core.tokens[new RectPoint(x, 0)].Color);
            Assert.Equal(new[] { 1, 2, 3, 4, 1, 2, 3 }.Select(k => (TokenColor)k), row); // puzzle-1's first row
        }

        [Fact]
        public void ASwapPopsTheMatchRefillsTheColumnsAndCountsAMove()
        {
            Open();
            Play();
            var c = Colours();
            // A line of three reds under other tokens.
            var (a, b) = Pairs(c).First(p => Matched(c, p.a, p.b) is var m && m.Count == 3 && m.All(q => q.Y < 6)
                && m.All(q => (q == p.a ? c[p.b] : q == p.b ? c[p.a] : c[q]) == TokenColor.Red));
            var matched = Matched(c, a, b);
            // Takes, for each matched column, the cell just above its highest matched cell, and
            // records the token standing there. For a row of three these are three cells; for a
            // column of three it is the same cell three times.
            var above = matched.Select(p => new RectPoint(p.X, matched.Where(q => q.X == p.X).Max(q => q.Y) + 1))
                .Where(Core.tokens.ContainsKey).Select(p => (p, token: Core.tokens[p])).ToList();
            // A settle time of 0.1 means a single half-second wait, so the move count is checked
            // before the pops and the refill have run their course.
            Drag(a, b, 0.1f);
            Assert.Equal(1, Core.currentStep);
            Assert.True(Shows("M3BoardView/Steps \"19\""));
            // Three seconds for the pops and the refill to finish.
            Game.Do("wait 3");
            Assert.True(Core.PuzzleValues.GetValue(PuzzleTargetType.CollectTokens, TokenColor.Red) >= 3); // the reds popped
            // At least one of the recorded tokens now stands lower than it did.
            Assert.Contains(above, x => x.token.Point.Y < x.p.Y); // what stood above fell
            // No hidden cells on puzzle-1: every cell holds a token.
            Assert.Equal(Core.Cells.Keys.ToHashSet(), Core.tokens.Keys.ToHashSet()); // every cell filled again
            Assert.Empty(Core.movingTokens);
        }
    }
}
