// The match-3 level editor through its own start, Editor, as the host builds it: editing with the hot keys
// and the toolbar, undo and redo, and saving a level to the persistent folder and opening it again.
using System;
using System.IO;
using System.Linq;
using Gamelogic.Grids;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Token;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class EditorTests
    {
        private static M3Core Core => Object.FindObjectOfType<M3Core>();
        private static readonly RectPoint A = new RectPoint(1, 1), B = new RectPoint(2, 1);

        // Hot keys, and taps on the toolbar's tiles ("tile 3": 0 is a plain token, 3 a stone) where they are on screen.
        private static void Keys(params string[] keys)
        {
            foreach (var k in keys)
            {
                if (!k.StartsWith("tile")) { Game.Do("key " + k); continue; }
                var p = M3UIController.Instance.ToolbarTiles.Items[int.Parse(k.Substring(5))].transform.position
                        - Camera.main.ScreenToWorldPoint(Vector3.zero);
                Game.Do(FormattableString.Invariant($"tap {p.x} {p.y}"));
            }
        }

        private static bool Shows(string text) => Game.Shown().Any(l => l.EndsWith("\"" + text + "\""));

        [Fact]
        public void EditsAreUndoneAndRedone()
        {
            Game.Start("Editor");
            Assert.False(Shows("<-")); // nothing to undo: no undo button, and pressing it would do nothing

            Keys("RightArrow", "UpArrow", "tile 3", "C"); // a stone into cell (1, 1)
            Assert.IsType<StoneToken>(Core.tokens[A]);
            Keys("RightArrow", "Delete", "Delete"); // (2, 1): its token, then the cell itself
            Assert.False(Core.tokens.ContainsKey(B));
            Assert.False(Core.Cells[B].IsVisible);

            Game.Do("click <-");
            Assert.True(Core.Cells[B].IsVisible);
            Game.Do("click <-");
            Assert.True(Core.tokens.ContainsKey(B));
            Assert.True(Shows("->"));
            Game.Do("click ->");
            Assert.False(Core.tokens.ContainsKey(B));
            Assert.True(Core.Cells[B].IsVisible);
            Game.Do("click <-");
            Game.Do("click <-"); // the stone's insert, the first edit
            Assert.IsType<SimpleToken>(Core.tokens[A]);
            Assert.False(Shows("<-"));

            Keys("LeftArrow", "PageUp"); // a plain token's colour up one
            var colour = Core.tokens[A].Color;
            Game.Do("click <-");
            Assert.NotEqual(colour, Core.tokens[A].Color);
            Game.Do("click ->");
            Assert.Equal(colour, Core.tokens[A].Color);

            Keys("RightArrow", "Delete", "tile 3", "C"); // a stone into (2, 1) after its token went
            Assert.IsType<StoneToken>(Core.tokens[B]);
            Game.Do("click <-");
            Assert.False(Core.tokens.ContainsKey(B));
        }

        [Fact]
        public void SavedLevelOpensWithTheEdits()
        {
            var folder = Game.Start("Editor");
            Keys("RightArrow", "UpArrow", "tile 3");
            Keys("C");
            Assert.IsType<StoneToken>(Core.tokens[A]);
            Keys("RightArrow", "Delete", "Delete", "RightArrow", "Alpha9");
            Keys("LeftShift+S");
            var file = Path.Combine(folder, "M3Puzzles", "puzzle-1.json");
            Assert.Contains("StoneToken", File.ReadAllText(file));

            Game.Start("Editor", folder); // the editor opens puzzle-1 from the persistent folder first
            Assert.IsType<StoneToken>(Core.tokens[A]);
            Assert.False(Core.Cells[B].IsVisible);
            Assert.NotNull(Core.Cells[new RectPoint(3, 1)].TryGetMechanic("CellDividers")); // the divider raised on (3, 1)
        }
    }
}
