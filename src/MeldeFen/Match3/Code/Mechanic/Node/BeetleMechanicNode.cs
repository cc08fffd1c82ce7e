/*
 * Spawns beetles between moves. After each move it queues every beetle-carrying token's
 * BeetleIntMechanic, then the node itself, into ReadyToActivateTokens. When the node is activated,
 * it counts tokens whose "Beetle" value is above zero. If that count is below both the level's
 * maxOnField option and the beetles still needed for the target, it puts a beetle on one randomly
 * chosen SimpleToken that has none.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class BeetleMechanicNode: MechanicNode<BeetleMechanicNode>, IActivatableMechanic
    {            
        [PoolIt(Preload = 10)]
        public Transform Beetle;



        private void OnEnable()
        {
            M3Core.Instance.MoveCompletedEvent += OnMoveCompleted;
        }
        
        private void OnDisable()
        {
            M3Core.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }

        private void OnMoveCompleted(string source)
        {
            // A token carries a beetle when its "Beetle" value is above zero. Each such token's
            // BeetleIntMechanic is queued.
            var beetleToken =  M3Core.Instance.tokens.Values.Where(token => token["Beetle"] > 0)
                .Select(token => token.GetMechanic<BeetleIntMechanic>());

            foreach (BeetleIntMechanic mechanic in beetleToken)
            {
                M3Core.Instance.ReadyToActivateTokens.Add(mechanic);
            }

            // The node is added after the token mechanics, so it sits last in the list for this
            // move.
            M3Core.Instance.ReadyToActivateTokens.Add(this);
        }

        public void Activate()
        {
            M3Core m3Core = M3Core.Instance;

            int countOfBeetles = m3Core.tokens.Values.Count(token => token["Beetle"] > 0);

            // Levels with no "Beetle" mechanic entry never spawn beetles.
            if (!m3Core.Mechanics.ContainsKey("Beetle"))
            {
                return;
            }

            var options = m3Core.Mechanics["Beetle"].Values;

            int maxOnField = options["maxOnField"];

            // First throws when the level has no Beetles target. The result is the target amount
            // minus the beetles already counted, for example 10 - 7 = 3.
            int maxTarget = m3Core.targets.First(inst => inst.Type == PuzzleTargetType.Beetles)
                .amount - m3Core.PuzzleValues.GetValue(PuzzleTargetType.Beetles, TokenColor.All);

            // Example: maxOnField 4 and maxTarget 3 with 3 beetles on the field adds nothing,
            // while 2 beetles lets one more appear.
            if (countOfBeetles < maxOnField &&  countOfBeetles < maxTarget)
            {
                List<SimpleToken> simpleBeetleTokens =
                    M3Core.Instance.tokens.Values.OfType<SimpleToken>().Where(token => token["Beetle"] == 0).ToList();

                // Shuffling and then taking the first entry picks one random candidate, so at most
                // one beetle is added per activation.
                simpleBeetleTokens.Shuffle();

                if (!simpleBeetleTokens.IsEmpty())
                {
                    simpleBeetleTokens[0]["Beetle"] = 1;
                }
            }
        }
    }
}
