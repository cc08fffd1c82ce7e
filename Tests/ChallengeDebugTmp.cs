using System;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using MeldeFen.Match3.Token;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;
namespace Tests
{
    public class ChallengeDebugTmp
    {
        private readonly ITestOutputHelper o;
        public ChallengeDebugTmp(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Twice()
        {
            for (int i = 0; i < 2; i++)
            {
                var folder = Game.NewFolder();
                File.WriteAllText(Path.Combine(folder, "save.json"), FileUtils_M3Core.Serialize(new JsonSave { currentM3Puzzle = 1 }));
                Game.Start("M3Scene", folder);
                Game.Do("click M3StartView.Click");
                var core = Object.FindObjectOfType<M3Core>();
                var t = core.tokens.Values.ToList();
                Game.Do("wait 2"); t = core.tokens.Values.ToList(); o.WriteLine(i + $": isInGame {M3Core.IsInGame} tokens {t.Count} simple {t.Count(x => x is SimpleToken)} moving {t.Count(x => x.IsMoving)} free {t.Count(x => x.IsFree)} bonus {core.GetTokensForBonusPosition(false).Count}");
                if (i == 0) { typeof(ChallengeTests).GetMethod("PlayToWin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { true, TokenColor.Red }); }
            }
        }
    }
}
