/*
 * Unlimited-lives product with Minutes = 60; DLSUnlimitedLives adds one minute more.
 */
namespace View.M3.DLS
{
    public class DLSLives1Hour : DLSUnlimitedLives
    {
        private const int _minutes = 60;

        public override int Minutes { get { return _minutes; } }
    }
}
