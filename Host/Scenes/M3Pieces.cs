// The match-3 pieces a scene with a board needs (M3Scene, the level editor's scene): every mechanic node as a Resources
// prefab "Mechanics/<NodeClass>" (where AbstractMechanicNode loads it), its token and part prefabs, and the board's
// holder objects M3_HOLDER/M3 (M3_CORE, M3_SOUND, M3_BoardUIItem, MECHANICS), DepthMask and M3Prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using UnityEngine;
using CellController = MeldeFen.Match3.CellController;

namespace Host.Scenes
{
    public static class M3Pieces
    {
        private static readonly HashSet<string> Registered = new HashSet<string>();
        private static readonly Type[] Types = typeof(M3Core).Assembly.GetTypes();

        // Tokens whose node field names neither their class nor "<node prefix><field>".
        private static readonly Dictionary<string, string> TokenOf = new Dictionary<string, string>
        {
            { "GooMechanicNode.Token", "HoneyToken" }, { "GooMechanicNode.JarToken", "HoneyJarToken" },
            { "GooMechanicNode.CombToken", "HoneyCombToken" }, { "BallMechanicNode.Token", "BombMatch4Ball" },
            { "BagOfLeavesMechanicNode.Token", "BagOfLeaves" }, { "BoomBoxMechanicNode.Token", "BoomBox" },
            { "RocketBasketMechanicNode.Token", "RocketBasket" }, { "BugsMechanicNode.Token", "BugsJarToken" },
        };

        // CellMechanicNode.Boosters in GetBoosterByKey's order.
        private static readonly string[] BoosterKeys = { "Bombs", "Rainbow", "RainbowBomb", "Boosters3" };

        // The sprite names the board's pieces show (SimpleToken picks its colour's one by name).
        private static readonly string[] SpriteNames =
            { "NewTokenRed", "NewTokenGreen", "NewTokenBlue", "NewTokenPurple", "NewTokenYellow", "NewTokenOrange" };

        // Registers every node prefab; tokens and parts are registered as the nodes' fields ask for them.
        public static void Register()
        {
            Registered.Clear();
            Driver.RegisterPrefab("M3Sprites", go => go.AddComponent<tk2dSpriteCollectionData>().spriteDefinitions =
                SpriteNames.Select(n => new tk2dSpriteDefinition { name = n }).ToArray());
            foreach (var t in Types.Where(t => !t.IsAbstract && IsNode(t)))
                Driver.RegisterPrefab("Mechanics/" + t.Name, go => FillNode((MonoBehaviour)go.AddComponent(t)));
        }

        private static bool IsNode(Type t)
        {
            for (var b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(AbstractMechanicNode<>)) return true;
            return false;
        }

        // The board's scene objects; returns M3 (active, as the board view's Init expects it).
        public static GameObject Board()
        {
            var holder = new GameObject("M3_HOLDER");
            var m3 = ViewBuilder.Child(holder.transform, "M3");
            // Inspector values: a level's colours hold, refills fall in one tween from above the board (M3Gravity),
            // 0.3 s a cell (its comments' example).
            var core = ViewBuilder.Child(m3.transform, "M3_CORE").AddComponent<M3Core>();
            core.loadColors = core.allowLongTweens = true;
            core.simulationDurationPerCell = 0.3f;
            ViewBuilder.Child(m3.transform, "M3_SOUND").AddComponent<M3SoundController>();
            var input = ViewBuilder.Child(m3.transform, "M3_BoardUIItem");
            input.AddComponent<tk2dUIItem>();
            // Behind every button (higher z), over the whole screen: presses between the cells reach the board too.
            input.transform.localPosition = new Vector3(0, 0, 100);
            input.AddComponent<BoxCollider2D>().size = new Vector2(4000, 4000);
            ViewBuilder.Child(m3.transform, "MECHANICS");
            ViewBuilder.Child(ViewBuilder.Child(m3.transform, "CHOOSE_TOKEN_VIEW").transform, "Items");
            new GameObject("DepthMask");
            ViewBuilder.Fill(new GameObject("M3Prefabs").AddComponent<M3Prefabs>());
            return m3;
        }

        // A node's empty fields: tokens, parts (Transform, GameObject, sprites, behaviours) and arrays of them as
        // prefabs of their own, sounds and materials as new assets.
        private static void FillNode(MonoBehaviour node)
        {
            foreach (var f in node.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(node) != null) continue;
                var t = f.FieldType;
                var where = node.GetType().Name + "." + f.Name;
                if (t.IsArray && t.GetElementType() == typeof(Transform))
                    f.SetValue(node, Enumerable.Range(0, 4).Select(i => Part(where + i, typeof(Transform),
                        f.Name == "Boosters" ? BoosterKeys[i] : null).transform).ToArray());
                else if (typeof(AbstractToken).IsAssignableFrom(t))
                    f.SetValue(node, Token(TokenType(node.GetType(), f)));
                else if (t == typeof(Transform) && f.Name == "Lilly") // its behaviour holds the pad's closed level
                    f.SetValue(node, Part(where, typeof(MeldeFen.Match3.Code.Mechanic.Behaviour.LillyController), f.Name).transform);
                else if (t == typeof(Transform) && f.Name == "Text") // a cell's label (TopCoverCellIntMechanic)
                    f.SetValue(node, Part(where, typeof(TMPro.TextMeshPro), f.Name).transform);
                else if (t == typeof(Transform) && f.Name == "Cell")
                    f.SetValue(node, Part(where, typeof(CellController), null).transform);
                else if (t == typeof(GameObject))
                    f.SetValue(node, Part(where, t, f.Name));
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    f.SetValue(node, Part(where, t, f.Name).GetComponent(t));
                else if (typeof(UnityEngine.Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(node, Activator.CreateInstance(t));
            }
        }

        private static Type TokenType(Type node, FieldInfo f)
        {
            var prefix = node.Name.Replace("MechanicNode", "");
            TokenOf.TryGetValue(node.Name + "." + f.Name, out var named);
            foreach (var name in new[] { named, f.Name, prefix + f.Name })
            {
                var t = Types.FirstOrDefault(x => x.Name == name && !x.IsAbstract && f.FieldType.IsAssignableFrom(x));
                if (t != null) return t;
            }
            return f.FieldType.IsAbstract ? null : f.FieldType;
        }

        // The prefab of a token class: its sprite on Scaler/Sprite, its other parts as children.
        public static AbstractToken Token(Type t)
        {
            if (t == null) return null;
            var path = "M3Tokens/" + t.Name;
            if (Registered.Add(path)) Driver.RegisterPrefab(path, go =>
            {
                var token = (AbstractToken)go.AddComponent(t);
                token.sprite = Sprite(ViewBuilder.Child(go.transform, "Scaler").transform, "Sprite");
                // The parts a token's toolbar tile view finds by name (TrayToken, BoomBox: the level editor's toolbar).
                if (t.GetMethod("UpdateToolbarTile", BindingFlags.NonPublic | BindingFlags.Instance) != null)
                {
                    ViewBuilder.Child(go.transform, "Counter");
                    var bg = Sprite(go.transform, "Bg").transform;
                    ViewBuilder.Child(bg, "Front");
                    ViewBuilder.Child(bg, "Colors");
                }
                ViewBuilder.Fill(token);
            });
            return Driver.Prefab(path).GetComponent<AbstractToken>();
        }

        // A part's prefab: a sprite (showing the picture named, if any: not the board's cells and borders), a particle
        // system on it and on a child, and the component asked for.
        private static GameObject Part(string name, Type t, string picture)
        {
            var path = "M3Parts/" + name;
            if (Registered.Add(path)) Driver.RegisterPrefab(path, go =>
            {
                var sprite = go.AddComponent<tk2dSprite>();
                if (picture != null) Show(sprite, picture);
                go.AddComponent<ParticleSystem>();
                ViewBuilder.Child(go.transform, "Sprite").AddComponent<tk2dSprite>().gameObject.AddComponent<ParticleSystem>();
                // The parts a mark's editor and toolbar view finds by name (NotEditorUITechUtils.UpdateTokenPartView).
                foreach (var part in new[] { "Center", "Text", "Arrow" })
                    ViewBuilder.Child(go.transform, part).AddComponent<tk2dSprite>();
                ViewBuilder.Child(go.transform, "Blanket").AddComponent<SpriteRenderer>(); // a top cover's (TopCoverCellIntMechanic)
                if (name.StartsWith("CellDividersMechanicNode.")) // a divider's pieces (CellDividersMechanic.AddBorderObject)
                {
                    var pieces = ViewBuilder.Child(go.transform.Find("Center"), "New").transform;
                    ViewBuilder.Child(pieces, "Divider").AddComponent<tk2dSprite>();
                    ViewBuilder.Child(pieces, "Shadow").AddComponent<tk2dSprite>();
                }
                if (t == typeof(CellController))
                {
                    var cell = go.AddComponent<CellController>();
                    cell.sprite = go.GetComponent<tk2dSprite>();
                    cell.selection = ViewBuilder.Child(go.transform, "selection");
                    cell.inGameSelection = ViewBuilder.Child(go.transform, "inGameSelection");
                    cell.inGameSelection.AddComponent<tk2dSprite>();
                    cell.selection.SetActive(false);
                    cell.inGameSelection.SetActive(false);
                }
                else if (t != typeof(GameObject) && go.GetComponent(t) == null)
                    go.AddComponent(t);
            });
            return Driver.Prefab(path);
        }

        private static tk2dSprite Sprite(Transform parent, string name)
        {
            var sprite = ViewBuilder.Child(parent, name).AddComponent<tk2dSprite>();
            sprite.Collection = Pictures;
            return sprite;
        }

        private static tk2dSpriteCollectionData Pictures => Driver.Prefab("M3Sprites").GetComponent<tk2dSpriteCollectionData>();

        // Shows the picture named on the sprite (the host's `show` prints it).
        public static void Show(tk2dBaseSprite sprite, string picture) => sprite.SetSprite(Pictures, Picture(picture));

        // The picture's id in the shared collection, added on first use.
        private static int Picture(string name)
        {
            var id = Pictures.GetSpriteIdByName(name);
            if (id >= 0) return id;
            Pictures.spriteDefinitions = Pictures.spriteDefinitions.Append(new tk2dSpriteDefinition { name = name }).ToArray();
            return Pictures.spriteDefinitions.Length - 1;
        }
    }
}
