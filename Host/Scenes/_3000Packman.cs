// Scene "_3000Packman", the Packman mini-game's grid editor: Grid3000's 10x10 cells, hidden until shown, with
// the Packman token, moved by swipes; a click selects a cell, then Delete shows or hides it and 1-4 put a needle, fly,
// coin or corner in it; S saves the grid to grid3000.json, L loads it again. Packman's trigger meets the mechanics'
// colliders (the screen-wide input sits on its own layer, which only the UI camera hits).
using _2048;
using _3000Packman;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Host.Scenes
{
    public static class _3000Packman
    {
        const int InputLayer = 5;

        public static void Build()
        {
            MiniGames.Stage(InputLayer);
            var text = MiniGames.Prefab<TextMeshPro>("3000/FloatingText", go => go.AddComponent<TextMeshPro>());
            var cell = MiniGames.Prefab<Transform>("3000/Cell", go =>
            {
                go.transform.localScale = new Vector3(0.9f, 0.9f, 1);
                var c = go.AddComponent<Cell3000>();
                c.cell = MiniGames.Sprite(go.transform, "cell", "Cell");
                c.selection = MiniGames.Sprite(go.transform, "selection", "Selection", new Vector3(0, 0, -0.5f));
                c.selection.SetActive(false);
                c.mechanics = ViewBuilder.Child(go.transform, "mechanics");
                c.needlePrefab = Mechanic<Needle>("Needle", text, new Vector2(80, 80), (n, go2) =>
                {
                    n.activeState = MiniGames.Sprite(go2.transform, "activeState", "Spike");
                    n.activeState.AddComponent<NeedleSpike>().textPrefab = text;
                    n.activeState.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
                    n.activeState.SetActive(false);
                });
                c.flyPrefab = Mechanic<Fly>("Fly", text, new Vector2(100, 100), null);
                c.coinPrefab = Mechanic<Coin>("Coin", text, new Vector2(60, 60), null);
                c.cornerPrefab = Mechanic<Corner>("Corner", text, Vector2.zero, (corner, go2) =>
                {
                    // Entering from the west side turns south, from the north side east.
                    foreach (var at in new[] { new Vector3(-55, 0), new Vector3(0, 55) })
                    {
                        var a = ViewBuilder.Child(go2.transform, "CornerA").AddComponent<CornerA>();
                        a.transform.localPosition = at;
                        a.host = corner;
                        a.textPrefab = text;
                        a.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(10, 10);
                        corner.list.Add(a);
                    }
                });
            });

            var grid = new GameObject("Grid3000") { layer = InputLayer }.AddComponent<Grid3000>();
            grid.cellPrefab = cell;
            grid.packman = MiniGames.Prefab<Packman>("3000/Packman", go =>
            {
                var p = go.AddComponent<Packman>();
                MiniGames.Sprite(go, "Packman");
                p.textMesh = ViewBuilder.Child(go.transform, "Text").AddComponent<TextMeshPro>();
                var trigger = go.AddComponent<CircleCollider2D>();
                trigger.radius = 20; // Grid3000 puts tokens on the board at scale 2
                trigger.isTrigger = true;
            });
            grid.tokenPrefab = MiniGames.Prefab<Token3000>("3000/Token", go => go.AddComponent<Token3000>().textMesh = go.AddComponent<TextMeshPro>());

            var input = MiniGames.ScreenInput(grid.gameObject);
            var swipes = grid.gameObject.AddComponent<SwipeHandler>();
            swipes.uiItem = input;
            (swipes.onSwipeX = new VectorEvent()).AddListener(grid.SwipeX);
            (swipes.onSwipeY = new VectorEvent()).AddListener(grid.SwipeY);
            var clicks = grid.gameObject.AddComponent<GridClickHandler>();
            clicks.uiItem = input;
            (clicks.onGridClick = new RectPointEvent()).AddListener(grid.Click);
            (grid.gameObject.AddComponent<RightCellClickHandler>().onGridClick = new RectPointEvent()).AddListener(grid.RightClick);

            var keys = grid.gameObject.AddComponent<HotKeysHandler>();
            keys.bindings.Add(Key(KeyCode.S, grid.Save));
            keys.bindings.Add(Key(KeyCode.L, grid.ReloadLevel));
        }

        // A mechanic's prefab: its behaviour, sprite, a plain collider (Packman carries the trigger) and floating text.
        static GameObject Mechanic<T>(string name, TextMeshPro text, Vector2 size, System.Action<T, GameObject> more) where T : MonoBehaviour
        {
            return MiniGames.Prefab<Transform>("3000/" + name, go =>
            {
                var m = go.AddComponent<T>();
                MiniGames.Sprite(go, name);
                typeof(T).GetField("textPrefab").SetValue(m, text);
                if (size != Vector2.zero) go.AddComponent<BoxCollider2D>().size = size;
                more?.Invoke(m, go);
            }).gameObject;
        }

        static HotKeyBinding Key(KeyCode key, UnityAction action)
        {
            var binding = new HotKeyBinding { keyCode = key, action = new UnityEvent() };
            binding.action.AddListener(action);
            return binding;
        }
    }
}
