/*
 * Asset describing a 2048 reward as a type and an amount; GetPrefabByType returns the coin or hint
 * sprite from ResourceEmitterView and throws for any other RewardType.
 */
using System;
using View;
using View.MonoView;
using UnityEngine;

namespace _2048 {
    [CreateAssetMenu(fileName = "New 2048Rewards", menuName = "2048Rewards")]
    public class Reward2048Object : ScriptableObject {
        public RewardType type;
        public int amount;

        public tk2dBaseSprite GetPrefabByType() {
            switch (type) {
                case RewardType.Coins:
                    return ResourceEmitterView.Instance.CoinSprite;
                case RewardType.Hints:
                    return ResourceEmitterView.Instance.HintSprite;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
