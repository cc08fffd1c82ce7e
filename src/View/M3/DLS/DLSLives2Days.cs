/*
 * Unlimited-lives product with Minutes = 2880; DLSUnlimitedLives adds one minute more.
 */
namespace View.M3.DLS
{
    public class DLSLives2Days : DLSUnlimitedLives
    {
        private const int _minutes = 2880;

        public override int Minutes { get { return _minutes; } }
    }
}
