/*
 * Product that adds one pickaxe to the save, writes it, then refreshes the board's pickaxe counter
 * through M3BoardViewHandler.
 */
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using State;

namespace View.M3.DLS
{
    public class DLSPickaxe : DLSProduct
    {
        public override void Acquire()
        {
            StateHolder.Instance.Save.pickaxes += 1;
            StateHolder.Instance.SaveGame();
            M3BoardViewHandler.Instance.UpdatePickaxeCount();
        }
    }
}
