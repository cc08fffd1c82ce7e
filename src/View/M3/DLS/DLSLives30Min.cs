/*
 * Unlimited-lives product with Minutes = 30; DLSUnlimitedLives adds one minute more.
 */
namespace View.M3.DLS
{
    public class DLSLives30Min : DLSUnlimitedLives
    {
        private const int _minutes = 30;

        public override int Minutes { get { return _minutes; } }
    }
}
