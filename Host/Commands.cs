// The host's commands: typed lines turned into the driver's input, and what the screen and the board show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.Grid;
using Assets.TK2DEasyBinding.Bindings;
using Gamelogic.Grids;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Commands
    {
        private const float React = 0.5f; // game seconds run after an input so the game reacts

        // Runs one command line; false when it is none.
        public static bool Run(string line)
        {
            var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
            switch (a[0])
            {
                case "click": Item(line.Substring(5).Trim()).SimulateClick(); break;
                case "tap": Driver.Tap(new Vector2(F(1), F(2))); break;
                case "drag": Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4))); break;
                case "hold": Hold(Item(string.Join(" ", a.Skip(1).SkipLast(1))), F(a.Length - 1)); break;
                case "swipe": Swipe(a[1]); break;
                case "key": foreach (var k in a[1].Split('+')) Driver.PressKey(Enum.Parse<KeyCode>(k, true)); break; // LeftShift+S: held together
                case "wait": Driver.RunSeconds(F(1)); return true;
                case "show": Shown().ForEach(Console.WriteLine); return true;
                case "board": Board(); return true;
                default: return false;
            }
            Driver.RunSeconds(React);
            return true;
        }

        // The active UI item at a hierarchy path ("TitleView/Play"), else on an object bound to a path ("TitleVM.Play"),
        // else one showing that text itself or in a child (a list row: "click Русский"), else a text or picture in it.
        private static tk2dUIItem Item(string path)
        {
            var items = Object.FindObjectsOfType<tk2dUIItem>().Where(i => i.isActiveAndEnabled)
                .OrderBy(i => OnScreen(i.transform.position) ? 0 : 1).ToList(); // of same-named items, the one on screen
            return items.FirstOrDefault(i => Driver.PathOf(i.gameObject) == path)
                ?? items.FirstOrDefault(i => i.GetComponents<tk2dBinding>().Any(b => b.Path == path))
                ?? items.FirstOrDefault(i => i.GetComponent<tk2dTextMesh>()?.text == path) // a button by its own text
                ?? items.FirstOrDefault(i => i.GetComponentsInChildren<tk2dTextMesh>().Any(t => t.text == path)) // a list row by its text
                ?? items.Where(i => i.GetComponentsInChildren<TMP_Text>().Any(t => t.text == path)
                    || i.GetComponentsInChildren<tk2dBaseSprite>().Any(t => t.CurrentSprite?.name == path)) // or its picture:
                    .OrderBy(i => (OnScreen(i.transform.position) ? 0 : 1, -Driver.PathOf(i.gameObject).Count(c => c == '/')))
                    .FirstOrDefault() // the innermost button holding it (a row, not the list's scroll area)
                ?? throw new ArgumentException("no active button at " + path);
        }

        private static Vector2 ToScreen(Vector3 world)
        {
            var camera = Camera.main != null ? Camera.main.transform.position : Vector3.zero;
            return new Vector2(world.x - camera.x + Screen.width / 2f, world.y - camera.y + Screen.height / 2f);
        }

        private static bool OnScreen(Vector3 world)
        {
            var p = ToScreen(world);
            return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
        }

        // Presses the item where it is on screen (its collider takes the touch), holds it the seconds given, lets go.
        private static void Hold(tk2dUIItem item, float seconds)
        {
            Driver.SetMousePosition(ToScreen(item.transform.position));
            Driver.MouseDown();
            Driver.RunSeconds(seconds);
            Driver.MouseUp();
        }

        private static void Drag(Vector2 from, Vector2 to)
        {
            Driver.SetMousePosition(from);
            Driver.MouseDown();
            for (int i = 1; i <= 10; i++)
            {
                Driver.RunFrames(1);
                Driver.SetMousePosition(from + (to - from) * (i / 10f));
            }
            Driver.RunFrames(1);
            Driver.MouseUp();
        }

        // A 300-pixel drag from the screen's centre.
        private static void Swipe(string way)
        {
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var d = way == "left" ? new Vector2(-1, 0) : way == "right" ? new Vector2(1, 0) : way == "up" ? new Vector2(0, 1)
                : way == "down" ? new Vector2(0, -1) : throw new ArgumentException("swipe left|right|up|down");
            Drag(centre, centre + d * 300f);
        }

        // A line for each active object that shows a text, a sprite or a button, or is a root: its path and what it shows.
        public static List<string> Shown()
        {
            var lines = new List<string>();
            foreach (var go in Driver.ActiveObjects())
            {
                var text = go.GetComponent<tk2dTextMesh>()?.text ?? go.GetComponent<TMP_Text>()?.text;
                var sprite = go.GetComponent<tk2dBaseSprite>()?.CurrentSprite?.name;
                var button = go.GetComponent<tk2dUIItem>() != null;
                if (string.IsNullOrEmpty(text) && sprite == null && !button && go.transform.parent != null) continue;
                lines.Add(Driver.PathOf(go) + (string.IsNullOrEmpty(text) ? "" : " \"" + text.Replace("\n", "\\n") + "\"")
                    + (sprite == null ? "" : " [" + sprite + "]") + (button ? " (button)" : ""));
            }
            return lines;
        }

        public static void PrintChanges(List<string> before, List<string> after)
        {
            foreach (var s in before.Except(after)) Console.WriteLine("- " + s);
            foreach (var s in after.Except(before)) Console.WriteLine("+ " + s);
        }

        // The match-3 board, top row first: each cell's token as its colour, with its kind unless a plain one; "." no token.
        private static void Board()
        {
            var core = Object.FindObjectOfType<M3Core>();
            if (core == null || core.Cells == null || core.Cells.Count == 0)
            {
                if (!HopoverBoard() && !Scenes.MiniGames.Board()) Console.WriteLine("No board on screen");
                return;
            }
            var names = core.Cells.Keys.ToDictionary(p => p, p => core.tokens.TryGetValue(p, out var t) && t != null ? Name(t) : ".");
            int width = names.Values.Max(n => n.Length) + 1;
            int x0 = names.Keys.Min(p => p.X), x1 = names.Keys.Max(p => p.X);
            for (int y = names.Keys.Max(p => p.Y); y >= names.Keys.Min(p => p.Y); y--)
                Console.WriteLine(string.Concat(Enumerable.Range(x0, x1 - x0 + 1)
                    .Select(x => (names.TryGetValue(new RectPoint(x, y), out var n) ? n : "").PadRight(width))).TrimEnd());
            // Where to drag: the bottom-left cell's screen position (camera: one unit a pixel, centred) and the spacing.
            int y0 = names.Keys.Min(p => p.Y);
            var p0 = core.Cells[new RectPoint(x0, y0)].transform.position - Camera.main.ScreenToWorldPoint(Vector3.zero);
            Console.WriteLine($"Cell x,y (from {x0},{y0} bottom left) is at screen ({p0.x:0} + {core.Side}x, {p0.y:0} + {core.Side}y)");
        }

        // The hop-over board, top row first, each row after the screen y to tap it: the piece (C cat, F fixed cat, G gun,
        // . none) and what lies under it (@ the finish, < > ^ v an arrow); last, the screen x to tap each column.
        private static bool HopoverBoard()
        {
            if (GridBuilder.grid == null || GridBuilder.root == null) return false;
            var entities = SimpleSingleton<EntitiesController>.Instance;
            string Cell(RectPoint p)
            {
                var piece = entities.GetByPoint(p, MapLayer.Top, null);
                var s = piece == null ? "." : piece is FixedCatController ? "F" : piece is CatController ? "C" : "G";
                if (entities.GetByPoint(p, MapLayer.Fin, null) != null) s += "@";
                if (entities.GetByPoint(p, MapLayer.Bg, null) is ArrowController arrow)
                    s += "<v>^"[new[] { RectPoint.West, RectPoint.South, RectPoint.East, RectPoint.North }.ToList().IndexOf(arrow.GetArrowVector())];
                return s;
            }
            Vector2 At(RectPoint p) => ToScreen(GridBuilder.root.TransformPoint(GridBuilder.map[p]));
            var points = GridBuilder.grid.ToList();
            int x0 = points.Min(p => p.X), x1 = points.Max(p => p.X), y0 = points.Min(p => p.Y);
            var settings = Settings.Instance;
            Console.WriteLine("Hop-over " + settings.GetBaseLevelName() + ", solution " + (settings.solutionVariant + 1)
                + "; C cat, F fixed cat, G gun, @ finish, <>^v arrow; tap at (x, y):");
            for (int y = points.Max(p => p.Y); y >= y0; y--)
                Console.WriteLine(("y=" + Math.Round(At(new RectPoint(x0, y)).y)).PadRight(7)
                    + string.Concat(Enumerable.Range(x0, x1 - x0 + 1).Select(x => Cell(new RectPoint(x, y)).PadRight(5))).TrimEnd());
            Console.WriteLine("x=".PadRight(7) + string.Concat(Enumerable.Range(x0, x1 - x0 + 1)
                .Select(x => Math.Round(At(new RectPoint(x, y0)).x).ToString(CultureInfo.InvariantCulture).PadRight(5))).TrimEnd());
            return true;
        }

        private static string Name(AbstractToken token)
        {
            var kind = token.GetType().Name.Replace("Token", "");
            var colour = token.Color == TokenColor.All ? "" : token.Color.ToString();
            return kind == "Simple" ? colour : colour == "" ? kind : kind + ":" + colour;
        }
    }
}
