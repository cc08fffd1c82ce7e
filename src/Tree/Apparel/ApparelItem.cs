/*
 * One clickable apparel slot. Init spawns the prefab and shows a level lock or a price tag from
 * its ApparelData and the save state. A click on a locked slot does nothing. A click on a priced
 * slot tries to spend the currency with Unlock as the callback. A click on an owned slot reports
 * the prefab name to the apparels view and closes it.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using I2.Loc;
using Items.Common;
using State;
using TMPro;
using Gamelogic.Extensions;
using UnityEngine;

namespace Tree.Apparel
{
    public class ApparelItem : ItemController
    {
        public tk2dUIItem uiItem;

        public Transform apparelRoot;
    
        public GameObject lockObject;
        public TextMeshPro lockText;

        public GameObject priceObject;
        public TextMeshPro priceText;
        public Transform priceIconRoot;
    
        private GameObject apparel;

        private ApparelData data;
        private int apparelIndex;
    
        void OnEnable()
        {
            uiItem.OnClick += Click;
        }
        void OnDisable()
        {
            uiItem.OnClick -= Click;
        }

        /// <summary>
        /// The slot's state comes from which overlay Init left active, so Init must run before any
        /// click.
        /// </summary>
        void Click()
        {
            if (lockObject.activeSelf)
            {
                return;
            }

            if (priceObject.activeSelf)
            {
                switch (data.currency)
                {
                    case ApparelPriceCurrency.Coins:
                        // Unlock is passed as the callback, so the unlock and save happen only
                        // through the spend call.
                        AbstractLazySingleton<StateHolder>.Instance.Save.TrySpendCoins(data.price, Unlock);
                        break;
                    case ApparelPriceCurrency.Hints:
                        AbstractLazySingleton<StateHolder>.Instance.Save.TrySpendHints(data.price, Unlock);
                        break;
                    case ApparelPriceCurrency.MetaStars:
                        AbstractLazySingleton<StateHolder>.Instance.Save.TrySpendMetaStars(data.price, Unlock);
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
                return;
            }
            
            SetNewApparel();
        }

        /// <summary>
        /// Unlocks are keyed by the prefab's name, the same name Init checks with Contains, so that
        /// name has to be unique.
        /// </summary>
        void Unlock()
        {
            AbstractLazySingleton<StateHolder>.Instance.Save.UnlockedApparels.Add(apparel.name);
            
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
            
            SetNewApparel();
        }

        /// <summary>
        /// Setting the name before Close matters, because the view's close handler reads it.
        /// </summary>
        void SetNewApparel()
        {
            ApparelsView avatarView = Singleton<TreeView>.Instance.ApparelsView;
            avatarView.ApparelIndex = apparel.name;
            avatarView.Close();
        }
    
        public void Init(int i, GameObject apparel)
        {
            this.apparel = apparel;
            apparelIndex = i;
        
            // The clone goes under apparelRoot, and its ApparelData is what decides lock and
            // price.
            var obj = Instantiate(apparel, apparelRoot);

            data = obj.GetComponent<ApparelData>();
            // A prefab without ApparelData skips both the lock and the price, so it is usable at
            // once.
            if (data != null && AbstractLazySingleton<StateHolder>.Instance.Save.currentM3Puzzle < data.availableOnLevel)
            {
                lockObject.SetActive(true);

                var lockTextTemplate = LocalizationManager.GetTranslation("available_after_level");
                lockText.text = string.Format(lockTextTemplate, data.availableOnLevel);
            }
            else
            {
                lockObject.SetActive(false);

                // Only an unlocked, unowned apparel gets a price tag and a currency icon.
                if (data != null && !AbstractLazySingleton<StateHolder>.Instance.Save.UnlockedApparels.Contains(apparel.name))
                {
                    print("apparel name: " + apparel.name);
                    priceObject.SetActive(true);
                    priceText.text = data.price.ToString();

                    var icon = Instantiate(data.GetPrefabByType(), priceIconRoot);
                    icon.transform.ResetLocalPosition();
                    icon.scale = data.GetScaleByType();
                }
            }
        }
    }
}
