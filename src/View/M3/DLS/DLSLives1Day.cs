/*
 * Unlimited-lives product with Minutes = 1440; DLSUnlimitedLives adds one minute more.
 */
namespace View.M3.DLS
{
    public class DLSLives1Day : DLSUnlimitedLives
    {
        private const int _minutes = 1440;

        public override int Minutes { get { return _minutes; } }
    }
}
