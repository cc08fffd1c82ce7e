/*
 * Booster product that adds one to the saved "Bombs" count.
 */
namespace View.M3
{
    public class DLSBombs : DLS.DLSBooster
    {
        private const string BoosterKey = "Bombs";

        protected override string Key { get { return BoosterKey; } }
    }
}
