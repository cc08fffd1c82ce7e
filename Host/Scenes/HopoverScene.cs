// HopoverScene: a hop-over puzzle. InputController is the board's root (it builds the cells and pieces
// from Prefabs and the level's file); the board view holds the pause, walkthrough and undo buttons; the victory,
// one-more (buy a walkthrough step), pause, rate-us, shop and message views are popups over it.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Grid;
using Assets.Scripts.View;
using SceneController;
using UnityEngine;

namespace Host.Scenes
{
    public static class HopoverScene
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            new GameObject("HopoverSceneController").AddComponent<HopoverSceneController>();
            // Played as the open scene, with no level chosen in the level list: the scene's own Settings, at level 1.
            if (Object.FindObjectOfType<Settings>() == null)
                new GameObject("Settings").AddComponent<Settings>().levelNumber = 1;
            HopoverLevelsScene.RegisterPrefabs();
            RegisterPrefabs();
            FillPrefabs(new GameObject("Prefabs").AddComponent<Prefabs>());
            new GameObject("InputController").AddComponent<InputController>();

            ViewBuilder.View<BoardViewHandler>(typeof(BoardView), true);
            var pause = ViewBuilder.View<PauseViewHandler>(typeof(PauseView), false);
            ViewBuilder.Child(ViewBuilder.Child(pause.transform, "UpperLeft").transform, "ResumeButton");
            ViewBuilder.Child(pause.transform, "BlackBG");
            pause.Buttons = new[] { pause.transform.Find("Levels"), pause.transform.Find("Restart") };
            foreach (var key in new[] { "SoundButton", "MusicButton", "IsSoundOff", "IsMusicOff" })
                ViewBuilder.Key(pause.transform, "SettingsView." + key);
            Victory();
            ViewBuilder.View<OneMoreViewHandler>(typeof(OneMoreView), false);
            ViewBuilder.View<RateUsViewHandler>(typeof(RateUsView), false);
            Shop.Add(); // the shop and the special offer
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false);
            HopoverLevelsScene.Emitter();
        }

        // The victory view: its stars and crown are inactive templates the pool copies; the two bottom parts slide up
        // from anchors.
        public static VictoryViewHandler Victory()
        {
            var victory = ViewBuilder.View<VictoryViewHandler>(typeof(VictoryView), false, same: new[] { ("MoreSolutionsButton", "ClickMoreStars") });
            foreach (var (sprite, name) in new[] { (victory.Star, "IconStarHollow"), (victory.Crown, "IconCrown") })
            {
                sprite.SetSprite(HopoverLevelsScene.Sprites, HopoverLevelsScene.Sprites.GetSpriteIdByName(name));
                sprite.gameObject.SetActive(false);
            }
            victory.BottomParts = new[] { "BottomLeft", "BottomRight" }.Select(side =>
            {
                var anchor = ViewBuilder.Child(victory.transform, side);
                anchor.AddComponent<tk2dCameraAnchor>();
                return ViewBuilder.Child(anchor.transform, "Part").transform;
            }).ToArray();
            return victory;
        }

        static void FillPrefabs(Prefabs prefabs)
        {
            T Get<T>(string name) where T : Component => Driver.Prefab("Hopover/" + name).GetComponent<T>();
            prefabs.cell = Get<CellController>("Cell");
            prefabs.dot = Get<tk2dSprite>("Dot");
            prefabs.hint = Get<tk2dSprite>("Hint");
            prefabs.nightcap = Get<tk2dSprite>("Nightcap");
            prefabs.solutionPin = Get<tk2dSprite>("SolutionPin");
            prefabs.star = Get<tk2dSprite>("Star");
            prefabs.crown = Get<tk2dSprite>("Crown");
            prefabs.tutorialFinger = Get<Transform>("TutorialFinger");
            prefabs.hintArrow = Get<MapEntity>("HintArrow");
            prefabs.mapEntities = new List<MapEntity>();
            foreach (var name in new[] { "SimpleCat", "FixedCat", "Finish", "SimpleArrow", "Gun" })
                prefabs.mapEntities.Add(Get<MapEntity>(name));
            prefabs.cat = prefabs.mapEntities[0];
            prefabs.fixedCat = prefabs.mapEntities[1];
            prefabs.finish = prefabs.mapEntities[2];
            prefabs.arrow = prefabs.mapEntities[3];
            prefabs.gun = prefabs.mapEntities[4];
        }

        // The board's pieces, each showing a sprite named after it; cats with pupils, a puff and their jump sounds.
        static void RegisterPrefabs()
        {
            void Entity<T>(string name) where T : MapEntity => Driver.RegisterPrefab("Hopover/" + name, go =>
            {
                HopoverLevelsScene.Sprite(go, name);
                ViewBuilder.Fill(go.AddComponent<T>());
            });
            Entity<SimpleCatController>("SimpleCat");
            Entity<FixedCatController>("FixedCat");
            Entity<FinishController>("Finish");
            Entity<SimpleArrowController>("SimpleArrow");
            Entity<SimpleGunController>("Gun");
            Entity<HintArrowController>("HintArrow");
            Driver.RegisterPrefab("Hopover/Cell", go => go.AddComponent<CellController>());
            Driver.RegisterPrefab("Hopover/Hint", go => HopoverLevelsScene.Sprite(go, "Hint"));
            Driver.RegisterPrefab("Hopover/Nightcap", go => HopoverLevelsScene.Sprite(go, "Nightcap"));
            Driver.RegisterPrefab("Hopover/TutorialFinger", go =>
            {
                go.AddComponent<TutorialFingerController>();
                HopoverLevelsScene.Sprite(ViewBuilder.Child(go.transform, "Sprite"), "Finger");
            });
            Driver.RegisterPrefab("Hopover/SolutionPin", go =>
            {
                go.AddComponent<tk2dSprite>();
                HopoverLevelsScene.Sprite(ViewBuilder.Child(go.transform, "ON"), "SolutionPin");
                HopoverLevelsScene.Sprite(ViewBuilder.Child(go.transform, "OFF"), "SolutionPinOff");
            });
        }
    }
}
