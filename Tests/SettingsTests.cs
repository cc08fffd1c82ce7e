// Settings and the services around them: sound and music, language, cloud save, achievements, reminders,
// sharing, the update reward and the developer tools, run through the program's own scenes.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.SimpleAndroidNotifications;
using GooglePlayGames;
using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test writes its own save into a new folder, starts a scene on it through Game, drives
    /// it by clicks and waits, and then checks the live save in StateHolder, the shown lines or the
    /// files in that folder.
    /// </summary>
    public class SettingsTests
    {
        // A returning player's save: the sign-in question answered (cloud save as given), the apparels patch done and
        // dated today, so the start writes nothing before the test looks.
        private static JsonSave Player(long version = 20, bool cloud = false) => new JsonSave
        {
            Version = version, IsCloudSaveEnabled = cloud, today = DateTime.UtcNow.ToString("yyyy-MM-dd"),
            Events = { "google_auth_ask", "open_apparels_patch" }, bunldeVersionCode = 1
        };

        /// <summary>
        /// Gives a new folder that holds only save.json, serialized with FileUtils_M3Core, the
        /// serializer the tests also read files back with.
        /// </summary>
        private static string Folder(JsonSave save)
        {
            var folder = Game.NewFolder();
            File.WriteAllText(Path.Combine(folder, "save.json"), FileUtils_M3Core.Serialize(save));
            return folder;
        }

        /// <summary>
        /// The cloud copy sits inside the same folder, so each test's cloud file is its own.
        /// Whether this file exists is how the victory test tells that a cloud write happened.
        /// </summary>
        private static string CloudFile(string folder) => Path.Combine(folder, "cloud", "play_services_save.bin");

        private static void WriteCloud(string folder, JsonSave save)
        {
            // The cloud subfolder is created first, because File.WriteAllText does not create
            // missing directories.
            Directory.CreateDirectory(Path.GetDirectoryName(CloudFile(folder)));
            File.WriteAllText(CloudFile(folder), FileUtils_M3Core.Serialize(save));
        }

        /// <summary>
        /// Decodes the raw bytes as UTF-8. A missing file throws, so the victory test calls this
        /// only when it expects the file to exist.
        /// </summary>
        private static JsonSave ReadCloud(string folder) =>
            FileUtils_M3Core.Deserialize<JsonSave>(Encoding.UTF8.GetString(File.ReadAllBytes(CloudFile(folder))));

        /// <summary>
        /// Reads the holder's current save on every use, so after a Game.Start it reflects the
        /// newly started scene and not a save captured earlier.
        /// </summary>
        private static JsonSave Save => StateHolder.Instance.Save;

        // The program's start on the save, then the tree's settings button.
        private static string OpenSettings(JsonSave save)
        {
            // The returned folder lets a test start again later on the same files.
            var folder = Game.Start("TreeScene", Folder(save));
            Game.Do("click TreeView/Buttons/SettingsButton");
            Game.Do("wait 1");
            return folder;
        }

        /// <summary>
        /// Returns the first shown line of the message view's text, or null when no message is up.
        /// Tests compare the whole line, including the quoted text.
        /// </summary>
        private static string Message() => Game.Shown().FirstOrDefault(l => l.StartsWith("MessageView/Text "));

        // --- Settings: sound, music, notifications, reset ---

        [Fact]
        public void MusicSwitchedOffStaysOffAfterARestart()
        {
            var folder = OpenSettings(Player());
            Game.Do("click SettingsView.MusicButton");
            // Only the music flag flips; sound stays on, so the two switches are separate.
            Assert.True(Save.isMusicOff);
            Assert.False(Save.isSoundOff);
            Game.Do("click SettingsView.Back");
            Assert.Contains("TitleView", Game.Shown());

            // Starting again on the same folder reloads save.json, so the flag must have been
            // written to disk as well as set in memory.
            Game.Start("TreeScene", folder);
            Assert.True(Save.isMusicOff);
            Assert.True(AudioManager.Instance.GetChannel(0).mute); // the title's music plays muted
        }

        [Fact]
        public void ResetAsksFirstAndKeepsOnlyPurchases()
        {
            var player = Player();
            // Purchases are set so the reset can be seen to keep them while the coins go.
            player.purchases = 2;
            player.coins = 300;
            Game.Start("SettingsScene", Folder(player));
            Game.Do("click SettingsView.ResetGameProgress");
            Game.Do("click MessageView.Click1"); // cancel
            Assert.Equal(300, Save.coins);

            // The wait lets the cancelled message close before the second reset is asked.
            Game.Do("wait 1");
            Game.Do("click SettingsView.ResetGameProgress");
            // Click confirms here: coins drop from 300 to 0 while purchases stay at 2.
            Game.Do("click MessageView.Click");
            Assert.Equal(0, Save.coins);
            Assert.Equal(2, Save.purchases);
        }

        // --- Language ---

        [Fact]
        public void ChosenLanguageChangesTheTextsAndIsKept()
        {
            var folder = OpenSettings(Player());
            // The English text is checked first, so the change that follows is seen against it.
            Assert.Contains("UI/SettingsView/NotificationsButtonText \"Notifications: On\"", Game.Shown());
            Game.Do("click SettingsView.LanguageButton");
            Game.Do("click Русский");
            Assert.Contains("UI/SettingsView/NotificationsButtonText \"Уведомления: Вкл\"", Game.Shown());
            // The choice is stored in the save under its English name.
            Assert.Equal("Russian", Save.Language);

            // After a restart, another line of the same view shows Russian text, so the language
            // was written and then loaded back.
            Game.Start("SettingsScene", folder);
            Assert.Contains("UI/SettingsView/CloudSaveButtonText \"Облачное сохранение: Выкл\"", Game.Shown());
        }

        // --- Cloud save ---

        [Theory]
        [InlineData("MessageView.Click", true)]   // Sign in
        [InlineData("MessageView.Click1", false)] // Disable
        public void AfterTheSignInQuestionAVictoryWritesTheCloudSaveOnlyWhenSignedIn(string answer, bool written)
        {
            var folder = Game.Start(); // a new player: the question comes at the first start
            Assert.Equal("MessageView/Text \"Sign in with Google to keep your progress in the cloud?\"", Message());
            Game.Do("click " + answer);
            // Click turns cloud save on and Click1 leaves it off. Either answer records the
            // question in Events.
            Assert.Equal(written, Save.IsCloudSaveEnabled);
            Assert.Contains("google_auth_ask", Save.Events); // asked once only

            // The victory view's test scene: its opening ends with the save and the cloud save.
            Game.Start("VictoryTest", folder);
            // Starting the victory scene writes no cloud file by itself; only the victory below
            // may create one.
            Assert.False(File.Exists(CloudFile(folder)));
            Game.Do("click TestVictory/btn");
            Game.Do("wait 2");
            Assert.Contains("VictoryView", Game.Shown());
            Assert.Equal(written, File.Exists(CloudFile(folder)));
            // The cloud copy carries the live save's version, so it is the save as it stood after
            // the victory.
            if (written) Assert.Equal(Save.Version, ReadCloud(folder).Version);
        }

        [Fact]
        public void ANewerCloudSaveIsOfferedAndChosen()
        {
            // Local version 20 against cloud version 30, with cloud save on in both. The cloud
            // copy holds 777 coins so the two can be told apart.
            var folder = Folder(Player(20, cloud: true));
            var cloud = Player(30, cloud: true);
            cloud.coins = 777;
            WriteCloud(folder, cloud);
            Game.Start("TreeScene", folder);
            Assert.Equal("MessageView/Text \"A better saved game was found in the cloud. Load it?\"", Message());
            // Until the question is answered, the local save is in use with its 0 coins.
            Assert.Equal(0, Save.coins);

            Game.Do("click MessageView.Click");
            Assert.Equal(777, Save.coins);
            // The loaded save reads 31, one above the cloud's 30, so choosing it still raises the
            // version by one.
            Assert.Equal(31, Save.Version);
        }

        [Theory]
        [InlineData(10, 30, 777)] // a local save of version 10 or less gives way without asking
        [InlineData(20, 20, 0)]   // the same version keeps the local save
        public void TheCloudSaveIsChosenByVersion(long local, long cloud, int coins)
        {
            var folder = Folder(Player(local, cloud: true));
            // The cloud save here is a bare JsonSave with none of the local save's events.
            WriteCloud(folder, new JsonSave { Version = cloud, coins = 777, IsCloudSaveEnabled = true });
            Game.Start("TreeScene", folder);
            // Neither case asks anything before deciding.
            Assert.Null(Message());
            // The coins show which save won: 777 for the cloud's, 0 for the local one.
            Assert.Equal(coins, Save.coins);
        }

        [Fact]
        public void DecliningTheCloudSaveKeepsTheLocalOne()
        {
            var folder = Folder(Player(20, cloud: true));
            WriteCloud(folder, new JsonSave { Version = 30, coins = 777 });
            Game.Start("TreeScene", folder);
            Game.Do("click MessageView.Click1"); // not the cloud's
            Game.Do("wait 1");
            // Declining leads to a second question, warning that the cloud copy will be replaced
            // by this game.
            Assert.Equal("MessageView/Text \"Your cloud save will be overwritten with this game.\"", Message());
            Game.Do("click MessageView.Click");
            Assert.Equal(0, Save.coins);
            // The local save is kept at version 21, one above its 20.
            Assert.Equal(21, Save.Version);
        }

        // --- Achievements ---

        [Fact]
        public void FixingAFloorsLastThingUnlocksItsAchievement()
        {
            var player = Player(20, cloud: true); // signed in at the start
            player.MetaStars = 10;
            player.GetCurrentTreeState().FloorStates["Basement"] = new JsonFloorState // the first floor, 8 of its 9 things fixed
                { Fixed = Enumerable.Range(1, 8).Select(i => i.ToString()).ToHashSet() };
            var folder = Game.Start("TreeScene", Folder(player));
            // Opens the task list, fixes the ninth thing through the fix view and waits for each
            // step; that last fix clears the floor.
            Game.Do("click TreeView/Buttons/Center/TasksButton");
            Game.Do("click TreeView/TreeTasksView/Tasks/TaskView(Clone)/FixButton");
            Game.Do("wait 3");
            Game.Do("click TreeView/FixView/Button");
            Game.Do("wait 3");
            Assert.Contains("TreeView/FloorClearedView/Text \"Floor cleared!\"", Game.Shown());

            var id = GPGSIds.achievement_basement;
            // 100 is the achievement at full progress.
            Assert.Equal(100, PlayGamesPlatform.Achievements[id]);
            // This is read from save.json on disk, so the achievement's id was also saved as an
            // event, not only set in memory.
            Assert.Contains(id, FileUtils_M3Core.Deserialize<JsonSave>(File.ReadAllText(Path.Combine(folder, "save.json"))).Events);
        }

        [Fact]
        public void AFloorFixedBeforeSigningInIsUnlockedOnSignIn()
        {
            var player = Player(20);
            var floor = Tree.TreeDescriptors.Trees[0].FLOORS[0]; // "Entrance", 9 things by default
            // All nine things are fixed while the player is signed out, so nothing could be
            // unlocked yet.
            player.GetCurrentTreeState().FloorStates[floor] = new JsonFloorState
                { Fixed = Enumerable.Range(1, 9).Select(i => i.ToString()).ToHashSet() };
            var id = GPGSIds.achievement_entrance;
            Game.Start("SettingsScene", Folder(player));
            Game.Do("click SettingsView.ToggleCloudSave");
            Game.Do("click MessageView.Click"); // sign in

            // Signing in from settings unlocks the achievement of the floor cleared earlier and
            // records it in Events.
            Assert.Equal(100, PlayGamesPlatform.Achievements[id]);
            Assert.Contains(id, Save.Events);
        }

        // --- Reminders ---

        [Fact]
        public void PlayingWithFewLivesSchedulesTheReminders()
        {
            var player = Player();
            player.lives = 2;
            player.lastSpentLifeDate = DateTime.UtcNow;
            // The spent-life and DLS dates are set to now, so the reminders are timed from the
            // start of this test.
            player.lastDLSDate = DateTime.UtcNow;
            Game.Start("M3Scene", Folder(player));
            Game.Do("click M3StartView.Click");
            Game.Do("wait 2");
            // Starting the level spends one of the two lives.
            Assert.Equal(1, Save.lives);
            // A life returns every 1500 seconds (25 minutes). Going from 1 to 5 takes 4 of them,
            // 6000 seconds, checked with a minute below and five seconds above.
            Assert.InRange(StateHolder.Instance.LocalNotifications["lives"], 4 * 1500 - 60, 4 * 1500 + 5); // all 5 back
            // The DLS reminder is set 24 hours ahead.
            Assert.InRange(StateHolder.Instance.LocalNotifications["dls"], 24 * 3600 - 60, 24 * 3600 + 5);
            // The notifications share one id, so the last sent (the second miss-you, at 4 x 120 h) is the one kept.
            var kept = Assert.Single(NotificationManager.Scheduled);
            Assert.Equal("We miss you! Come back and play.", kept.Message);
            Assert.InRange(kept.Delay.TotalHours, 479, 481);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LivesComingBackScheduleTheRemindersOnlyWhenNotificationsAreOn(bool notifications)
        {
            var player = Player();
            player.lives = 2;
            player.lastSpentLifeDate = DateTime.UtcNow.AddMinutes(-30); // one life back, two to come in 45 min
            player.IsNotificationsEnabled = notifications;
            Game.Start("TreeScene", Folder(player));
            // Thirty minutes since the spent life return one (25 minutes), taking 2 to 3 with 5
            // minutes already toward the next. The remaining two need 20 + 25 = 45 minutes.
            Assert.Equal(3, Save.lives);
            Assert.Equal(notifications, NotificationManager.Scheduled.Count > 0);
            // With notifications on, the lives entry is 45 × 60 = 2700 seconds, within 60. With
            // them off, the entry still exists but reads 0.
            Assert.Equal(notifications ? 45 * 60 : 0, StateHolder.Instance.LocalNotifications["lives"], 60.0);
        }

        [Fact]
        public void SwitchingNotificationsOffCancelsTheScheduledOnes()
        {
            // The Dev scene's button schedules one notification; settings is then started on the
            // same folder.
            var folder = Game.Start("Dev", Folder(Player()));
            Game.Do("click ScheduleNotification in 10s");
            Assert.Single(NotificationManager.Scheduled);
            Game.Start("SettingsScene", folder);
            // Turning notifications off clears every scheduled notification and stores the flag in
            // the save.
            Game.Do("click SettingsView.ToggleNotifications");
            Assert.Empty(NotificationManager.Scheduled);
            Assert.False(Save.IsNotificationsEnabled);
        }

        // --- Share and the update reward ---

        [Fact]
        public void ShareAsksToInviteFriends()
        {
            Game.Start("TreeScene", Folder(Player()));
            // The share action on the tree's title opens the invite message.
            Game.Do("click TitleVM.ShareTheGame");
            Assert.Equal("MessageView/Text \"Invite your friends to play!\"", Message());
        }

        [Fact]
        public void TheUpdateRewardIsGivenOncePerNewerBuild()
        {
            var player = Player();
            player.bunldeVersionCode = 0; // the save was last played before build 1
            // A puzzle past the start marks a player who has played. The next test, with the same
            // build code but no progress, gets no reward.
            player.currentM3Puzzle = 5;
            var folder = Folder(player);
            Game.Start("TreeScene", folder);
            Assert.StartsWith("MessageView/Text \"Thank you for updating the game!", Message());
            Game.Do("click MessageView.Click");
            // A save holds 15 hints by default, as the next test shows, so the reward here is one
            // hint.
            Assert.Equal(16, Save.hints);
            // The build code is raised to 1, so the restart below finds nothing to reward.
            Assert.Equal(1, Save.bunldeVersionCode);

            Game.Start("TreeScene", folder);
            Assert.Null(Message());
            // The restart shows no message and leaves the hints at 16, so the reward came once.
            Assert.Equal(16, Save.hints);
        }

        [Fact]
        public void ANewPlayerGetsNoUpdateReward()
        {
            var player = Player();
            player.bunldeVersionCode = 0;
            Game.Start("TreeScene", Folder(player));
            Assert.Null(Message());
            // The build code is still raised to 1, and the hints stay at 15.
            Assert.Equal(1, Save.bunldeVersionCode);
            Assert.Equal(15, Save.hints);
        }

        // --- Developer tools ---

        // The Dev scene, started as pressing play on it does (the settings' developer button is for developer
        // accounts only, which the Play Games stand-in never signs in as).
        [Fact]
        public void TheDevScreenLoadsTree1FixesItSchedulesANotificationAndOpensLandscape()
        {
            Game.Start("Dev", Folder(Player()));
            Game.Do("click Load tree1");
            // Fixing loads the developer's own save, which holds 500 coins.
            Game.Do("click Fix this tree");
            Assert.Equal(500, Save.coins); // the developer's save
            // Every floor of the current tree is open in tree state "0".
            Assert.Equal(RoomHanlder.CurrentTree.FLOORS, Save.TreeStates["0"].GetOpenFloorKeys());

            Game.Do("click ScheduleNotification in 10s");
            // The delay is exactly 10 seconds, as the button's name says.
            Assert.Equal(10, Assert.Single(NotificationManager.Scheduled).Delay.TotalSeconds);

            Game.Do("click Open Landscape");
            // The landscape view turns the screen to LandscapeLeft, and its back button turns it
            // back to portrait.
            Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
            Game.Do("click LandscapeView/backButton");
            Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
            Game.Do("click DevView/backButton");
            Game.Do("wait 1");
            // Leaving the dev view goes back to the settings scene.
            Assert.Equal("SettingsScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
