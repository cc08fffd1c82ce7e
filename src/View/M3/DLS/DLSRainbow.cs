/*
 * Booster product that adds one to the saved "Rainbow" count.
 */
namespace View.M3.DLS
{
    public class DLSRainbow : DLSBooster
    {
        private const string BoosterKey = "Rainbow";

        protected override string Key { get { return BoosterKey; } }
    }
}
