/*
 * Kinds of reward in this namespace: coins or hints.
 */
using UnityEngine;

namespace _2048
{
    public enum RewardType
    {
        Coins, Hints
    }
}
