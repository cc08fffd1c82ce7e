using Assets.MeldeFen.Common.Utils;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Shuffle
{
    /// <summary>
    /// Shuffle without effects, used while a level loads: each token is put straight onto the
    /// cell the shuffle gave it.
    /// </summary>
    public class SilentShuffleController : SimpleSingleton<SilentShuffleController>, IShuffleController
    {
        public void OnShuffleStart()
        {
        }

        public void MoveToken(AbstractToken freeToken)
        {
            freeToken.ResetTokenPosition();
        }

        public void OnShuffleComplete()
        {
        }
    }
}
