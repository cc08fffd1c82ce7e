/*
 * Coin product whose Acquire adds 50 coins through DLSCoins.
 */
namespace View.M3.DLS
{
    public class DLSCoins50: DLSCoins
    {
        private int _amount = 50;

        protected override int Amount { get { return _amount; } }
    }
}
