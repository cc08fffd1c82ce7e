/*
 * Booster product that adds one to the saved "RainbowBomb" count.
 */
namespace View.M3
{
    public class DLSRainbowBomb : DLS.DLSBooster
    {
        private const string BoosterKey = "RainbowBomb";

        protected override string Key { get { return BoosterKey; } }
    }
}
