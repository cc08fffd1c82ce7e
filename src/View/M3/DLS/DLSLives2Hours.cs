/*
 * Unlimited-lives product with Minutes = 120; DLSUnlimitedLives adds one minute more.
 */
namespace View.M3.DLS
{
    public class DLSLives2Hours : DLSUnlimitedLives
    {
        private const int _minutes = 120;

        public override int Minutes { get { return _minutes; } }
    }
}
