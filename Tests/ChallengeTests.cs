// The challenges through the program as the host builds it: the crown and the wins events of the match-3
// start view, the mountain event of the title's challenge row; and their rules (when each starts and ends, what a win
// and a loss do). Each test starts on a save it wrote, with the event's dates already stored; where an event is to
// start, the remote config's server (remote_config.json in the web folder) has it on, as for the players it is on for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.Json;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token.ColoredRockets;
using MeldeFen.Match3.Token;
using State;
using UnityEngine;
using View.Challenge;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ChallengeTests
    {
        private const string CrownButton = "M3StartView/Center/CrownButton";
        private const string LevelsButton = "M3StartView/Center/LevelsButton";
        private const string MountainButton = "TitleView/challengeButtons/MountainButton(Clone)";
        private const string Mountain = "M3MountainMode/M3MountainView";

        private static JsonSave Save => StateHolder.Instance.Save;
        private static M3Core Core => Object.FindObjectOfType<M3Core>();
        private static bool Shows(string line) => Game.Shown().Contains(line);

        private static JsonChallenge Running(string name, double hoursLeft, int won, int lives = 0) => new JsonChallenge
        {
            Name = name, TillDate = DateTime.UtcNow.AddHours(hoursLeft), lives = lives, lastSpentLifeDate = DateTime.UtcNow,
            Args = new JsonArgs { ints = { { "won", won } } }
        };

        // The program started at a scene on a save written first; its web folder holds the remote config's answer.
        private static void Open(string scene, JsonSave save, bool remoteOn = false)
        {
            var folder = Game.NewFolder();
            File.WriteAllText(Path.Combine(folder, "save.json"), FileUtils_M3Core.Serialize(save));
            Game.Start(scene, folder, remoteOn
                ? "{\"ENABLE_CROWN_CHALLENGE\": true, \"ENABLE_LEVELS_CHALLENGE\": true, \"ENABLE_MOUNTAIN_CHALLENGE\": true}" : "{}");
        }

        // Starts the level on the start view (unless started) and wins it: the board's win, as the level being won
        // calls it (playing a level to its win is the match-3 tests' part); the victory view shows.
        private static void Win(bool started = false)
        {
            if (!started) Game.Do("click M3StartView.Click");
            Game.Do("wait 2");
            Core.UIController.OnWin();
            Game.Do("wait 2");
            Assert.True(Shows("VictoryView"), "the level was not won");
        }

        private static void WinAndGoOn()
        {
            Win();
            Game.Do("click VictoryView.Click");
            Game.Do("wait 2");
        }

        private static int Won(JsonChallenge challenge) => challenge.Args.ints["won"];

        // The events' times are the real clock's (DateTime.UtcNow): waits until it is past the end, then runs a second.
        private static void PassRealTime(DateTime till)
        {
            var left = till - DateTime.UtcNow;
            if (left > TimeSpan.Zero) Thread.Sleep(left + TimeSpan.FromMilliseconds(200));
            Game.Do("wait 1");
        }

        // ---- The crown event ----

        [Fact]
        public void CrownChallengeShowsItsTimeAndRulesAndAWinEarnsACrownThatAddsABooster()
        {
            Open("M3Scene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge = Running("CrownChallenge", 3, 0) });
            Assert.Contains(CrownButton + "/Text \"Won: 0\"", Game.Shown());
            Assert.Contains(Game.Shown(), l => l.StartsWith(CrownButton + "/Time \"2:59:"));

            Game.Do("click " + CrownButton);
            var rules = Game.Shown().Where(l => l.StartsWith("[CrownChallenge]*mono/CrownRulesView/Items/")).ToList();
            Assert.Equal(new[] { "[Crown1]", "[BombMatch5]", "[Crown2]", "[RainbowToken]", "[Crown3]", "[SmartRocketPackToken]" },
                rules.Select(l => l.Substring(l.LastIndexOf('['))));
            Game.Do("click [CrownChallenge]*mono/CrownRulesView/OkButton");

            WinAndGoOn();
            Assert.Contains("[CrownChallenge]*mono/NewCrownView/Crown [Crown1]", Game.Shown());
            Assert.Equal(1, Won(Save.CurrentChallenge));
            Game.Do("click [CrownChallenge]*mono/NewCrownView/OkButton");
            Assert.Contains(CrownButton + "/Text \"Won: 1\"", Game.Shown());
            Assert.Contains("M3StartView/levelTitle \"Level 2\"", Game.Shown());

            Game.Do("click M3StartView.Click");
            Game.Do("wait 8");
            Assert.Single(Core.tokens.Values, t => t is BombMatch5);
        }

        [Fact]
        public void GivingUpOutOfMovesWarnsFirstThenLosesTheCrowns()
        {
            Open("M3Scene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge = Running("CrownChallenge", 3, 2) });
            Game.Do("click M3StartView.Click");
            Game.Do("wait 2");
            Core.UIController.OnOutOfMoves(); // what the board calls when the moves run out
            Game.Do("wait 1");
            Game.Do("click M3OutOfMovesView.Exit");
            Assert.Contains("[CrownChallenge]*mono/CrownWarning/Sprite [Crown2]", Game.Shown());
            Assert.Equal(2, Won(Save.CurrentChallenge));

            Game.Do("click M3OutOfMovesView.Exit");
            Assert.Equal(0, Won(Save.CurrentChallenge));
            Assert.True(Shows("M3TryAgainView"));
        }

        [Fact]
        public void ThreeCrownsAddThreeBoostersAndAFurtherWinKeepsThree()
        {
            Open("M3Scene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge = Running("CrownChallenge", 3, 3) });
            Game.Do("click M3StartView.Click");
            Game.Do("wait 2"); // the boosters have flown in (later, the board may match them away)
            var added = Core.tokens.Values.Select(t => t.GetType()).Where(t => t != typeof(SimpleToken)).OrderBy(t => t.Name);
            Assert.Equal(new[] { typeof(BombMatch5), typeof(RainbowToken), typeof(SmartRocketPackToken) }, added);
            Core.UIController.OnWin(); // the board's win, as the level being won calls it
            Game.Do("wait 2");
            Game.Do("click VictoryView.Click");
            Game.Do("wait 2");
            Assert.False(Shows("[CrownChallenge]*mono/NewCrownView/OkButton (button)"));
            Assert.Contains(CrownButton + "/Text \"Won: 3\"", Game.Shown());
            Assert.Equal(3, Won(Save.CurrentChallenge));
        }

        [Fact]
        public void TheCrownEventEndsWhenItsTimeRunsOutAndTheNextWaitCountsFromItsEnd()
        {
            var challenge = Running("CrownChallenge", 4 / 3600.0, 1);
            Open("M3Scene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge = challenge });
            Assert.True(Shows(CrownButton + " (button)"));
            PassRealTime(challenge.TillDate);
            Assert.False(Shows(CrownButton + " (button)"));
            Assert.Null(Save.CurrentChallenge);
            Assert.Equal(challenge.TillDate, Save.lastCrownChallengeDate);
        }

        // A new crown event starts on the start view above level 50, seven days after the last one ended, when the
        // remote config has it on; it runs four hours, while the save's level plays.
        [Theory]
        [InlineData(51, 7, true, true)]
        [InlineData(50, 7, true, false)]
        [InlineData(51, 6, true, false)]
        [InlineData(51, 7, false, false)]
        public void ACrownEventStartsAboveLevel50SevenDaysAfterTheLast(int level, int daysAgo, bool remoteOn, bool starts)
        {
            Open("M3Scene", new JsonSave { currentM3Puzzle = level, lastCrownChallengeDate = DateTime.UtcNow.AddDays(-daysAgo) }, remoteOn);
            Assert.True(Shows($"M3StartView/levelTitle \"Level {level}\""));
            Assert.Equal(starts, Save.CurrentChallenge != null);
            if (!starts) return;
            Assert.InRange((Save.CurrentChallenge.TillDate - DateTime.UtcNow).TotalHours, 3.9, 4);
            Assert.Equal(Save.CurrentChallenge.TillDate, Save.lastCrownChallengeDate);
            Assert.Contains(CrownButton + "/Text \"Won: 0\"", Game.Shown());
            Game.Do("click M3StartView.Click");
            Game.Do("wait 2");
            Assert.Equal("puzzle-51", Core.puzzleName);
            Assert.Equal(Core.Cells.Count, Core.tokens.Count); // level 51's board, filled
        }

        [Fact]
        public void AnEventThatEndedWhileAwayIsOverAtItsEndAndStartsNoNewOne()
        {
            var crown = Running("CrownChallenge", -1, 2);
            var levels = Running("LevelsChallenge", -1, 2);
            Open("M3Scene", new JsonSave { currentM3Puzzle = 51, CurrentChallenge = crown, CurrentChallenge2 = levels }, true);
            Assert.Equal(crown.TillDate, Save.lastCrownChallengeDate);
            Assert.Equal(levels.TillDate, Save.lastLevelsChallengeDate);
            // Left in their slots, no longer loaded, and no new ones: the wait counts from their ends.
            Assert.Equal(crown.TillDate, Save.CurrentChallenge.TillDate);
            Assert.Equal(levels.TillDate, Save.CurrentChallenge2.TillDate);
        }

        // ---- The wins event ----

        [Fact]
        public void LevelsChallengeShowsItsTimeAndRulesAndTheThirdWinGivesTheFirstChest()
        {
            Open("M3Scene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge2 = Running("LevelsChallenge", 30, 2) });
            Assert.Contains(Game.Shown(), l => l.StartsWith(LevelsButton + "/Time \"29:59:"));
            const string view = "[LevelsChallenge]*mono/WinLevelsChallengeView";

            Game.Do("click " + LevelsButton);
            Assert.Contains(view + "/Rules [LevelsChallengeRules]", Game.Shown());
            Assert.Equal(new[] { "\"2/3\"", "\"2/6\"", "\"2/10\"" },
                Game.Shown().Where(l => l.Contains("/Wins ")).Select(l => l.Substring(l.IndexOf('"'))));
            Game.Do("click " + view + "/CloseButton");

            var coins = Save.coins;
            WinAndGoOn();
            Assert.False(Shows(view + "/Rules [LevelsChallengeRules]"));
            Assert.Contains(view + "/WonText \"3\"", Game.Shown());
            Assert.Equal(3, Won(Save.CurrentChallenge2));
            Assert.Equal(coins + 10 + 50, Save.coins); // the level's reward and the first chest's

            Game.Do("click " + view + "/ChestSlots/ChestSlot(Clone)");
            Assert.Contains(view + "/ChestSlots/ChestSlot(Clone)/Content/Chest1(Clone) [DLSCoins50]", Game.Shown());
            Game.Do("click " + view + "/OkButton");
            Assert.Contains("M3StartView/levelTitle \"Level 2\"", Game.Shown());
        }

        // A chest is given only on the win that reaches it: the seventh, past the second chest (100 coins and a
        // rainbow, on the sixth), gives none.
        [Fact]
        public void AWinThatReachesNoChestGivesNone()
        {
            Open("M3Scene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge2 = Running("LevelsChallenge", 30, 6) });
            var coins = Save.coins;
            WinAndGoOn();
            Assert.Equal(7, Won(Save.CurrentChallenge2));
            Assert.Equal(3, Save.Boosters["Rainbow"]);
            Assert.Equal(coins + 10, Save.coins); // the level's reward only
        }

        // The event ends on the start view once the last chest's ten wins are reached, or when its time runs out.
        [Theory]
        [InlineData(10, 30 * 3600)]
        [InlineData(2, 4)]
        public void TheWinsEventEndsAtTheLastChestOrWhenItsTimeRunsOut(int won, int secondsLeft)
        {
            var challenge = Running("LevelsChallenge", secondsLeft / 3600.0, won);
            Open("M3Scene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge2 = challenge });
            PassRealTime(won < 10 ? challenge.TillDate : DateTime.UtcNow);
            Game.Do("wait 2");
            Assert.False(Shows(LevelsButton + " [Chest] (button)"));
            Assert.Null(Save.CurrentChallenge2);
            Assert.Equal(challenge.TillDate, Save.lastLevelsChallengeDate);
        }

        [Theory]
        [InlineData(41, 3, true)]
        [InlineData(40, 3, false)]
        [InlineData(41, 2, false)]
        public void AWinsEventStartsAboveLevel40ThreeDaysAfterTheLastForTwoDays(int level, int daysAgo, bool starts)
        {
            Open("M3Scene", new JsonSave { currentM3Puzzle = level, lastLevelsChallengeDate = DateTime.UtcNow.AddDays(-daysAgo) }, true);
            Assert.True(Shows($"M3StartView/levelTitle \"Level {level}\""));
            Assert.Equal(starts, Save.CurrentChallenge2 != null);
            if (!starts) return;
            Assert.InRange((Save.CurrentChallenge2.TillDate - DateTime.UtcNow).TotalHours, 47.9, 48);
            Assert.Equal(Save.CurrentChallenge2.TillDate, Save.lastLevelsChallengeDate);
        }

        // ---- The mountain event ----

        [Fact]
        public void MountainChallengeStartsFromTheTitleAndPlaysOnItsOwnLives()
        {
            Open("TreeScene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge3 = Running("MountainChallenge", 50, 0, 5) });
            Game.Do("click " + MountainButton);
            Game.Do("wait 1");
            Assert.Contains(Mountain + "/LivesText \"5\"", Game.Shown());
            Assert.Contains(Mountain + "/WonText \"0\"", Game.Shown());
            Assert.Contains(Game.Shown(), l => l.StartsWith(Mountain + "/TimeText \"49:59:"));

            Game.Do("click " + Mountain + "/OkButton");
            Game.Do("click M3StartView.Click");
            Assert.Equal(4, Save.CurrentChallenge3.lives);
            Assert.Equal(5, Save.lives);

            Win(started: true);
            Game.Do("click VictoryView.Click");
            Game.Do("wait 2");
            Assert.Contains(Mountain + "/LivesText \"5\"", Game.Shown());
            Assert.Contains(Mountain + "/WonText \"1\"", Game.Shown());
            Assert.Equal(5, Save.lives);

            Game.Do("click " + Mountain + "/CloseButton");
            Game.Do("wait 2");
            Assert.True(Shows(MountainButton + " [Mountain] (button)"));
            Assert.Null(StateHolder.Instance.intent);
        }

        [Fact]
        public void ALostMountainGameKeepsItsLifeSpentAndWithNoneLeftOnlyTheMountainViewShows()
        {
            Open("TreeScene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge3 = Running("MountainChallenge", 50, 0, 1) });
            Game.Do("click " + MountainButton);
            Game.Do("wait 1");
            Game.Do("click " + Mountain + "/OkButton");
            Game.Do("click M3StartView.Click");
            Game.Do("wait 2");
            Core.UIController.OnOutOfMoves();
            Game.Do("wait 1");
            Game.Do("click M3OutOfMovesView.Exit");
            Game.Do("click M3TryAgainView.Click");
            Assert.Contains(Mountain + "/LivesText \"0\"", Game.Shown());
            Assert.Equal(0, Save.CurrentChallenge3.lives);

            Game.Do("click " + Mountain + "/OkButton"); // no life: the view stays
            Assert.True(Shows(Mountain + "/OkButton (button)"));
            Assert.False(Shows("M3MountainMode/M3StartView/Click (button)"));
        }

        [Theory]
        [InlineData(14, true)]
        [InlineData(13, false)]
        public void AMountainEventStartsFourteenDaysAfterTheLastForThreeDaysWithFiveLives(int daysAgo, bool starts)
        {
            Open("TreeScene", new JsonSave { currentM3Puzzle = 1, lastMountainChallengeDate = DateTime.UtcNow.AddDays(-daysAgo) }, true);
            Assert.Equal(starts, Shows(MountainButton + " [Mountain] (button)"));
            Assert.Equal(starts, Save.CurrentChallenge3 != null);
            if (!starts) return;
            Assert.Equal(5, Save.CurrentChallenge3.lives);
            Assert.InRange((Save.CurrentChallenge3.TillDate - DateTime.UtcNow).TotalHours, 71.9, 72);
            Assert.Equal(Save.CurrentChallenge3.TillDate, Save.lastMountainChallengeDate);
        }

        [Fact]
        public void AnEndedMountainEventLeavesTheTitleAndTheNextWaitCountsFromItsEnd()
        {
            var challenge = Running("MountainChallenge", 4 / 3600.0, 0, 5);
            Open("TreeScene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge3 = challenge });
            Assert.True(Shows(MountainButton + " [Mountain] (button)"));
            PassRealTime(challenge.TillDate);
            Assert.False(Shows(MountainButton + " [Mountain] (button)"));
            Assert.Null(Save.CurrentChallenge3);
            Assert.Equal(challenge.TillDate, Save.lastMountainChallengeDate);
        }

        [Fact]
        public void MountainLivesComeBackOneEvery35MinutesWhileTheEventRuns()
        {
            var challenge = Running("MountainChallenge", 50, 0, 2);
            var spent = challenge.lastSpentLifeDate = DateTime.UtcNow.AddMinutes(-71);
            Open("TreeScene", new JsonSave { currentM3Puzzle = 1, CurrentChallenge3 = challenge });
            Assert.Equal(4, Save.CurrentChallenge3.lives);
            Assert.Equal(spent.AddMinutes(70), Save.CurrentChallenge3.lastSpentLifeDate);
        }
    }
}
