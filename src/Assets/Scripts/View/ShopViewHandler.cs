/*
 * Runs the shop window. A static catalogue of lots (one free lot, real-money store lots and one
 * lot priced in coins) is turned into ShopViewItem view models and shown either on two paged
 * ShopItems containers or in one tk2dItemsBinding list. Open picks a scene-specific close
 * behaviour, binds the coin and hint texts, and chooses the path with ENABLE_2_PAGES_SHOP, which
 * Open sets to true. The paged path stores each row in shopItemsDictionary, filled by UpdatePage,
 * and the list path uses _itemsBinding; EnableFree, OnPurchaseDone and Close read whichever one
 * that flag selects. OnPurchaseDone adds the lot's hints and coins to the save and animates them.
 * Update ticks the offer and free-lot countdowns every frame.
 */
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;
using Assets.Scripts.LevelsView;
using Assets.Scripts.Utils;
using Assets.Scripts.View.Attribute;
using Assets.Scripts.View.Handler;
using Assets.TK2DEasyBinding.Bindings;
using Assets.TK2DEasyBinding.Core;
using State;
using View.Shop;
using View.MonoView;
using Analytics;
using Gamelogic.Extensions;
using Platform;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Constants = Assets.Scripts.Constants;
using System.Collections;
using DG.Tweening;
using StateHolder = State.StateHolder;

namespace Assets.Scripts.View {
    /// <summary>
    /// Bound under the "ShopView" key. The handler supplies view models for the shop rows and
    /// reacts to clicks, completed purchases and the back button.
    /// </summary>
    [BindingValue("ShopView")]
    public class ShopViewHandler : MyViewHandler<ShopViewHandler>, ICustomItemHandler {
        /// <summary>
        /// Catalogue order matters. items[0] is the free lot used by EnableFree and InitContent,
        /// and items[4] is the row whose shine Close turns off. items[5..7] are the isSpecial offer
        /// lots that can be swapped into row 3. values[0] is the hint count and values[1] the coin
        /// count, as read in OnPurchaseDone.
        /// </summary>
        public static readonly List<ShopViewItemData> items = new List<ShopViewItemData> {
            new ShopViewItemData {
                // The free lot gives 1 hint and 10 coins. It has no skuId, so it never reaches the
                // store.
                values = new[] {1, 10},
                key = "free",
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints1_v2",
                dummyPrice = "$1.99",
                values = new[] {20, 75},
                sprite = "ShopLot2"
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints2_v2",
                dummyPrice = "$4.99",
                values = new[] {65, 250},
                sprite = "ShopLot3"
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints3_v2",
                dummyPrice = "$9.99",
                values = new[] {140, 750},
                sprite = "ShopLot4"
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints4_v2",
                dummyPrice = "$19.99",
                values = new[] {300, 1500},
                sprite = "ShopLot5"
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints5_v2",
                dummyPrice = "$1.99",
                values = new[] {65, 250},
                sprite = "ShopLot3",
                isSpecial = true,
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints6_v2",
                dummyPrice = "$7.99",
                values = new[] {140, 500},
                sprite = "ShopLot2",
                isSpecial = true,
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints7_v2",
                dummyPrice = "$11.99",
                values = new[] {300, 1000},
                sprite = "ShopLot4",
                isSpecial = true,
            },
            new ShopViewItemData {
                coinsPrice = 200,
                values = new[] {3, 0},
                sprite = "Wood_Open",
                key = "coins_lot",
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints1_page2",
                dummyPrice = "$9.99",
                values = new[] {145, 0},
                sprite = "Wood_Open",
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints2_page2",
                dummyPrice = "$19.99",
                values = new[] {315, 0},
                sprite = "Wood_Open",
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints3_page2",
                dummyPrice = "$29.99",
                values = new[] {475, 0},
                sprite = "Wood_Open",
            },
            new ShopViewItemData {
                skuId = "com.meldefen.blackies.hints5_v3",
                dummyPrice = "$39.99",
                values = new[] {750, 0},
                sprite = "Wood_Open",
            }
        };
        /// <summary>
        /// Every product id the store needs to know: non-empty skuIds from this catalogue plus
        /// those of the special offers. Union drops duplicates, and entries without a skuId, such
        /// as the free and coin lots, are left out.
        /// </summary>
        public static IEnumerable<string> Skus {
            get {
                var itemsIap = items.Where(data => !string.IsNullOrEmpty(data.skuId)).Select(data => data.skuId);
                var offerIap = SpecialOfferViewHandler.Offers.Values.Where(data => !string.IsNullOrEmpty(data.skuId)).Select(data => data.skuId);
                return itemsIap.Union(offerIap);
            }
        }
        public GameObject RemoveAllAdsNote;
        public Transform Items;
        /// <summary>
        /// Assigned only in InitItemsTheOldWay. The paged path leaves it unset.
        /// </summary>
        private tk2dItemsBinding _itemsBinding;
        /// <summary>
        /// Null-object default, so Close can call UpdateResourcesOnClose even before Open has
        /// picked a real behaviour.
        /// </summary>
        private IShopViewBehaviour _shopViewBehaviour = new NullShopViewBehaviour();
        private bool _closeWhenDone;
        private bool _showAdsWhenClose;
        /// <summary>
        /// Update writes the offer countdown here whenever the field is non-null and the mesh is
        /// active. Setting it to null stops that countdown.
        /// </summary>
        private tk2dTextMesh _specialOfferTimerTextMesh;
        /// <summary>
        /// Same for the free-lot countdown. When it runs out, Update calls EnableFree.
        /// </summary>
        private tk2dTextMesh _freeTimerTextMesh;
        public NewLevelsViewController controller;
        public tk2dTextMesh coinsText;
        public tk2dTextMesh hintsText;
        public GameObject pages;
        public List<ShopPrizeTuple> shopPrizeTuples;
        /// <summary>
        /// Keyed by the catalogue entry object itself, so OnPurchaseDone can find the on-screen row
        /// of the lot it just resolved.
        /// </summary>
        private readonly Dictionary<ShopViewItemData, ShopItem> shopItemsDictionary = new Dictionary<ShopViewItemData, ShopItem>();
        private int acitveSpecalOffer;
        /// <summary>
        /// Kept so that MakeCloseAnimationSequence can kill an opening animation that is still
        /// playing.
        /// </summary>
        private Sequence _openAnimationSequence;
        protected override Expression<Func<object>> propertyExpression => () => ShopView.IsVisible;
        /// <summary>
        /// Returns true so the back press counts as handled after the shop starts closing.
        /// </summary>
        public override bool OnBackButton() {
            Close();
            return true;
        }

        public override int ZOrder => 1;

        /// <summary>
        /// Paged setup. It hides the single list, shows the page container and has the controller
        /// lay out 2 pages starting at page 0. It expects shopItemsDictionary to hold an entry for
        /// items[0] by then.
        /// </summary>
        private void InitContent() {
            Items.gameObject.SetActive(false);
            pages.SetActive(true);
            controller.TotalPages = 2;
            controller.UpdatePages();
            controller.currentPageCenter = 0;
            controller.Init();
            shopItemsDictionary[items[0]].CheckNotifications();
            // Only the first row flagged as a special offer gets its notification check. The check
            // is skipped if no such row exists.
            var fo = shopItemsDictionary.Values.FirstOrDefault(item => item.viewItem.IsSpecialOffer);
            if (fo != null) {
                fo.CheckNotifications();
            }
            var stateHolder = StateHolder.Instance;
            // The keys are copied to a list so the dictionary can be written while looping. Every
            // notification is then marked as seen.
            var keys = stateHolder.Notifications.Keys.ToList();
            foreach (var key in keys) {
                stateHolder.Notifications[key] = true;
            }
        }
        /// <summary>
        /// Starts false and Open sets it to true, so calls made before the first Open use the
        /// _itemsBinding path.
        /// </summary>
        private bool ENABLE_2_PAGES_SHOP = false;
        public void Open(bool closeWhenDone = false, bool showAdsWhenClose = false) { // also serves Open(), as LevelsViewHandler calls it
            ENABLE_2_PAGES_SHOP = true;
            // Only a scene named "HopoverScene" gets the Hopover behaviour. Every other scene
            // refreshes the full resources view on close.
            _shopViewBehaviour = SceneManager.GetActiveScene().name.Equals("HopoverScene") ? new HopoverShopViewBehaviour() : new LevelsShopViewBehaviour();
            // Close shows the banner again only when showAdsWhenClose was passed as true.
            AdMob.Instance.HideBanner();
            _closeWhenDone = closeWhenDone;
            _showAdsWhenClose = showAdsWhenClose;
            // Clears any offer timer left from an earlier opening, so Update does not write to a
            // stale mesh.
            _specialOfferTimerTextMesh = null;

            Platf.Inst.UpdateShopView();

            // Both texts start at the current save values. OnPurchaseDone later counts them up
            // from there with RunNumbers.
            binding.SetText(() => ShopView.Hints, InputController.save.hints.ToString());
            binding.SetText(() => ShopView.Coins, InputController.save.coins.ToString());
            SetOnClick(() => ShopView.Back, () => { Close(); });
            // Builds the opening animation 0.1 s later. base.Open runs when that sequence
            // completes.
            DOTween.Sequence().SetDelay(0.1f).AppendCallback(() => {_openAnimationSequence = MakeOpenAnimationSequence();});
            if (ENABLE_2_PAGES_SHOP) {
                InitContent();
            } else {
                InitItemsTheOldWay();
            }
        }

        /// <summary>
        /// Single-list layout. It shows five rows, fills them into _itemsBinding, and then plays
        /// attention effects for notifications not yet seen.
        /// </summary>
        private void InitItemsTheOldWay() {
            var items = Items;
            _itemsBinding = items.GetComponent<tk2dItemsBinding>();

            _itemsBinding.Clear();
            // The first five non-special lots are catalogue entries 0 to 4, so a row index here
            // equals the catalogue index.
            var itemsArray = ShopViewHandler.items.Where(data => !data.isSpecial).Take(5).ToList();
            if (State.StateHolder.Instance.Offer != null) {
                // A live offer replaces row 3. The argument is evaluated after RemoveAt, when
                // Count is 4, so Offer.number 1 picks items[5].
                itemsArray.RemoveAt(3);
                itemsArray.Insert(3,ShopViewHandler.items[State.StateHolder.Instance.Offer.number + itemsArray.Count]);
            }
            for (int i = 0; i < itemsArray.Count; i++) {
                int number = i;
                var viewItem = GetShopViewItem(itemsArray, number);

                // Rows are appended at the end, so binding index equals number. OnClickOnItem and
                // OnPurchaseDone rely on this.
                _itemsBinding.InsertItem(_itemsBinding.ItemBindings.Count, viewItem, null);

                if (viewItem.IsFree) {
                    var item = _itemsBinding.ItemBindings[number];
                    // The free lot's icon is drawn at double scale, and its TimerText becomes the
                    // free countdown driven by Update.
                    item.GameObject.transform.Find("Sprite").GetComponent<tk2dBaseSprite>().scale = new Vector3(2, 2, 1);
                    SetFreeTimerTextMesh(item.GameObject.transform.Find("TimerText").GetComponent<tk2dTextMesh>());
                }

                if (viewItem.IsSpecialOffer) {
                    var item = _itemsBinding.ItemBindings[number];
                    SetSpecialOfferTimerTextMesh(item.GameObject.transform.Find("SpecOffer/TimerText").GetComponent<tk2dTextMesh>());
                }
            }

            var stateHolder = StateHolder.Instance;
            // A notification whose value is false counts as unseen. "free" shakes the free row and
            // "offer" shakes row 3; all are then marked seen.
            var notifications = stateHolder.Notifications.Where(pair => !pair.Value);
            foreach (var notification in notifications) {
                if (notification.Key.Equals("free")) {
                    EnableFree();
                }

                if (notification.Key.Equals("offer")) {
                    EnableSpecial();
                }
            }
            var keys = stateHolder.Notifications.Keys.ToList();
            foreach (var key in keys) {
                stateHolder.Notifications[key] = true;
            }
        }

        public void SetFreeTimerTextMesh(tk2dTextMesh textMesh) {
            _freeTimerTextMesh = textMesh;
        }

        public void SetSpecialOfferTimerTextMesh(tk2dTextMesh textMesh) {
            _specialOfferTimerTextMesh = textMesh;
        }

        /// <summary>
        /// Builds the view model for row number of itemsArray. The Click closure captures that
        /// number and entry.
        /// </summary>
        private ShopViewItem GetShopViewItem(List<ShopViewItemData> itemsArray, int number) {
            Color defaultColor = Color.white;
            // 173/256 gives an alpha of about 0.68 for ordinary rows. Special lots use the parsed
            // red colour instead.
            defaultColor.a = 173f / 256f;
            Color specialOfferColor;
            ColorUtility.TryParseHtmlString("#E54043FF", out specialOfferColor);
            defaultColor.a = 173f / 256f;

            var item = itemsArray[number];
            bool isFree = item.IsFree();
            bool isNoSku = string.IsNullOrEmpty(item.skuId);
            var price = item.dummyPrice;
            // In the editor the dummyPrice is shown. On a device, lots with a skuId show the price
            // text from StateHolder. A lot with neither, such as the coin lot, gets an empty
            // button text.
            if (!Application.isEditor && !isNoSku) {
                price = State.StateHolder.Instance.GetProductPriceText(item.skuId);
            }

            // Paid rows are always available, and the free row only while save.IsFreeAvailable()
            // holds. For values {20, 75} the row shows "20" hints and "+75" coins. The shine goes
            // on rows 4 and 9, the last row of each five-row page.
            var viewItem = new ShopViewItem {
                Color = item.isSpecial ? specialOfferColor : defaultColor,
                Sprite = !string.IsNullOrEmpty(item.sprite) ? item.sprite : "IconMagnifyingGlass2",
                ButtonText = isFree ? State.StateHolder.GetTranslation("free") : (string.IsNullOrEmpty(price)  ? string.Empty : price),
                IsAvailable = !isFree || save.IsFreeAvailable(),
                Hints = string.Empty + item.values[0],
                Coins = "+" + item.values[1],
                Click = () => { OnClickOnItem(number, item, isFree); },
                IsSpecialOffer = item.isSpecial,
                ButtonSprite = isFree ? "BasicButtonYellow" : "BasicButtonGreen",
                IsShining = number == 4 || number == 9,
                IsFree = isFree,
                Data = item,
            };
            return viewItem;
        }

        /// <summary>
        /// On the paged path the row handles this itself. On the list path the timer mesh is
        /// cleared first, so Update stops counting and calls this only once. The row is then
        /// rebound as available and its button shakes.
        /// </summary>
        public void EnableFree() {
            if (ENABLE_2_PAGES_SHOP) {
                shopItemsDictionary[items[0]].EnableFree();
                return;
            }
            _freeTimerTextMesh = null;
            var binding = _itemsBinding.ItemBindings[0];
            var viewItem = binding.Item as ShopViewItem;
            viewItem.IsAvailable = true;
            binding.SetItem(viewItem);
            Constants.ShakeScaleBounce(binding.GameObject.transform.Find("Button"));
        }

        /// <summary>
        /// Assumes the offer occupies binding 3, as placed by InitItemsTheOldWay.
        /// </summary>
        public void EnableSpecial() {
            var binding = _itemsBinding.ItemBindings[3];
            Constants.ShakeScaleBounce(binding.GameObject.transform.Find("SpecOffer/Text"));
        }

        /// <summary>
        /// Saves the current UTC time as lastFreeDate, which Update adds FreeHintEveryHour to for
        /// the next countdown. It then re-hooks the row's TimerText so the countdown shows again.
        /// </summary>
        private void ConsumeFree(ShopViewItem viewItem, tk2dItemBinding binding) {
            save.lastFreeDate = DateTime.UtcNow;
            viewItem.IsAvailable = false;
            _freeTimerTextMesh = binding.GameObject.transform.Find("TimerText").GetComponent<tk2dTextMesh>();
            binding.SetItem(viewItem);
            GATracker.Instance.LogEvent("In-Game Store", "Purchase", "FreeHint");
        }

        /// <summary>
        /// Reads the row from _itemsBinding by number. A free lot is consumed and credited at once
        /// through its view item. In the editor a paid lot is credited without the store. On a
        /// device only PurchaseProduct is called, and no crediting happens here.
        /// </summary>
        private void OnClickOnItem(int number, ShopViewItemData item, bool isFree = false) {
            var binding = _itemsBinding.ItemBindings[number];
            var viewItem = binding.Item as ShopViewItem;
            if (isFree) {
                ConsumeFree(viewItem, binding);
                OnPurchaseDone(item.skuId, viewItem);
            }

            if (Application.isEditor && !isFree) {
                OnPurchaseDone(item.skuId);
                return;
            }
            if (!isFree) {
                StateHolder.Instance.PurchaseProduct(item.skuId);
            }

        }

        /// <summary>
        /// With an empty skuId the lot comes from viewItem.Data, so viewItem must be given.
        /// Otherwise it is looked up in items by skuId, and an id not found there returns without
        /// crediting anything.
        /// </summary>
        public void OnPurchaseDone(string skuId, ShopViewItem viewItem = null) {
            var item = string.IsNullOrEmpty(skuId) ? viewItem.Data : items.FirstOrDefault(data => skuId.Equals(data.skuId));
            if (item == null) return;
            int coins = item.values[1];
            int hints = item.values[0];
            // With the shop hidden, the save is credited and saved without any animation.
            // Purchases and conversions are counted only for store lots.
            if (!IsVisible) {
                save.coins += coins;
                save.AddHints(hints);
                if (!string.IsNullOrEmpty(skuId)) {
                    save.purchases += 1;
                    save.IncIAPConversions(save.currentM3Puzzle);
                }
                StateHolder.Instance.SaveGame();
                return;
            }

            // The counters animate from the old to the new total before the save changes. With 100
            // coins and a +75 lot the text counts from 100 to 175 over 1 s, after a 1 s delay.
            RunNumbers(save.coins, save.coins + coins, coinsText);
            save.coins += coins;
            RunNumbers(save.hints, save.hints + hints, hintsText);
            save.AddHints(hints);
            if (!string.IsNullOrEmpty(skuId)) {
                save.purchases += 1;
                AdMob.Instance.HideBanner();
                // While the shop is visible, the conversion is counted only in the M3Scene.
                if (SceneManager.GetActiveScene().name.Equals("M3Scene")) {
                    save.IncIAPConversions(save.currentM3Puzzle);
                }
            }
            StateHolder.Instance.SaveGame();
            // Coins and hints fly from the row's icons to the shop's resource sprites. Only the
            // hints emission refreshes the board resources and closes the shop when closeWhenDone
            // was set.
            if (ENABLE_2_PAGES_SHOP) {
                shopItemsDictionary[item].AcquireBonuses();
                ResourceEmitterView.Instance.EmitResources(shopItemsDictionary[item].coinsSprite.position,
                    Views.Get<ShopViewHandler>().gameObject.transform.Find("Resources/Coins/Sprite").position, 
                    "Coins", coins, false, true);
                ResourceEmitterView.Instance.EmitResources(shopItemsDictionary[item].hintsSprite.position, 
                    Views.Get<ShopViewHandler>().gameObject.transform.Find("Resources/Hints/Sprite").position, 
                    "Hints", item.values[0], true, true, () => {
                    Views.Get<BoardResourcesViewHandler>().UpdateAmountText();
                    if (_closeWhenDone) {
                        Close();
                    }
                });
            } else {
                // Special lots sit in row 3. Any other lot uses its catalogue index, which matches
                // its row only for entries 0 to 4.
                var binding = _itemsBinding.ItemBindings[item.isSpecial ? 3 : ShopViewHandler.items.IndexOf(item)];
                ResourceEmitterView.Instance.EmitResources(binding, "Coins", coins);
                ResourceEmitterView.Instance.EmitResources(binding, "Hints", item.values[0], true, () => {
                    Views.Get<BoardResourcesViewHandler>().UpdateAmountText();
                    if (_closeWhenDone) {
                        Close();
                    }
                });
            }
        }

        /// <summary>
        /// Tweens a local integer from startValue to endValue and writes each step into textMesh.
        /// The default is a 1 s delay followed by a 1 s run.
        /// </summary>
        public static void RunNumbers(int startValue, int endValue, tk2dTextMesh textMesh, float delay = 1f, float duration = 1f) {
            var prevValue = startValue;
            DOTween.To(() => prevValue, (value) => {
                prevValue = value;
                textMesh.text = prevValue.ToString();
            }, endValue, duration).SetDelay(delay);
        }

        /// <summary>
        /// Returns the close animation so callers can chain after it. The view is only closed for
        /// real in that animation's completion callback.
        /// </summary>
        public Sequence Close() {
            UnbindAll();

            if (_showAdsWhenClose) {
                AdMob.Instance.ShowBanner();
            }
            _shopViewBehaviour.UpdateResourcesOnClose();
            if (ENABLE_2_PAGES_SHOP) {
                // Turns off the shine on catalogue entry 4, or on row 4 on the list path.
                shopItemsDictionary[items[4]].shining.SetActive(false);
            } else {
                var binding = _itemsBinding.ItemBindings[4];
                binding.Bindings.SetAll("IsShining", false);
            }
            return MakeCloseAnimationSequence();
        }

        /// <summary>
        /// The resources slide by -300 in Y while the window and background fade and the window
        /// scales to 0.8. base.Close runs at the end.
        /// </summary>
        private Sequence MakeCloseAnimationSequence() {
            _openAnimationSequence?.Kill();
            var window = gameObject.transform.Find("Window");
            return Constants.ShowCloseAnimation(
                new List<AnimationBundle>{
                    new YOffsetAnimationBundle{
                        Transform = transform.Find("Resources"),
                        Y = -300
                    },
                    new FadeInAnimationBundle{Transform = window, KeepSpriteValues = true},
                    new FadeInAnimationBundle{Transform = transform.Find("Bg"), KeepSpriteValues = true},
                    new ScaleAnimationBundle{Transform = window, Scale = 0.8f},
                }, 
                () => { 
                    base.Close();
                }
            );
        }

        /// <summary>
        /// Resources are placed at local Y -143 first. The same bundles as the close animation then
        /// play flagged IsBackward, and base.Open runs on completion.
        /// </summary>
        private Sequence MakeOpenAnimationSequence() {
            var window = gameObject.transform.Find("Window");
            var resources = gameObject.transform.Find("Resources");
            resources.SetLocalY(-143);
            return ShowOpenAnimation(
                new List<AnimationBundle>{
                    new ScaleAnimationBundle {Transform = window, Scale = 0.8f, IsBackward = true},
                    new YOffsetAnimationBundle{
                        Transform = transform.Find("Resources"),
                        Y = -300,
                        IsBackward = true
                    },
                    new FadeInAnimationBundle{Transform = window, KeepSpriteValues = true, IsBackward = true},
                    new FadeInAnimationBundle{
                        Transform = transform.Find("Bg"),
                        KeepSpriteValues = true,
                        IsBackward = true
                    },
                }, 
                () => { 
                    base.Open();
                }
            );
        }

        /// <summary>
        /// Runs only while the view is active. The offer text updates only while whole seconds
        /// remain, and it reads StateHolder.Instance.Offer whenever that mesh is set.
        /// </summary>
        void Update() {
            if (gameObject.activeSelf) {
                if ((_specialOfferTimerTextMesh != null) && _specialOfferTimerTextMesh.isActiveAndEnabled) {
                    var timeSpan = (int)StateHolder.Instance.Offer.EndsIn().TotalSeconds;
                    if (timeSpan > 0) {
                        _specialOfferTimerTextMesh.text = StateHolder.GetTranslation("offer_ends_in") + " " + TimeFormat.Format(timeSpan);
                    }
                }


                // The next free lot is due FreeHintEveryHour hours after lastFreeDate. If that is
                // 3 h and the last claim was 2 h ago, about 3600 s are shown. At 1 s or less
                // EnableFree is called.
                var end = StateHolder.Instance.Save.lastFreeDate.AddHours(Constants.FreeHintEveryHour);
                var timeSpan1 = (end - DateTime.UtcNow).TotalSeconds;
                if ((_freeTimerTextMesh != null) && _freeTimerTextMesh.isActiveAndEnabled) {
                    if (timeSpan1 > 1) {
                        _freeTimerTextMesh.text = StateHolder.GetTranslation("next_in") + " " + TimeFormat.Format((int)timeSpan1);
                    } else {
                        EnableFree();
                    }
                }
            }
        }

        /// <summary>
        /// Looks the product up in the catalogue first, then among special offers. An offer match
        /// yields a new entry with a "$"-prefixed dummy price and a fixed 140 hints and 0 coins. If
        /// neither matches, null is returned; productId must not be null.
        /// </summary>
        public ShopViewItemData GetItemByProductIdForAnalytics(string productId) {
            var item = items.FirstOrDefault(data => productId.Equals(data.skuId));
            if (item == null) {
                var itemOffer = SpecialOfferViewHandler.Offers.Values.FirstOrDefault(data => productId.Equals(data.skuId));
                if (itemOffer != null) {
                    item = new ShopViewItemData {
                        dummyPrice = "$" + itemOffer.newDummyDollarPrice,
                        values = new[] { 140, 0 }
                    };
                }
            }
            return item;
        }

        public void EnableRemoveAdsNote() {
            RemoveAllAdsNote.SetActive(true);
        }

        /// <summary>
        /// Rebuilds one five-row page of the ten non-special lots, with a live offer swapped into
        /// slot 3 as items[Offer.number + 5]. For pageNumber 1, start is 5 and end is Clamp(10, 0,
        /// 10) = 10, covering catalogue entries 9 to 12.
        /// </summary>
        public void UpdatePage(GameObject page, int pageNumber) {
            var itemsArray = ShopViewHandler.items.Where(data => !data.isSpecial).ToList();
            if (State.StateHolder.Instance.Offer != null) {
                itemsArray.RemoveAt(3);
                itemsArray.Insert(3,ShopViewHandler.items[State.StateHolder.Instance.Offer.number + 5]);
            }

            var items = page.GetComponentInChildren<ShopItems>(true); // the shop is still closed: it opens 0.1 s later
            items.Clear();
            int start = pageNumber * 5;
            int end = Mathf.Clamp(5 + pageNumber * 5, 0, 10); 
            for (int i = start; i < end; i++) {
                var viewItem = GetShopViewItem(itemsArray, i);
                var shopItem = items.AddOne();
                shopItem.Init(viewItem);
                // Each entry's key is overwritten on every rebuild, so the dictionary points at
                // the row created last.
                shopItemsDictionary[viewItem.Data] = shopItem;
            }
        }
    }

    /// <summary>
    /// Used in every scene except "HopoverScene". It refreshes the whole resources view when the
    /// shop closes.
    /// </summary>
    public class LevelsShopViewBehaviour : IShopViewBehaviour {
        public void UpdateResourcesOnClose() { Constants.UpdateResourcesView(); }
    }

    /// <summary>
    /// Used in "HopoverScene", where closing refreshes only the hints text.
    /// </summary>
    public class HopoverShopViewBehaviour : IShopViewBehaviour {
        public void UpdateResourcesOnClose() { Constants.UpdateHintsText(); }
    }

    /// <summary>
    /// Placeholder held until Open picks a behaviour. Closing with it refreshes nothing.
    /// </summary>
    public class NullShopViewBehaviour : IShopViewBehaviour {
        public void UpdateResourcesOnClose() { }
    }

    public class SpecialOfferView {
        public static object IsVisible;
    }
}
