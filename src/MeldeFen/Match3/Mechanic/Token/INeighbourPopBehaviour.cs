/*
 * Called when a neighbouring token pops, with the token set and collateral bombs list.
 */
using System.Collections.Generic;
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Mechanic.Token
{
    public interface INeighbourPopBehaviour
    {
        void OnNeighbourPop(HashSet<AbstractToken> set, List<AbstractToken> collateralBombs);
    }
}
