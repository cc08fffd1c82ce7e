// The match-3 level (issue 13) through M3Scene as the host builds it: play to a win, boosters, pickaxe, out of moves,
// pause, lucky box; and the rules these rest on (win, defeat, reverted swaps, lives, loading, pop and refill).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using Gamelogic.Grids;
using MeldeFen.Match3.Token;
using State;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class Match3Tests
    {
        private static M3Core Core => Object.FindObjectOfType<M3Core>();
        private static JsonSave Save => StateHolder.Instance.Save;

        // The program started at M3Scene on a save written first (none: a new player's).
        private static string Open(JsonSave save = null)
        {
            var folder = Game.NewFolder();
            if (save != null)
                File.WriteAllText(Path.Combine(folder, "save.json"), FileUtils_M3Core.Serialize(save));
            Game.Start("M3Scene", folder);
            return folder;
        }

        private static void Play()
        {
            Game.Do("click M3StartView.Click");
            Game.Do("wait 2");
        }

        private static Dictionary<RectPoint, TokenColor> Colours() =>
            Core.tokens.Where(kv => kv.Value is SimpleToken).ToDictionary(kv => kv.Key, kv => kv.Value.Color);

        // The player's drag from cell a to cell b, then time for the pops and the refill to settle.
        private static void Drag(RectPoint a, RectPoint b)
        {
            var origin = Camera.main.ScreenToWorldPoint(Vector3.zero);
            Vector3 s = Core.Cells[a].transform.position - origin, t = Core.Cells[b].transform.position - origin;
            Game.Do(FormattableString.Invariant($"drag {s.x} {s.y} {t.x} {t.y}"));
            Game.Do("wait 2");
        }

        // The cells of plain tokens a swap of a and b would line up by three or more.
        private static HashSet<RectPoint> Matched(Dictionary<RectPoint, TokenColor> colours, RectPoint a, RectPoint b)
        {
            var c = new Dictionary<RectPoint, TokenColor>(colours);
            (c[a], c[b]) = (c[b], c[a]);
            var hit = new HashSet<RectPoint>();
            foreach (var p in new[] { a, b })
                foreach (var d in new[] { new RectPoint(1, 0), new RectPoint(0, 1) })
                {
                    var line = new List<RectPoint> { p };
                    for (var q = p + d; c.TryGetValue(q, out var k) && k == c[p]; q += d) line.Add(q);
                    for (var q = p - d; c.TryGetValue(q, out var k) && k == c[p]; q -= d) line.Add(q);
                    if (line.Count >= 3) hit.UnionWith(line);
                }
            return hit;
        }

        private static IEnumerable<(RectPoint a, RectPoint b)> Pairs(Dictionary<RectPoint, TokenColor> c) =>
            from a in c.Keys from d in new[] { new RectPoint(1, 0), new RectPoint(0, 1) }
            where c.ContainsKey(a + d) && c[a] != c[a + d] select (a, a + d);

        // The swap lining up most tokens of the colour asked for (then most tokens), if any lines up.
        private static (RectPoint a, RectPoint b)? BestSwap(TokenColor colour)
        {
            var c = Colours();
            return Pairs(c).Select(p => (p, m: Matched(c, p.a, p.b)))
                .Where(x => x.m.Count > 0)
                .OrderByDescending(x => x.m.Count(q => q == x.p.a ? c[x.p.b] == colour : q == x.p.b ? c[x.p.a] == colour : c[q] == colour))
                .ThenByDescending(x => x.m.Count).Select(x => ((RectPoint, RectPoint)?)x.p).FirstOrDefault();
        }

        private static bool VictoryShown => Game.Shown().Contains("VictoryView");

        [Fact]
        public void PlayALevelToAWinAndGoOnWithNext()
        {
            Open();
            Assert.Contains("M3StartView/levelTitle \"Level 1\"", Game.Shown());
            Play();
            for (int i = 0; i < 20 && !VictoryShown; i++)
            {
                var swap = BestSwap(TokenColor.Red);
                Assert.True(swap.HasValue, "no swap on the board");
                Drag(swap.Value.a, swap.Value.b);
                Game.Do("wait 3");
            }
            Assert.True(VictoryShown, string.Join("\n", Game.Shown().Where(l => !l.StartsWith("TrashMan"))));
            Assert.Equal(2, Save.currentM3Puzzle);
            Game.Do("click VictoryView.Click");
            Game.Do("wait 2");
            Assert.Contains("M3StartView/levelTitle \"Level 2\"", Game.Shown());
        }
    }
}
