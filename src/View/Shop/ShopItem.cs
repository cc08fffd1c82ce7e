/*
 * Binds one shop lot's display data to its sprites, texts and button, and picks coin or regular
 * purchase handling from the price. It also attaches bonus products and an optional icon from the
 * handler's prize list, and drives the free lot's timer state. Init can run many times on one
 * item, because ConsumeFree calls it again. Its steps therefore avoid stacking click handlers,
 * bonus items or icons. Completed purchases are reported to ShopViewHandler.OnPurchaseDone, and
 * AcquireBonuses later grants the products stored by Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Assets.Scripts;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Items.Common;
using State;
using UnityEngine;
using View.M3.DLS;

namespace View.Shop
{
    public class ShopItem : ItemController
    {
        public tk2dBaseSprite bodySprite;
        public tk2dBaseSprite lotSprite;
        public tk2dUIItem button;
        public tk2dTextMesh buttonText;
        public tk2dBaseSprite buttonSprite;
        public tk2dTextMesh freeTimerText;
        public tk2dTextMesh specialOfferTimerText;
        public tk2dTextMesh specialOfferText;
        public tk2dTextMesh hintsText;
        public tk2dTextMesh coinsText;
        public Transform hintsSprite;
        public Transform coinsSprite;
        public GameObject specialOffer;
        public GameObject shining;

        public GameObject coinsButtonSprite;
        public GameObject regularButtonSprite;

        public tk2dTextMesh coinsPriceText;

        public ShopBonusItems bonusItems;
        
        /// <summary>
        /// This is set only by Init, and the click handlers and CheckNotifications dereference it,
        /// so they rely on Init having run.
        /// </summary>
        [NonSerialized]
        public ShopViewItem viewItem;

        /// <summary>
        /// This is the prize list last attached. It stays null when no prize tuple matched.
        /// </summary>
        private List<DLSProduct> products;
        
        public void Init(ShopViewItem shopViewItem)
        {
            viewItem = shopViewItem;
            
            // Apply ui values.
            bodySprite.color = shopViewItem.Color;
            lotSprite.SetSprite(shopViewItem.Sprite);
            buttonText.text = shopViewItem.ButtonText;
            buttonSprite.SetSprite(shopViewItem.ButtonSprite);
            
            // VALUES
            UpdateAvailableView(shopViewItem);
            hintsText.text = shopViewItem.Hints;
            coinsText.text = shopViewItem.Coins;
            
            // For example, a coinsPrice of 0 or below keeps the regular Click handler and sprite.
            var isCoinsPriced = viewItem.Data.coinsPrice > 0;

            // Removing both handlers first leaves exactly one subscribed after any number of Init
            // calls. Removing a handler that was never added does nothing.
            button.OnClick -= CoinsClick;
            button.OnClick -= Click;

            if (isCoinsPriced)
            {
                button.OnClick += CoinsClick;
                coinsPriceText.text = viewItem.Data.coinsPrice.ToString();
            }
            else
            {
                button.OnClick += Click;    
            }
            
            regularButtonSprite.gameObject.SetActive(!isCoinsPriced);
            coinsButtonSprite.gameObject.SetActive(isCoinsPriced);
            
            // A coin amount of zero or below hides the whole coins row, which is the parent of
            // coinsText.
            var coinsEnabled = shopViewItem.Data.values[1] > 0;
            if (!coinsEnabled)
            {
                coinsText.transform.parent.gameObject.SetActive(false);
            }

            // The entry matches on either skuId or key, so a free lot with no SKU can still match
            // by its key.
            var tuple = ShopViewHandler.Instance.shopPrizeTuples.FirstOrDefault(candidate => candidate.sku.Equals(shopViewItem.Data.skuId) || candidate.sku.Equals(shopViewItem.Data.key));
            if (tuple != null)
            {
                // Bonus items are added only when the prize list changes, so a repeated Init does
                // not add them again.
                if (products != tuple.products)
                {
                    products = tuple.products;
                    foreach (var product in products)
                    {
                        bonusItems.AddOne(product.GetComponent<ShopBonusItem>());
                    }
                }
                
                // A repeated Init finds the lot sprite already replaced and adds no second icon.
                if (tuple.iconPrefab != null && lotSprite.gameObject.activeSelf)
                {
                    lotSprite.gameObject.SetActive(false);
                    // The icon is created under the lot sprite's parent and placed at the lot
                    // sprite's local position.
                    var transform = Instantiate(tuple.iconPrefab, lotSprite.transform.parent);
                    transform.localPosition = lotSprite.transform.localPosition;
                }
            }
            
            specialOffer.SetActive(shopViewItem.IsSpecialOffer);
            shining.SetActive(shopViewItem.IsShining);
            
            if (shopViewItem.IsFree)
            {
                ShopViewHandler.Instance.SetFreeTimerTextMesh(freeTimerText);
                // The free lot's sprite is shown at double scale.
                lotSprite.scale = new Vector3(2f, 2f, 1f);
            }

            if (shopViewItem.IsSpecialOffer)
            {
                ShopViewHandler.Instance.SetSpecialOfferTimerTextMesh(specialOfferTimerText);
            }
        }

        private void UpdateAvailableView(ShopViewItem shopViewItem)
        {
            // An unavailable lot shows its countdown text in place of the button.
            button.gameObject.SetActive(shopViewItem.IsAvailable);
            freeTimerText.gameObject.SetActive(!shopViewItem.IsAvailable);
        }

        public void CheckNotifications()
        {
            var holder = StateHolder.Instance;
            // Only notifications whose value is false are acted on, and their values are left
            // unchanged here.
            foreach (var pair in holder.Notifications.Where(pair => !pair.Value))
            {
                if (pair.Key.Equals("free") && viewItem.IsFree)
                {
                    EnableFree();
                }

                if (pair.Key.Equals("offer") && viewItem.IsSpecialOffer)
                {
                    Constants.ShakeScaleBounce(specialOfferText.transform);
                }
            }
        }

        public void EnableFree()
        {
            // Clearing the handler's timer text means the timer no longer writes to this item.
            ShopViewHandler.Instance.SetFreeTimerTextMesh(null);
            viewItem.IsAvailable = true;
            UpdateAvailableView(viewItem);
            Constants.ShakeScaleBounce(button.transform);
        }

        private void CoinsClick()
        {
            // Completion is reported only from the callback passed to TrySpendCoins.
            StateHolder.Instance.Save.TrySpendCoins(viewItem.Data.coinsPrice, () =>
            {
                ShopViewHandler.Instance.OnPurchaseDone(viewItem.Data.skuId, viewItem);
            });
        }
        
        private void Click()
        {
            // A free lot is consumed and reported at once. In the editor, a paid lot is reported
            // with a null item and no store call. Otherwise the store purchase is started and
            // nothing is reported here.
            if (viewItem.IsFree)
            {
                ConsumeFree();
                ShopViewHandler.Instance.OnPurchaseDone(viewItem.Data.skuId, viewItem);
            }

            if (Application.isEditor && !viewItem.IsFree)
            {
                ShopViewHandler.Instance.OnPurchaseDone(viewItem.Data.skuId, null);
                return;
            }
            
            if (!viewItem.IsFree)
            {
                StateHolder.Instance.PurchaseProduct(viewItem.Data.skuId);
            }
        }

        private void ConsumeFree()
        {
            // The UTC time of this claim is stored as the last free date. The lot is marked
            // unavailable, and the timer text is handed back to the handler.
            StateHolder.Instance.Save.lastFreeDate = DateTime.UtcNow;
            viewItem.IsAvailable = false;
            ShopViewHandler.Instance.SetFreeTimerTextMesh(freeTimerText);
            // Init is called again to refresh the view, and its guards keep handlers, bonuses and
            // icons from doubling.
            Init(viewItem);
            GATracker.Instance.LogEvent("In-Game Store", "Purchase", "FreeHint", 0);
        }

        public void AcquireBonuses()
        {
            // This returns with nothing to grant when Init matched no prize tuple.
            if (products == null) return;
            foreach (var product in products)
            {
                // Each product is copied as a visual effect at local z -55 and faded up over 2
                // seconds. The copy is destroyed when its tween is killed.
                var fx = Instantiate(product);
                fx.transform.SetLocalZ(-55);
                Constants.FancyFadeUp(fx.transform, duration: 2)
                    .OnKill(() => Destroy(fx.gameObject));
                print("acquire " + product);
                // Acquire is called on the stored product itself, not on the effect copy.
                product.Acquire();
            }
        }
    }
}
