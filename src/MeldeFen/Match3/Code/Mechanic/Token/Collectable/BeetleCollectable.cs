/*
 * Component that marks its object as a collectable mechanic for the Beetles puzzle target.
 */
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Mechanic.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Token.Collectable
{
    public class BeetleCollectable : MonoBehaviour, ICollectableMechanic
    {
        public PuzzleTargetType PuzzleTargetType => PuzzleTargetType.Beetles;
    }
}
