// HopoverLevelsScene: the hop-over level list. Pages of 20 levels in a paged scroll area; the top (1-8)
// and bottom (9-20) part of each pack are bought with coins; past the last pack a page offers the other game and rating.
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Domain;
using Assets.Scripts.Input;
using Assets.Scripts.LevelsView;
using Assets.Scripts.View;
using Assets.TK2DEasyBinding.Bindings;
using Fx;
using PathologicalGames;
using State;
using UnityEngine;
using View.MonoView;

namespace Host.Scenes
{
    public static class HopoverLevelsScene
    {
        public static void Build()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
            RegisterPrefabs();

            var view = ViewBuilder.View<LevelsViewHandler>(typeof(LevelsView), true);
            var root = view.transform;
            // A page for each pack of the index, then the last page.
            var packs = Constants.PackNames.Where(n => n != "").ToArray();
            view.Soundscapes = packs.Select(n => new AudioClip { name = n }).ToArray();
            view.Textures = packs.Select(n => new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = n }).ToArray();

            var controller = root.gameObject.AddComponent<LevelsViewController>();
            controller.initOnStart = false; // LevelsViewHandler.Open inits it
            var total = StateHolder.DeserializeFile<JsonIndex>("index.json").totalPuzzles;
            controller.TotalPages = total / 20 + (total % 20 > 0 ? 1 : 0) + 1;
            ViewBuilder.Child(root, "PrevButton").AddComponent<tk2dUIItem>();
            ViewBuilder.Child(root, "NextButton").AddComponent<tk2dUIItem>();
            ViewBuilder.Child(root, "PageText").AddComponent<tk2dTextMesh>();
            ViewBuilder.Child(root, "ActiveDot");
            ViewBuilder.Child(root, "Dots");
            var area = ViewBuilder.Child(root, "ScrollArea");
            controller.scrollableArea = area.AddComponent<tk2dUIPageScrollableArea>();
            controller.scrollableArea.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
            controller.scrollableArea.backgroundUIItem = area.AddComponent<tk2dUIItem>();
            controller.contentContainer = controller.scrollableArea.contentContainer = ViewBuilder.Child(area.transform, "Content");
            controller.pagePrefab = Driver.Prefab("Hopover/LevelsPage");
            controller.hollowDotPrefab = Driver.Prefab("Hopover/Dot").GetComponent<tk2dSprite>();

            var handler = root.gameObject.AddComponent<LevelsViewControllerHandler>();
            handler.levelsSprite = ViewBuilder.Child(root, "Sprite0").AddComponent<tk2dSpriteFromTexture>();
            handler.levelsSprite.texture = view.Textures[0];
            handler.levelsSprite.ForceBuild();
            handler.starPrefab = Driver.Prefab("Hopover/Star").GetComponent<tk2dSprite>();
            handler.crownPrefab = Driver.Prefab("Hopover/Crown").GetComponent<tk2dSprite>();
            ViewBuilder.Fill(handler);

            Shop.Add(); // the shop and the special offer
            ViewBuilder.View<MessageViewHandler>(typeof(MessageView), false);
            Emitter();
        }

        // The resource emitter (coins and hints flying to their counters), the shared pool it spawns from and the
        // floating "+n" text it shows.
        public static void Emitter()
        {
            Driver.RegisterPrefab("FloatingText", go => go.AddComponent<tk2dTextMesh>());
            var pool = new GameObject("SharedPool");
            pool.AddComponent<SharedPool>().Pool = pool.AddComponent<SpawnPool>();
            ViewBuilder.Fill(new GameObject("ResourceEmitterView").AddComponent<ResourceEmitterView>());
        }

        // The sprite names the hop-over screens show, in one collection.
        public static tk2dSpriteCollectionData Sprites => Driver.Prefab("Hopover/Sprites").GetComponent<tk2dSpriteCollectionData>();

        public static tk2dSprite Sprite(GameObject go, string name)
        {
            var sprite = go.AddComponent<tk2dSprite>();
            sprite.SetSprite(Sprites, Sprites.GetSpriteIdByName(name));
            return sprite;
        }

        // A button: a click binding at the path with a text, as the lock and last-page buttons are.
        static GameObject Button(Transform parent, string name, string path)
        {
            var go = ViewBuilder.Child(parent, name);
            go.AddComponent<tk2dOnClickBinding>().Path = path;
            go.AddComponent<tk2dUIItem>();
            go.AddComponent<tk2dTextMesh>();
            return go;
        }

        // The level page (a list of level buttons, the two locks with their prices, the last page) and the sprites
        // the level list spawns (stars, crown, dots), shared with HopoverScene.
        public static void RegisterPrefabs()
        {
            Driver.RegisterPrefab("Hopover/Sprites", go => go.AddComponent<tk2dSpriteCollectionData>().spriteDefinitions =
                new[] { "IconStarFull", "IconStarHollow", "IconCrown", "IconLock", "Dot", "SolutionPin", "SolutionPinBG", "SolutionPinOff",
                        "SimpleCat", "FixedCat", "Finish", "SimpleArrow", "Gun", "Hint", "HintArrow", "Nightcap", "Finger" }
                    .Select(n => new tk2dSpriteDefinition { name = n }).ToArray());
            Driver.RegisterPrefab("Hopover/Star", go => Sprite(go, "IconStarHollow"));
            Driver.RegisterPrefab("Hopover/Crown", go => Sprite(go, "IconCrown"));
            Driver.RegisterPrefab("Hopover/Dot", go => Sprite(go, "Dot"));
            Driver.RegisterPrefab("Hopover/LevelItem", go =>
            {
                go.AddComponent<tk2dUILayout>();
                var button = Button(go.transform, "Button", "OnClick");
                button.AddComponent<tk2dBinding>().Path = "Text";
                Sprite(ViewBuilder.Child(go.transform, "IsLocked"), "IconLock").gameObject.AddComponent<tk2dBinding>().Path = "IsLocked";
                ViewBuilder.Child(ViewBuilder.Child(go.transform, "Body").transform, "Ticks");
            });
            Driver.RegisterPrefab("Hopover/LevelsPage", go =>
            {
                var levels = ViewBuilder.Child(go.transform, "Levels").AddComponent<tk2dItemsBinding>();
                levels.ItemPrefab = Driver.Prefab("Hopover/LevelItem");
                levels.Axis = Axis.Y;
                levels.Step = 80f;
                foreach (var name in new[] { "UpLock", "BottomLock" })
                {
                    var lockObject = ViewBuilder.Child(go.transform, name);
                    Sprite(lockObject, "IconLock");
                    lockObject.AddComponent<LockController>().buttonText =
                        Button(lockObject.transform, "Button", name).GetComponent<tk2dTextMesh>();
                }
                var last = ViewBuilder.Child(go.transform, "LastPage").transform;
                Button(last, "PlayNowButton", "PlayNow");
                Button(last, "RateUsButton", "RateUs");
            });
        }
    }
}
