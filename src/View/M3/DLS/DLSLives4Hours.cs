/*
 * Unlimited-lives product with Minutes = 240; DLSUnlimitedLives adds one minute more.
 */
namespace View.M3.DLS
{
    public class DLSLives4Hours : DLSUnlimitedLives
    {
        private const int _minutes = 240;

        public override int Minutes { get { return _minutes; } }
    }
}
