/*
 * Gives every newly added simple token a Flasher level of 0 or 1. While enabled it listens to
 * TopTokenAddedEvent, and TryAddFlasher picks a level from FlasherLevels with GetFlasherWeight as
 * the weight source. Unlike the dirt mechanic, there is no freq check and no color filter.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utils;
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class FlasherMechanicNode : MechanicNode<FlasherMechanicNode>
    {
        private static readonly List<int> FlasherLevels = new List<int>
        {
            0,
            1
        };

        [PoolIt(Preload = 20)]
        public FlasherBehaviour Flasher;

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
            if (tokenName.Equals("SimpleToken"))
            {
                newToken["Flasher"] = FlasherLevels.Random(GetFlasherWeight);
            }
        }

        /// <summary>
        /// Level 0 weighs colors*10 + freq and level 1 weighs freq. With 5 colors and freq 3 the
        /// weights are 53 and 3, and freq 0 gives level 1 no weight.
        /// </summary>
        private static int GetFlasherWeight(int flasherLevel)
        {
            int freq = M3Core.Instance.GetMechanicValue("Flasher", "freq");
            switch (flasherLevel)
            {
                case 0:
                    return M3Core.Instance.colors*10 + freq;
                case 1:
                    return freq;
                default:
                    throw new ArgumentOutOfRangeException("flasherLevel");
            }
        }
    }
}
