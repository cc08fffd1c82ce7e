/*
 * Product that passes a subclass-defined hint Amount to the save's AddHints, then saves the game.
 */
using MeldeFen.TK2DEasyBinding.MonoView;
using State;

namespace View.M3.DLS
{
    public abstract class DLSHints : DLSProduct
    {
        protected abstract int Amount { get; }

        public override void Acquire()
        {
            StateHolder.Instance.Save.AddHints(Amount);
            StateHolder.Instance.SaveGame();
        }
    }
}
