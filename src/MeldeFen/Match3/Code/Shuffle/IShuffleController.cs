/*
 * Shuffle hooks: on start, per free token moved, and on completion.
 */
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Shuffle
{
    public interface IShuffleController
    {
        void OnShuffleStart();
        void MoveToken(AbstractToken freeToken);
        void OnShuffleComplete();
    }
}
