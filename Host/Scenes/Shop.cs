// The shop and the special offer, built closed into the scenes whose views open them or take a purchase's
// credit (StateHolder.OnPurchaseDone reaches both): the tree (a shortfall's message opens the shop) and the match-3 level.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.View;
using UnityEngine;
using Object = UnityEngine.Object;
using View.M3;
using View.M3.DLS;
using View.M3.Items;
using View.Shop;

namespace Host.Scenes
{
    public static class Shop
    {
        // The shop (its two pages of lots filled by ShopViewHandler.UpdatePage) and the special offer; with shopButton,
        // the start view's shop button (its key LevelsView.OpenShop) under it.
        public static void Add(Transform shopButton = null)
        {
            var shop = ViewBuilder.View<ShopViewHandler>(typeof(ShopView), false,
                same: new[] { ("Items", "Items"), ("coinsText", "Coins"), ("hintsText", "Hints") });
            // The counters and the icons bought coins and hints fly to, in the resources bar; the window and its shade.
            M3Scene.Paths(shop.transform, "Resources/Coins", "Resources/Hints", "Window", "Bg");
            M3Scene.Paths(shop.transform, "Resources/Coins/Sprite", "Resources/Hints/Sprite");
            // The second page's lots grant bonus boosters besides their hints and coins.
            shop.shopPrizeTuples = new List<ShopPrizeTuple>
            {
                new ShopPrizeTuple { sku = "com.meldefen.blackies.hints3_v2", products = new List<DLSProduct> { Prize<DLSRainbowBomb>() } },
                new ShopPrizeTuple { sku = "com.meldefen.blackies.hints4_v2", products = new List<DLSProduct> { Prize<DLSRainbowBomb>(), Prize<DLSRainbowBombs>() } },
            };

            // The pager (ViewBuilder made it on the child "controller"): a horizontal page scroll area and its buttons.
            var pager = shop.controller;
            pager.initOnStart = false; // the shop's Open inits it
            pager.handler = shop.gameObject;
            pager.pagePrefab = Prefab("Shop/Page", go =>
            {
                var items = ViewBuilder.Child(go.transform, "Items").AddComponent<ShopItems>();
                items.Prefab = Item();
                items.Spacing = 250f;
            });
            var area = pager.scrollableArea = ViewBuilder.Child(pager.transform, "ScrollArea").AddComponent<tk2dUIPageScrollableArea>();
            area.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
            area.backgroundUIItem = ViewBuilder.Child(area.transform, "Background").AddComponent<tk2dUIItem>(); // not over the lots
            pager.contentContainer = area.contentContainer = ViewBuilder.Child(area.transform, "Content");
            foreach (var name in new[] { "PrevButton", "NextButton" }) ViewBuilder.Child(pager.transform, name).AddComponent<tk2dUIItem>();
            ViewBuilder.Child(pager.transform, "PageText").AddComponent<tk2dTextMesh>();

            // The special offer: its buttons and price texts on children named after its fields, the bonus list's item a
            // product's holder ("Center").
            var offer = ViewBuilder.View<SpecialOfferViewHandler>(typeof(SpecialOfferView), false);
            M3Scene.Paths(offer.transform, "Center");
            offer.GetComponentInChildren<SaleBonusItems>(true).Prefab = Prefab("Shop/SaleBonusItem", go =>
            {
                go.AddComponent<SaleBonusItem>();
                ViewBuilder.Child(go.transform, "Center");
            }).GetComponent<SaleBonusItem>();

            if (shopButton != null) ViewBuilder.Key(shopButton, "LevelsView.OpenShop");
            // A purchase's flying hints end by refreshing the board's counters: a closed one where the scene has none.
            if (Object.FindObjectsOfType<BoardResourcesViewHandler>(true).Length == 0)
                ViewBuilder.View<BoardResourcesViewHandler>(typeof(BoardResourcesView), false);
        }

        // A lot: its body and picture, the button (a price, or a coin price on the coins face), the free gift's timer,
        // the special offer's label and timer, the hints and coins it gives with their icons, the shine, the bonuses.
        static ShopItem Item()
        {
            return Prefab("Shop/Item", go =>
            {
                var item = go.AddComponent<ShopItem>();
                (string field, string path)[] parts =
                {
                    ("bodySprite", "Body"), ("lotSprite", "Lot"), ("button", "Button"), ("buttonSprite", "Button"),
                    ("buttonText", "Button/Text"), ("regularButtonSprite", "Button/Regular"), ("coinsButtonSprite", "Button/Coins"),
                    ("coinsPriceText", "Button/Coins/Price"), ("specialOffer", "SpecOffer"), ("specialOfferText", "SpecOffer/Text"),
                    ("specialOfferTimerText", "SpecOffer/TimerText"), ("freeTimerText", "TimerText"), // after, or Paths moves it
                    ("hintsSprite", "Resources/Hints/Sprite"), ("hintsText", "Resources/Hints/Text"),
                    ("coinsSprite", "Resources/Coins/Sprite"), ("coinsText", "Resources/Coins/Text"), ("shining", "Shining"),
                    ("bonusItems", "Bonuses"),
                };
                M3Scene.Paths(go.transform, parts.Select(p => p.path).Distinct().ToArray());
                ViewBuilder.Fill(item, parts);
                item.lotSprite.Collection = item.buttonSprite.Collection = Sprites();
            }).GetComponent<ShopItem>();
        }

        // A bonus product: the product that grants it, the shop item showing it, its picture.
        static DLSProduct Prize<T>() where T : DLSProduct
        {
            return Prefab("Shop/Prizes/" + typeof(T).Name, go =>
            {
                go.AddComponent<ShopBonusItem>();
                go.AddComponent<tk2dSprite>().SetSprite(Sprites(), Sprites().GetSpriteIdByName(typeof(T).Name));
                go.AddComponent<T>();
            }).GetComponent<T>();
        }

        // The pictures the lots name (ShopViewHandler.items, GetShopViewItem) and the bonuses'.
        static tk2dSpriteCollectionData Sprites()
        {
            return Prefab("Shop/Sprites", go => go.AddComponent<tk2dSpriteCollectionData>().spriteDefinitions =
                new[] { "ShopLot2", "ShopLot3", "ShopLot4", "ShopLot5", "Wood_Open", "IconMagnifyingGlass2", "BasicButtonYellow",
                        "BasicButtonGreen", "DLSRainbowBomb", "DLSRainbowBombs" }
                    .Select(n => new tk2dSpriteDefinition { name = n }).ToArray()).GetComponent<tk2dSpriteCollectionData>();
        }

        static GameObject Prefab(string path, Action<GameObject> build)
        {
            if (Driver.Prefab(path) == null) Driver.RegisterPrefab(path, build);
            return Driver.Prefab(path);
        }
    }
}
