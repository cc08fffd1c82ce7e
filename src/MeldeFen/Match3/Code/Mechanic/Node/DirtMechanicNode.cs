/*
 * Gives newly added simple tokens a Dirt level when they match the color of the level's
 * CollectTokens target. While enabled, the component listens to TopTokenAddedEvent. TryAddFlasher
 * reads the Dirt freq setting and, when it is nonzero, picks level 0 or 1 from MechanicLevels,
 * using GetFlasherWeight as the weight source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Utils;
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class DirtMechanicNode : MechanicNode<DirtMechanicNode>
    {
        private static readonly List<int> MechanicLevels = new List<int>
        {
            0,
            1
        };

        [PoolIt(Preload = 10)]
        public Transform Dirt;

        /// <summary>
        /// Subscribing and unsubscribing are paired with enable and disable. Because the handler is
        /// static, each enabled instance adds one more subscription of the same method.
        /// </summary>
        private void OnEnable()
        {
            M3Core.Instance.TopTokenAddedEvent += TryAddFlasher;
        }

        private void OnDisable()
        {
            M3Core.Instance.TopTokenAddedEvent -= TryAddFlasher;
        }

        private static void TryAddFlasher(string tokenName, AbstractToken newToken)
        {
            int freq = M3Core.Instance.GetMechanicValue("Dirt", "freq");
            // A freq of 0 turns the mechanic off before the target lookup, so no warning is
            // logged.
            if (freq == 0)
            {
                return;
            }
            var collectTokensTarget =
                M3Core.Instance.targets.FirstOrDefault(t => t.Type == PuzzleTargetType.CollectTokens);

            if (collectTokensTarget == null)
            {
                Debug.LogWarning("No collectTokensTarget");
                return;
            }

            // Any other token name, or a simple token of another color, keeps its Dirt value
            // unchanged.
            if (tokenName.Equals("SimpleToken") && collectTokensTarget.tokenColor == newToken.Color)
            {
                newToken["Dirt"] = MechanicLevels.Random(GetFlasherWeight);
            }
        }

        /// <summary>
        /// Level 0 always weighs 10 and level 1 weighs freq, so freq 5 gives weights 10 and 5.
        /// Other levels throw, but MechanicLevels holds only 0 and 1.
        /// </summary>
        private static int GetFlasherWeight(int mechanicLevel)
        {
            int freq = M3Core.Instance.GetMechanicValue("Dirt", "freq");
            switch (mechanicLevel)
            {
                case 0:
                    return 10;
                case 1:
                    return freq;
                default:
                    throw new ArgumentOutOfRangeException("mechanicLevel");
            }
        }
    }
}
