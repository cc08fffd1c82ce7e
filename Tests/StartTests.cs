// The start: boot makes and reads back the save; the title shows it; the rules boot rests on.
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using State;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        private static JsonSave ReadSaveFile(string folder) =>
            FileUtils_M3Core.Deserialize<JsonSave>(File.ReadAllText(Path.Combine(folder, "save.json")));

        private static void WriteSaveFile(string folder, JsonSave save) =>
            File.WriteAllText(Path.Combine(folder, "save.json"), FileUtils_M3Core.Serialize(save));

        [Fact]
        public void BootMakesASaveAndTheNextStartReadsItBack()
        {
            var folder = Game.Start();
            var save = StateHolder.Instance.Save;
            Assert.NotNull(save);
            save.coins = 1234;
            StateHolder.Instance.SaveGame();
            Assert.Equal(1234, ReadSaveFile(folder).coins);

            Game.Start("TreeScene", folder);
            Assert.Equal(1234, StateHolder.Instance.Save.coins);
        }

        [Fact]
        public void TitleShowsTheSavesLevelAndLivesAndOpensTheDiggerBoard()
        {
            var folder = Game.NewFolder();
            WriteSaveFile(folder, new JsonSave { currentM3Puzzle = 4, lives = 3, Version = 7 });
            Game.Start("TreeScene", folder);
            var shown = Game.Shown();
            Assert.Contains("TitleView/M3Puzzle \"4\"", shown);
            Assert.Contains("TitleView/M3Lives \"3\"", shown);

            Game.Do("click TitleVM.PlayDigger"); // the digger board, and back to the title
            Assert.Contains("DiggerBoardView/Back (button)", Game.Shown());
            Assert.DoesNotContain("TitleView", Game.Shown());
            Game.Do("click DiggerBoardView.Back");
            Assert.Contains("TitleView/M3Puzzle \"4\"", Game.Shown());
            Assert.DoesNotContain("DiggerBoardView", Game.Shown());
        }

        // Past the last level the play button says new levels are coming; once, however often the title was opened.
        [Fact]
        public void PastTheLastLevelPlaySaysNewLevelsAreComingOnce()
        {
            var folder = Game.NewFolder();
            WriteSaveFile(folder, new JsonSave { currentM3Puzzle = 61, bunldeVersionCode = 1, Version = 7, Events = { "google_auth_ask" } });
            Game.Start("TreeScene", folder);
            Game.Do("click TitleVM.PlayDigger");
            Game.Do("click DiggerBoardView.Back");
            Game.Do("click TitleView/M3PlayButton");
            Assert.Contains("MessageView/Text \"New levels are coming soon!\"", Game.Shown());
            Game.Do("click MessageView/Click");
            Game.Do("wait 1");
            Assert.DoesNotContain(Game.Shown(), l => l.StartsWith("MessageView"));
        }

        [Fact]
        public void BackupWinsOnlyWithAHigherVersionAndAMissingSaveIsMadeNew()
        {
            // The PlayerPrefs backup with the higher Version wins over a file save.
            var folder = Game.NewFolder();
            WriteSaveFile(folder, new JsonSave { coins = 10, Version = 3 });
            Game.Start("TreeScene", folder);
            PlayerPrefs.SetString("save_backup", FileUtils_M3Core.Serialize(new JsonSave { coins = 20, Version = 9 }));
            Driver.Reset(folder);
            WriteSaveFile(folder, new JsonSave { coins = 10, Version = 3 });
            Game.Start("TreeScene", folder);
            Assert.Equal(20, StateHolder.Instance.Save.coins);

            // A backup with a lower Version loses to the file save.
            PlayerPrefs.SetString("save_backup", FileUtils_M3Core.Serialize(new JsonSave { coins = 30, Version = 1 }));
            Driver.Reset(folder);
            WriteSaveFile(folder, new JsonSave { coins = 40, Version = 50 });
            Game.Start("TreeScene", folder);
            Assert.Equal(40, StateHolder.Instance.Save.coins);

            // No file and no backup: a new save is made and written.
            var empty = Game.NewFolder();
            Game.Start("TreeScene", empty);
            Assert.True(File.Exists(Path.Combine(empty, "save.json")));
        }
    }
}
