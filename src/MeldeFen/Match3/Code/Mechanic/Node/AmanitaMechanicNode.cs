/*
 * After each completed move, checks the Amanita tokens on the board together. When every one has
 * its "top" object hidden, it removes them all in one step and flags their columns for the gravity
 * pass. The subscription follows the component's enabled state.
 */
using System.Linq;
using MeldeFen.Match3.Code.Mechanic;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class AmanitaMechanicNode: MechanicNode<AmanitaMechanicNode>
    {
        [PoolIt(Preload = 30)]
        public AbstractToken Token;

        [PoolIt]
        public Transform Debris; 
        
        private void OnEnable()
        {
            M3Core.Instance.MoveCompletedEvent += OnMoveCompleted;
        }

        private void OnDisable()
        {
            M3Core.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }
        
        /// <summary>
        /// The string argument is not read here.
        /// </summary>
        public static void OnMoveCompleted(string arg)
        {
            var amanitaTokens = M3Core.Instance.tokens.Values.OfType<AmanitaToken>().ToList();

            // With no Amanita tokens on the board, there is nothing to check.
            if (amanitaTokens.Count <= 0)
            {
                return;
            }

            // A single token with a visible top keeps the whole group on the board.
            if (amanitaTokens.All(token => token.top.activeSelf == false))
            {
                foreach (var token in amanitaTokens)
                {
                    M3Core.Instance.RemoveToken(token.Point, token);
                    // The token's column is flagged so that gravity refills the gap left by the
                    // removal.
                    M3Core.Instance.Gravity.TEST_MarkedForFallDown[token.Point.X] = true;
                }
            }
        }
    }
}
