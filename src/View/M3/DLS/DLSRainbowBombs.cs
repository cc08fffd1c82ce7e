/*
 * Booster that adds one to both "Rainbow" and "Bombs". Key can be null here because DLSBooster
 * uses Keys whenever it is non-empty.
 */
using System.Collections.Generic;

namespace View.M3.DLS
{
    public class DLSRainbowBombs : DLSBooster
    {
        private readonly List<string> _keys = new List<string> { "Rainbow", "Bombs" };

        protected override string Key { get { return null; } }
        protected override List<string> Keys { get { return _keys; } }
    }
}
