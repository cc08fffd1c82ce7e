// M3Scene, the match-3 level: the board view opens the start view, Play starts the board; the popups
// around a level (victory, pause, out of moves, try again, pickaxe, boosters, lucky box) are built closed.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.View;
using Assets.TK2DEasyBinding.Bindings;
using Fx;
using PathologicalGames;
using Items.Common;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.TK2DEasyBinding.MonoView;
using TMPro;
using UnityEngine;
using View;
using View.M3;
using View.M3.DLS;
using View.M3.Items;
using View.MonoView;
using Object = UnityEngine.Object;

namespace Host.Scenes
{
    public static class M3Scene
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            M3Pieces.Register();
            var m3 = M3Pieces.Board();
            var wrapped = WrappedItem();

            var board = ViewBuilder.View<M3BoardViewHandler>(typeof(M3BoardView), true, lists: new[] { ("Targets", wrapped) });
            // The board's own objects are under M3_HOLDER/M3, where Start and Init find them.
            foreach (var stray in new Component[] { board.m3Core, board.boardUIItem, board.soundController, board.M3.transform })
                Object.DestroyImmediate(stray.gameObject);
            board.M3MusicList = new[] { new AudioClip { name = "M3Music" } };
            ViewBuilder.Fill(board.PiggyBank);
            board.PiggyBank.gameObject.SetActive(false);
            ViewBuilder.Child(board.Pickaxe.transform, "Center").AddComponent<tk2dSprite>();
            board.transform.Find("Rainbow").gameObject.AddComponent<tk2dUIProgressBar>();

            // The lives buttons and the lucky box button are their keys' buttons (shown and hidden by the handler).
            var start = ViewBuilder.View<M3StartViewHandler>(typeof(M3StartView), false, lists: new[] { ("Boosters", wrapped) },
                same: new[] { ("addLivesButton", "AddLives"), ("restoreLifeButton", "RestoreLife"), ("DLSButton", "OpenDSLView") });
            start.transform.Find("OpenDSLView").name = "DLSButton";
            Paths(start.transform, "UpperLeft/LifeBlock", "UpperRight/Resources", "BottomRight/ShopButton",
                "BottomRight/SpecialOfferButton", "BottomLeft/DLSButton");
            start.TargetItems.Prefab = TargetItem();
            Challenges.AddToM3Scene(start); // the crown, wins and mountain events of the start view

            ViewBuilder.View<M3BoosterPurchaseViewHandler>(typeof(M3BoosterPurchaseView), false);
            ViewBuilder.View<M3ChooseCellViewHandler>(typeof(M3ChooseCellView), false);
            ViewBuilder.View<M3OutOfPickaxesViewHandler>(typeof(M3OutOfPickaxesView), false);
            ViewBuilder.View<M3OutOfLivesViewHandler>(typeof(M3OutOfLivesView), false);
            ViewBuilder.View<M3OutOfMovesViewHandler>(typeof(M3OutOfMovesView), false).TargetItems.Prefab = TargetItem();
            ViewBuilder.View<M3TryAgainViewHandler>(typeof(M3TryAgainView), false);
            ViewBuilder.View<BoardResourcesViewHandler>(typeof(BoardResourcesView), false);
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false);
            ViewBuilder.View<RateUsViewHandler>(typeof(RateUsView), false); // asked after every 17th level's win
            Shop.Add(start.transform.Find("BottomRight/ShopButton")); // the shop, its button and the special offer

            var pause = ViewBuilder.View<PauseViewHandler>(typeof(PauseView), false);
            Paths(pause.transform, "BlackBG", "UpperLeft/ResumeButton");
            pause.Buttons = new[] { "Levels", "Restart" }.Select(k => pause.transform.Find(k)).ToArray();

            var victory = ViewBuilder.View<VictoryViewHandler>(typeof(VictoryView), false);
            victory.BottomParts = new[] { "BottomLeft/Part", "BottomRight/Part" }.Select(p => Paths(victory.transform, p)[0]).ToArray();
            foreach (var part in victory.BottomParts) part.parent.gameObject.AddComponent<tk2dCameraAnchor>();

            ViewBuilder.Fill(new GameObject("ResourceEmitterView").AddComponent<ResourceEmitterView>());
            Driver.RegisterPrefab("FloatingText", go => go.AddComponent<tk2dTextMesh>());
            var pool = new GameObject("SharedPool");
            pool.AddComponent<SharedPool>().Pool = pool.AddComponent<SpawnPool>();

            var dls = ViewBuilder.View<M3DSLViewHandler>(typeof(M3DSLView), false);
            ViewBuilder.Fill(dls.Chest);
            M3Pieces.Show(dls.Chest.Sprite, "Chest");
            dls.List = typeof(DLSProduct).Assembly.GetTypes()
                .Where(t => typeof(DLSProduct).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(DLSList))
                .Select(t => Prefab("DLS/" + LuckyBoxNames.GetValueOrDefault(t, t.Name), go =>
                {
                    go.AddComponent(t);
                    M3Pieces.Show(go.AddComponent<tk2dSprite>(), t.Name); // the prize's picture
                    Paths(go.transform, "Counter/Text")[0].gameObject.AddComponent<TextMeshPro>();
                }).GetComponent<DLSProduct>()).ToList();
        }

        // The lucky box's products that the special offer looks up by name.
        private static readonly Dictionary<Type, string> LuckyBoxNames =
            new Dictionary<Type, string> { [typeof(DLSRainbowBombs)] = "RainbowBomb", [typeof(DLSPickaxe)] = "Pickaxe" };

        // Objects at paths under root: an existing direct child with the last name moves there, else a new one.
        public static Transform[] Paths(Transform root, params string[] paths)
        {
            return paths.Select(path =>
            {
                var found = root.Find(path);
                if (found != null) return found;
                var parent = root;
                var parts = path.Split('/');
                foreach (var name in parts.Take(parts.Length - 1))
                    parent = parent.Find(name) ?? ViewBuilder.Child(parent, name).transform;
                var t = root.Find(parts[^1]) ?? ViewBuilder.Child(parent, parts[^1]).transform;
                t.SetParent(parent, false);
                return t;
            }).ToArray();
        }

        private static GameObject Prefab(string path, Action<GameObject> build)
        {
            Driver.RegisterPrefab(path, build);
            return Driver.Prefab(path);
        }

        // A wrapped-item list's item (LibWrappedItems): the item is the button (OnClick), with Text, IsChecked and the
        // picture's pivot "Sprite" (so `click <picture>` finds it).
        private static GameObject WrappedItem()
        {
            return Prefab("M3WrappedItem", go =>
            {
                go.AddComponent<tk2dUILayout>();
                go.AddComponent<tk2dOnClickBinding>().Path = "OnClick";
                go.AddComponent<tk2dUIItem>();
                ViewBuilder.Key(go.transform, "Text");
                M3Pieces.Show(ViewBuilder.Key(go.transform, "IsChecked").GetComponent<tk2dSprite>(), "Checked");
                ViewBuilder.Child(go.transform, "Sprite");
            });
        }

        // A target of the start and out-of-moves views: its text, its check mark and the picture's pivot "Sprite".
        private static TargetItemController TargetItem()
        {
            return Prefab("M3TargetItem", go =>
            {
                var item = go.AddComponent<TargetItemController>();
                item.Text = ViewBuilder.Child(go.transform, "Text").AddComponent<TextMeshPro>();
                item.Checked = ViewBuilder.Child(go.transform, "Checked");
                M3Pieces.Show(item.Checked.AddComponent<tk2dSprite>(), "Checked");
                ViewBuilder.Child(go.transform, "Sprite");
            }).GetComponent<TargetItemController>();
        }
    }
}
