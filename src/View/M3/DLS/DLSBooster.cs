/*
 * Grants booster products. Acquire adds one to the saved count for every name in Keys or, when
 * Keys is empty, for Key alone. A missing entry starts at zero, and the game is saved afterwards.
 */
using System.Collections.Generic;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions.Algorithms;
using State;

namespace View.M3.DLS
{
    public abstract class DLSBooster : DLSProduct
    {
        /// <summary>
        /// Defaults to a shared empty list, so subclasses that override only Key take the
        /// single-key path.
        /// </summary>
        protected virtual List<string> Keys { get { return EmptyList; } }
        protected abstract string Key { get; }

        public override void Acquire()
        {
            var boosters = StateHolder.Instance.Save.Boosters;

            if (!Keys.IsEmpty())
            {
                foreach (var key in Keys)
                {
                    if (!boosters.ContainsKey(key)) boosters[key] = 0;
                    boosters[key]++;
                }
            }
            else
            {
                if (!boosters.ContainsKey(Key)) boosters[Key] = 0;
                boosters[Key]++;
            }

            StateHolder.Instance.SaveGame();
        }

        private static readonly List<string> EmptyList = new List<string>();
    }
}
