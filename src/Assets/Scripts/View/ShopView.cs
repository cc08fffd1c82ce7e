/*
 * Plain data types for the shop screen. ShopView holds untyped static slots, ShopViewItem carries
 * one lot's display state and click callback, and ShopViewItemData holds the configured lot with
 * its SKU, reward values and prices.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;
using View;
using View.Shop;
using Object = UnityEngine.Object;

namespace Assets.Scripts.View
{
    public class ShopView
    {
        public static object IsVisible;
        public static object Click;
        public static object Back;
        public static object Items;
        public static object Hints;
        public static object Coins;
    }
    public class ShopViewItem
    {
        public Color Color;
        public bool IsSpecialOffer;
        public string ButtonText;
        public bool IsAvailable;
        public string Hints;
        public string Coins;
        public System.Action Click;
        public string Sprite;
        public string ButtonSprite;
        public bool IsShining;
        public bool IsFree;
        public ShopViewItemData Data;
    }

    public class ShopViewItemData
    {
        public string skuId;
        public string dummyPrice;
        /// <summary>
        /// ShopItem reads index 1 as the coin amount of the lot, so this array needs at least two
        /// entries.
        /// </summary>
        public int[] values;
        public string sprite;
        public bool isSpecial;
        public string key;
        /// <summary>
        /// A value above zero makes ShopItem sell the lot for coins instead of through the store
        /// purchase path.
        /// </summary>
        public int coinsPrice;

        /// <summary>
        /// True only when there is no SKU and the key is exactly "free", using a case-sensitive
        /// comparison.
        /// </summary>
        public bool IsFree()
        {
            return string.IsNullOrEmpty(skuId) && "free".Equals(key);
        }
    }
}
