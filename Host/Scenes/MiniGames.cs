// What the three mini-game scenes (Game2048, _3000Packman, _1ROYALBLAST) share: the stage, their sprites, a screen-wide
// input area, prefabs, and the `board` command's view of their grids.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _1ROYALBLAST;
using _2048;
using _3000Packman;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host.Scenes
{
    public static class MiniGames
    {
        /// <summary>
        /// Names of the shared sprite collection's definitions. Sprite(GameObject, string) only
        /// finds a sprite whose name is in this list.
        /// </summary>
        static readonly string[] SpriteNames =
        {
            "1", "2", "3", "4", "5", "6", "7", "8", "Cell", "Lock", "FairyDust", "Coins", "Hints", "Button2048", "Selection",
            "Packman", "Needle", "Spike", "Fly", "Coin", "Corner", "Card", "Dot", "Mark", "Slot", "Close"
        };

        // The camera (a tk2dCamera, and a UI camera that hits only uiLayer when one is given) and the UI manager.
        public static Camera Stage(int uiLayer = -1)
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<tk2dCamera>();
            // The UI camera is added only when uiLayer is 0 or more, and its mask keeps just that
            // layer. For example, uiLayer 5 gives mask 1 << 5 = 32.
            if (uiLayer >= 0) camera.AddComponent<tk2dUICamera>().raycastLayerMask = 1 << uiLayer;
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            return camera.AddComponent<Camera>();
        }

        public static tk2dSprite Sprite(GameObject go, string name)
        {
            // Reuses a tk2dSprite already on go, else adds one, so calling this twice on one
            // object sets a new sprite rather than stacking components.
            var sprite = go.GetComponent<tk2dSprite>() ?? go.AddComponent<tk2dSprite>();
            // The collection prefab is registered on first use only. Later calls find it and share
            // the same collection.
            if (Driver.Prefab("MiniGames/Sprites") == null)
                Driver.RegisterPrefab("MiniGames/Sprites", c =>
                    c.AddComponent<tk2dSpriteCollectionData>().spriteDefinitions = SpriteNames.Select(n => new tk2dSpriteDefinition { name = n }).ToArray());
            sprite.Collection = Driver.Prefab("MiniGames/Sprites").GetComponent<tk2dSpriteCollectionData>();
            sprite.SetSprite(name);
            return sprite;
        }

        // A child with a sprite.
        public static GameObject Sprite(Transform parent, string name, string sprite, Vector3 at = default)
        {
            var go = ViewBuilder.Child(parent, name);
            go.transform.localPosition = at;
            Sprite(go, sprite);
            return go;
        }

        // A button over the whole screen.
        public static tk2dUIItem ScreenInput(GameObject go)
        {
            // The collider's size is the screen's width and height in pixels, so any tap on the
            // screen reaches the tk2dUIItem added after it.
            go.AddComponent<BoxCollider2D>().size = new Vector2(Screen.width, Screen.height);
            return go.AddComponent<tk2dUIItem>();
        }

        public static T Prefab<T>(string path, Action<GameObject> build) where T : Component
        {
            // Unlike Sprite above, this registers on every call before fetching the T component of
            // the prefab at path.
            Driver.RegisterPrefab(path, build);
            return Driver.Prefab(path).GetComponent<T>();
        }

        /// <summary>
        /// Reads a non-public instance field by name from o's runtime type.
        /// </summary>
        static object Private(object o, string field) =>
            o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        // The grid of the mini-game on screen, top row first; false when none is.
        public static bool Board()
        {
            // The games are tried in order: 2048, then 3000, then the royal grid. The first one
            // found is the one printed.
            var g2048 = Object.FindObjectOfType<Grid2048>();
            if (g2048 != null && g2048.cells != null)
            {
                Console.WriteLine("tile values, . empty");
                return Print(g2048.cells, p => g2048.cells[p].token?.Value.ToString() ?? ".");
            }
            var g3000 = Object.FindObjectOfType<Grid3000>();
            // The pattern fails when the field holds null or another type, and the search moves
            // on.
            if (g3000 != null && Private(g3000, "cells") is RectGrid<Cell3000> cells)
            {
                Console.WriteLine("P packman, N needle, F fly, C coin, K corner, . open, # hidden");
                return Print(cells, p =>
                {
                    var c = cells[p];
                    var mechanic = c.mechanics.transform.GetChildren().FirstOrDefault(m => m.gameObject.activeSelf)?.name;
                    // A Packman token outranks any mechanic. "Corner" prints K because C already
                    // stands for Coin, and other mechanics print their first letter. With neither,
                    // the cell prints . when visible, else #.
                    return c.token is Packman ? "P" : mechanic != null ? (mechanic == "Corner" ? "K" : mechanic.Substring(0, 1)) : c.IsVisible ? "." : "#";
                });
            }
            var royal = Object.FindObjectOfType<GridBuilder>();
            if (royal != null && Private(royal, "cells") is RectGrid<MeldeFen.Match3.CellController> board)
            {
                // A placed card as its dots (N E S W, 1 shown), a cell the traced path went through as *.
                var map = (IMap3D<RectPoint>)Private(royal, "map");
                var marks = (HashSet<RectPoint>)Private(royal, "markPoints");
                // Only cards with no parent whose position maps onto the board count. Several
                // cards on one point keep the last.
                var cards = Object.FindObjectsOfType<Card>().Where(c => c.transform.parent == null && board.Contains(map[c.transform.position]))
                    .GroupBy(c => map[c.transform.position]).ToDictionary(g => g.Key, g => g.Last());
                Console.WriteLine("cards by their dots (N E S W), * path");
                // Each dot prints 1 when active, else 0. For example, active N and S dots give
                // "1010".
                return Print(board, p => cards.TryGetValue(p, out var c) ? string.Concat(c.dots.Select(d => d.gameObject.activeSelf ? "1" : "0"))
                    : marks.Contains(p) ? "*" : ".");
            }
            return false;
        }

        static bool Print<T>(RectGrid<T> grid, Func<RectPoint, string> name)
        {
            var names = grid.ToDictionary(p => p, name);
            // The column width is the longest name plus one. Names "2", "16" and "." give width 3.
            int width = names.Values.Max(n => n.Length) + 1;
            // Rows run from the largest Y down to 0, so the top prints first. Each row looks up
            // every x from 0 to the largest X, and TrimEnd drops the last cell's padding.
            for (int y = names.Keys.Max(p => p.Y); y >= 0; y--)
                Console.WriteLine(string.Concat(Enumerable.Range(0, names.Keys.Max(p => p.X) + 1).Select(x => names[new RectPoint(x, y)].PadRight(width))).TrimEnd());
            // Always true, so Board reports that a grid was printed.
            return true;
        }
    }
}
