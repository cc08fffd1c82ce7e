/*
 * Shows a one-off discounted offer of hints plus two bonus products in place of the match-three
 * start view. Open waits for the start view to close, looks up the offer by the saved offer number
 * and passes it to Init, which fills the items, prices and discount. Buy fakes success in the
 * editor or starts a store purchase, and OnPurchaseDone grants everything, ends the offer and
 * saves. Close unbinds the buttons, animates out, reopens the start view and runs any queued hint
 * counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Assets.Scripts.Domain;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using State;
using View.M3;
using View.M3.DLS;
using View.M3.Items;
using View.MonoView;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Ads;

namespace Assets.Scripts.View {
    public class SpecialOfferViewHandler : MyViewHandler<SpecialOfferViewHandler> {
        /// <summary>
        /// Keyed by save.superOffer.number; a number with no entry makes Open close the view at
        /// once.
        /// </summary>
        public static Dictionary<int, OfferData> Offers = new Dictionary<int, OfferData> {
            { 1, new OfferData { newDummyDollarPrice = 0.99f, skuId = "com.meldefen.blackies.superoffer1" } },
            { 2, new OfferData { newDummyDollarPrice = 1.99f, skuId = "com.meldefen.blackies.superoffer2" } },
            { 3, new OfferData { newDummyDollarPrice = 2.99f, skuId = "com.meldefen.blackies.superoffer3" } }
        };
        
        [SerializeField] tk2dUIItem btnClose;
        [SerializeField] tk2dUIItem btnBuy;
        [SerializeField] tk2dUIItem btnBg;

        [SerializeField] private SaleBonusItems saleBonusItems;

        [SerializeField] tk2dTextMesh oldPrice;
        [SerializeField] tk2dTextMesh newPrice;

        [SerializeField] tk2dTextMesh discountValue;
        [SerializeField] tk2dTextMesh hintsAmount;

        private OfferData _offerData;

        List<DLSProduct> _products=new List<DLSProduct>();
        /// <summary>
        /// Set by OnPurchaseDone and run by Close's completion callback.
        /// </summary>
        private Action _runNumbersCallaback;

        protected override Expression<Func<object>> propertyExpression => () =>
            SpecialOfferView.IsVisible;

        public override bool OnBackButton() {
            Close();
            return true;
        }

        public override int ZOrder { get { return 2; } }

        public override void Open() {
            // The offer is read and shown only after the start view's close completes.
            M3StartViewHandler.Instance.Close().OnComplete(() => {
                int offerNumber=save.superOffer.number;
                OfferData offerData;
                Offers.TryGetValue(offerNumber,out offerData);

                // An unknown number leaves offerData null, and Close then reopens the start view.
                if(offerData==null){
                    Close();
                    return;
                }
                
                Init(offerData);
            });
        }

        private void Init(OfferData offerData) {
            this._offerData = offerData;
            // Finishes any running tween on the panel before opening and shaking it.
            gameObject.transform.DOComplete();
            base.Open();
            Constants.ShakeScale(1,gameObject.transform);
            
            // Close removes these same handlers, so each Init needs a matching Close or every
            // click would fire twice.
            btnClose.OnClick+=Close;
            btnBuy.OnClick+=Buy;
            btnBg.OnClick+=Close;

            _products.Clear();
            saleBonusItems.Clear();
            
            var bonuses = new[] { "RainbowBomb", "Pickaxe" };

            // Each name is looked up in the start view's product list; a missing one is skipped,
            // so zero to two items may appear.
            for (int i = 0; i < 2; i++) {
                DLSProduct product0=M3DSLViewHandler.Instance.List.FirstOrDefault((product => {
                    return product.name.Equals(bonuses[i]);
                }));

                if(product0!=null){
                    var item = saleBonusItems.AddOne();

                    item.Init(product0);
                    
                    _products.Add(item.Product);    
                }
            }

            var shopLot=ShopViewHandler.items.FirstOrDefault((data => "com.meldefen.blackies.hints3_v2".Equals(data.skuId)));

            if(shopLot != null) {
                // The editor shows the dummy prices, while devices show the store's price strings.
                if (Application.isEditor){
                    oldPrice.text = shopLot.dummyPrice;
                    newPrice.text = "$"+offerData.newDummyDollarPrice;
                }else{
                    oldPrice.text = StateHolder.Instance.GetProductPriceText(shopLot.skuId);
                    newPrice.text = StateHolder.Instance.GetProductPriceText(offerData.skuId);
                }

                // The discount always comes from the dummy dollar prices, rounded to a multiple of
                // 5: a $4.99 lot and a 0.99 offer give 4.00 / 4.99 = 80.2%, 80.2 / 5 = 16.03,
                // rounded to 16, times 5, shown as -80%.
                var priceNum0 = float.Parse(shopLot.dummyPrice.Trim('$'));
                var pricedif=priceNum0- offerData.newDummyDollarPrice;

                double discount=Math.Round( (pricedif / priceNum0)*100/5d)*5 ;

                discountValue.text = "-"+ discount +"%";
                hintsAmount.text = shopLot.values[0].ToString();
            }
        }
        
        public void Buy() {
            if(Application.isEditor){
                OnPurchaseDone(_offerData.skuId);
            }else{
                StateHolder.Instance.PurchaseProduct(_offerData.skuId);
            }
        }

        public void OnPurchaseDone(string skuId) {
            // Ignores calls with no offer loaded or with a sku for another product.
            if(save.superOffer == null || _offerData == null || _offerData.skuId != skuId) {
                return;
            }
            
            foreach(var product in _products) {
                product.Acquire();
            }

            // Items are detached before fading up, so the panel's close animation does not take
            // them along.
            foreach(var item in saleBonusItems.Items) {
                item.transform.SetParent(null);

                Constants.FancyFadeUp(item.transform, 0.5f);
            }

            var shopLot=ShopViewHandler.items.FirstOrDefault((data => "com.meldefen.blackies.hints3_v2".Equals(data.skuId)));

            // Hints come from the same shop lot Init displayed; the offer's end is set to the
            // current UTC time.
            save.AddHints(shopLot.values[0]);
            save.superOffer.ends = DateTime.UtcNow;

            // An empty sku skips the purchase counter, the banner hiding and the match-three
            // conversion count.
            if(!string.IsNullOrEmpty(skuId)) {
                ++save.purchases;
                SimpleSingleton<AdMob>.Instance.HideBanner();
                if("M3Scene".Equals(SceneManager.GetActiveScene().name)) {
                    save.IncIAPConversions(save.currentM3Puzzle);
                }
            }

            StateHolder.Instance.SaveGame();
            Close();
            
            StateHolder.Instance.SendFirebaseEvent("superoffer_purchased");

            
            // Counts the start view's hint text up from the total before the grant to the new
            // total.
            _runNumbersCallaback = () => {
                ShopViewHandler.RunNumbers(save.hints-shopLot.values[0], save.hints,
                M3StartViewHandler.Instance.HintsText, 0, 2);
            };
                
            
            // Flies the granted hints from the origin to the start view's hint icon.
            ResourceEmitterView.Instance.EmitResources(Vector3.zero, 
                M3StartViewHandler.Instance.HintsIcon.position,
                "Hints",shopLot.values[0],false,false,(() => {
            }));
        }

        public override void Close() {
            btnClose.OnClick-=Close;
            btnBuy.OnClick-=Buy;
            btnBg.OnClick-=Close;
            
            var sq= Constants.ShowCloseAnimation(new List<AnimationBundle> {
                new FadeInAnimationBundle {
                    Transform = transform.Find("Center"),
                }, new ScaleAnimationBundle {
                    Transform = transform.Find("Center"),
                    Scale = 0.8f
                }}, () => {
                    base.Close();

                    M3StartViewHandler.Instance.Open();
                    
                    if(_runNumbersCallaback!=null){
                        _runNumbersCallaback();
                    }
            });
        }
    }
    
    
    /// <summary>
    /// Holds the dummy price used for the editor display and the discount, and the sku that is
    /// bought and then matched in OnPurchaseDone.
    /// </summary>
    public class OfferData{
        public float newDummyDollarPrice;
        public string skuId;
    }
}
