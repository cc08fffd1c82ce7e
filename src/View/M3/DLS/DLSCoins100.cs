/*
 * Coin product whose Acquire adds 100 coins through DLSCoins.
 */
namespace View.M3.DLS
{
    public class DLSCoins100 : DLSCoins
    {
        private int _amount = 100;

        protected override int Amount { get { return _amount; } }
    }
}
