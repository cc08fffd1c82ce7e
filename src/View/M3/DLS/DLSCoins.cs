/*
 * Product that adds a subclass-defined Amount to the saved coins and then saves the game at once.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using State;

namespace View.M3.DLS
{
    public abstract class DLSCoins : DLSProduct
    {
        protected abstract int Amount { get; }

        public override void Acquire()
        {
            StateHolder.Instance.Save.coins += Amount;
            StateHolder.Instance.SaveGame();
        }
    }
}
