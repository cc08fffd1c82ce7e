/*
 * Holds one apparel prefab's unlock level, price and currency, and gives the sprite and scale used
 * to draw its price icon.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using UnityEngine;
using View.MonoView;

namespace Tree.Apparel
{
    public class ApparelData : MonoBehaviour {
        public int availableOnLevel;
        public int price;
        public ApparelPriceCurrency currency;

        /// <summary>
        /// Each currency maps to a sprite on the shared resource emitter view; any other value
        /// throws.
        /// </summary>
        public tk2dBaseSprite GetPrefabByType()
        {
            switch (currency)
            {
                case ApparelPriceCurrency.Coins:
                    return AbstractMonoView<ResourceEmitterView>.Instance.CoinSprite;
                case ApparelPriceCurrency.Hints:
                    return AbstractMonoView<ResourceEmitterView>.Instance.HintSprite;
                case ApparelPriceCurrency.MetaStars:
                    return AbstractMonoView<ResourceEmitterView>.Instance.MetaStarSprite;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// MetaStars icons are drawn at 0.3 scale and every other currency at 0.4.
        /// </summary>
        public Vector3 GetScaleByType()
        {
            if (currency == ApparelPriceCurrency.MetaStars)
            {
                return Vector3.one * 0.3f;
            }
            else
            {
                return Vector3.one * 0.4f;
            }
        }
    }
}
