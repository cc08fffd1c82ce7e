// The challenges: the crown and the wins events of the match-3 start view and the mountain event of the
// title's challenge row. Each is a Resources prefab named like its class, which AbstractResourceSingleton instantiates
// on first use; the scenes that reach one call Register (TreeScene) or AddToM3Scene (M3Scene).
using System;
using System.Linq;
using Assets.Scripts.View;
using Items.Common;
using State;
using TMPro;
using UnityEngine;
using View.Challenge;
using View.M3.DLS;
using Object = UnityEngine.Object;

namespace Host.Scenes
{
    public static class Challenges
    {
        private static readonly string[] SpriteNames =
        {
            "Crown_Icon", "Crown1", "Crown2", "Crown3", "BombMatch5", "RainbowToken", "SmartRocketPackToken", "Chest", "Mountain",
            "LevelsChallengeRules", "DLSCoins50", "DLSCoins100", "DLSRainbow", "DLSRainbowBombs", "DLSHints2"
        };

        public static void Register()
        {
            Driver.RegisterPrefab("Challenges/Sprites", go => go.AddComponent<tk2dSpriteCollectionData>().spriteDefinitions =
                SpriteNames.Select(n => new tk2dSpriteDefinition { name = n }).ToArray());
            Driver.RegisterPrefab("CrownChallenge", Crown);
            Driver.RegisterPrefab("LevelsChallenge", Levels);
            Driver.RegisterPrefab("MountainChallenge", go => go.AddComponent<MountainChallenge>().button =
                Prefab("Challenges/MountainButton", b =>
                {
                    b.AddComponent<ChallengeButton>().uiItem = b.AddComponent<tk2dUIItem>();
                    Sprite(b, "Mountain");
                }).GetComponent<ChallengeButton>());
        }

        // The start view finds the mountain view beside it (transform.parent.Find("M3MountainView")). In the mountain
        // mode (the title's mountain button sets the intent) both sit under one parent, as in Unity's scene; other
        // modes never look for it, and keep the start view's path.
        public static void AddToM3Scene(M3StartViewHandler start)
        {
            Register();
            var view = ViewBuilder.Child(null, "M3MountainView").AddComponent<MountainView>();
            ViewBuilder.Fill(view);
            view.gameObject.SetActive(false);
            if (Object.FindObjectOfType<StateHolder>()?.intent != "MountainChallenge") return;
            var parent = new GameObject("M3MountainMode").transform;
            start.transform.SetParent(parent, false);
            view.transform.SetParent(parent, false);
        }

        // The crown event: its button (crowns held and time left) goes to the start view's centre; the warning, the
        // rules view and the new crown view; a booster picture for each crown.
        private static void Crown(GameObject go)
        {
            var crown = go.AddComponent<CrownChallenge>();
            crown.Button = ViewBuilder.Child(go.transform, "CrownButton").AddComponent<tk2dUIItem>();
            crown.ButtonText = ViewBuilder.Child(crown.Button.transform, "Text").AddComponent<tk2dTextMesh>();
            crown.ButtonSprite = Sprite(ViewBuilder.Child(crown.Button.transform, "Sprite"), "Crown_Icon");
            crown.TimeText = ViewBuilder.Child(crown.Button.transform, "Time").AddComponent<tk2dTextMesh>();
            crown.Warning = ViewBuilder.Child(go.transform, "CrownWarning");
            crown.WarningSprite = Sprite(ViewBuilder.Child(crown.Warning.transform, "Sprite"), "Crown1");
            crown.Warning.SetActive(false);
            crown.RulesView = ViewBuilder.Child(go.transform, "CrownRulesView").AddComponent<CrownChallengeRulesView>();
            crown.RulesView.ItemsView = ViewBuilder.Child(crown.RulesView.transform, "Items").AddComponent<CrownChallengeRulesItemsView>();
            crown.RulesView.ItemsView.Prefab = Prefab("Challenges/CrownRulesItem", i =>
            {
                var item = i.AddComponent<CrownChallengeRulesItemView>();
                item.Sprite = Sprite(ViewBuilder.Child(i.transform, "Sprite"), "Crown1");
                item.Pivot = ViewBuilder.Child(i.transform, "Pivot").transform;
            }).GetComponent<CrownChallengeRulesItemView>();
            ViewBuilder.Fill(crown.RulesView);
            crown.NewCrownView = ViewBuilder.Child(go.transform, "NewCrownView").AddComponent<NewCrownView>();
            crown.NewCrownView.CrownSprite = Sprite(ViewBuilder.Child(crown.NewCrownView.transform, "Crown"), "Crown1");
            ViewBuilder.Fill(crown.NewCrownView);
            crown.GetCrownSound = new AudioClip { name = "GetCrown" };
            crown.Boosters = new[] { "BombMatch5", "RainbowToken", "SmartRocketPackToken" }
                .Select(b => Prefab("Challenges/" + b, p => Sprite(p, b)).gameObject).ToArray();
        }

        // The wins event: its button (time left) goes to the start view's centre; the win view with its three chests.
        private static void Levels(GameObject go)
        {
            var levels = go.AddComponent<LevelsChallenge>();
            levels.button = ViewBuilder.Child(go.transform, "LevelsButton").AddComponent<tk2dUIItem>();
            Sprite(levels.button.gameObject, "Chest");
            levels.timeText = ViewBuilder.Child(levels.button.transform, "Time").AddComponent<tk2dTextMesh>();
            levels.getCrownSound = new AudioClip { name = "GetChest" };
            var win = levels.winView = ViewBuilder.Child(go.transform, "WinLevelsChallengeView").AddComponent<WinLevelsChallengeView>();
            win.ChestSlots = ViewBuilder.Child(win.transform, "ChestSlots").AddComponent<ChestSlotItems>();
            win.ChestSlots.Alignment = ItemsAlignment.Center;
            win.ChestSlots.Spacing = 250f;
            win.ChestSlots.Prefab = Prefab("Challenges/ChestSlot", ChestSlot).GetComponent<ChestSlotItem>();
            win.ChestProducts = new[]
            {
                Product<DLSCoins50>("Chest1"),
                List("Chest2", Product<DLSCoins100>("Coins100"), Product<DLSRainbow>("Rainbow")),
                List("Chest3", Product<DLSCoins100>("Coins100"), Product<DLSRainbowBombs>("RainbowBombs"), Product<DLSHints2>("Hints2")),
            };
            win.Rules = Sprite(ViewBuilder.Child(win.transform, "Rules"), "LevelsChallengeRules").gameObject;
            ViewBuilder.Fill(win);
        }

        // A chest: its count of wins, the chest button, and the popup with the prize (hidden, shown by the button).
        private static void ChestSlot(GameObject go)
        {
            var slot = go.AddComponent<ChestSlotItem>();
            slot.uiItem = go.AddComponent<tk2dUIItem>();
            Sprite(go, "Chest");
            slot.textMesh = ViewBuilder.Child(go.transform, "Wins").AddComponent<TextMeshPro>();
            slot.chestContentView = ViewBuilder.Child(go.transform, "Content").transform;
            slot.bgUiItem = ViewBuilder.Child(slot.chestContentView, "Bg").AddComponent<tk2dUIItem>();
            slot.chestContentView.gameObject.SetActive(false);
        }

        // A prize: its product and its picture, named after the product's class.
        private static DLSProduct Product<T>(string name) where T : DLSProduct =>
            Prefab("Challenges/Prizes/" + name, go => Sprite(go, typeof(T).Name).gameObject.AddComponent<T>()).GetComponent<DLSProduct>();

        private static DLSProduct List(string name, params DLSProduct[] products) =>
            Prefab("Challenges/Prizes/" + name, go => go.AddComponent<DLSList>().list = products.ToList()).GetComponent<DLSProduct>();

        private static GameObject Prefab(string path, Action<GameObject> build)
        {
            Driver.RegisterPrefab(path, build);
            return Driver.Prefab(path);
        }

        private static tk2dSprite Sprite(GameObject go, string name)
        {
            var sprite = go.AddComponent<tk2dSprite>();
            sprite.Collection = Driver.Prefab("Challenges/Sprites").GetComponent<tk2dSpriteCollectionData>();
            sprite.SetSprite(name);
            return sprite;
        }
    }
}
