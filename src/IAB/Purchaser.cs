using System;
using System.Linq;
using Assets.Scripts.View;
using UnityEngine;
using UnityEngine.Purchasing;

namespace IAB
{
    /// <summary>
    /// Unity IAP listener. The store controller and extensions are static, so every instance shares
    /// one initialized store.
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// These ids go through BuyProductID, which starts a purchase only for ids listed in
        /// ShopViewHandler.Skus.
        /// </summary>
        public static string kProductIDConsumable = "consumable";
        public static string kProductIDNonConsumable = "nonconsumable";
        public static string kProductIDSubscription = "subscription";

        private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
        private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;

        void Start()
        {
            // A later instance skips setup once the static store is ready.
            if (m_StoreController == null)
            {
                InitializePurchasing();
                
            }
        }
        
        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Every SKU is registered as consumable, so it can be bought again and must be granted
            // on each ProcessPurchase.
            foreach (var sku in ShopViewHandler.Skus)
            {
                builder.AddProduct(sku, ProductType.Consumable);
            }

            // Asynchronous. The result arrives in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        private bool IsInitialized()
        {
            // Both are set together in OnInitialized, so either being null means not ready.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }


        public void BuyConsumable()
        {
            // Buy the consumable product using its general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            BuyProductID(kProductIDConsumable);
        }


        public void BuyNonConsumable()
        {
            // Buy the non-consumable product using its general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            BuyProductID(kProductIDNonConsumable);
        }


        public void BuySubscription()
        {
            // Buy the subscription product using its general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            BuyProductID(kProductIDSubscription);
        }


        /// <summary>
        /// Returns null before initialization, or when the product or its price string is unknown.
        /// Callers need a fallback.
        /// </summary>
        public string GetProductPrice(string productId)
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                if (product != null && product.metadata != null && product.metadata.localizedPriceString != null)
                {
                    return product.metadata.localizedPriceString;
                }
            }

            return null;
        }

        public void BuyProductID(string productId)
        {
            // Needs initialization, a product available to buy and an id in Skus. Otherwise it
            // only logs and nothing is bought.
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase && ShopViewHandler.Skus.Contains(productId))
                {
                    m_StoreController.InitiatePurchase(product);
                    return;
                }
            }
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", productId));
        }


        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }


        //
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        /// <summary>
        /// Complete tells the store the purchase is finished and need not be delivered again. The
        /// grant in OnPurchaseDone therefore happens first. Unknown ids are completed too, after a
        /// log.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // A consumable product has been purchased by this user.
            var productId = args.purchasedProduct.definition.id;
            if (ShopViewHandler.Skus.Contains(productId))
            {
                State.StateHolder.OnPurchaseDone(productId, args.purchasedProduct.transactionID);
                print("TRANSACTION ID: " + args.purchasedProduct.transactionID);
            }
            else 
            {
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", productId));
            }
            return PurchaseProcessingResult.Complete;
        }


        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
            
            // Confirming finishes the pending transaction that the store reports as a duplicate.
            if(failureReason == PurchaseFailureReason.DuplicateTransaction)
            {
                m_StoreController.ConfirmPendingPurchase(product);
                Debug.Log("confirmed duplicate transaction");
            }
        }
    }
}
