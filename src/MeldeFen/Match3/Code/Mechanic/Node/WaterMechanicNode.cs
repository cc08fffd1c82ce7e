/*
 * Tops up bobbers on glass block tokens after each completed move. OnMoveCompleted queues this
 * node in M3Core's ReadyToActivateTokens. Activate then counts the glass blocks that already have
 * a bobber. It adds bobbers to random free glass blocks, never exceeding the mechanic's maxOnField
 * value or the Bobbers target amount still left to collect.
 */
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Mechanic.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class WaterMechanicNode : MechanicNode<WaterMechanicNode>, IActivatableMechanic
    {
        #region Pool

        [PoolIt]
        public Transform[] WaterBorders;

        [PoolIt]
        public Transform[] WaterRightInCorners;

        [PoolIt]
        public Transform[] WaterOutCorners;

        [PoolIt]
        public Transform ArrowMark;

        [PoolIt]
        public Transform Lilly;

        [PoolIt]
        public GlassBlockToken GlassBlockToken;

        [PoolIt]
        public AbstractToken GlassBlockToken2;

        [PoolIt]
        public Transform Bobber;

        [PoolIt]
        public Transform Bobbers;

        #endregion

        public AudioClip ArrowMoveSwoosh;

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
            M3Core.Instance.ReadyToActivateTokens.Add(this);
        }

        public void Activate()
        {
            var gameLogic = M3Core.Instance;
            // Counted before the key check, so this scan runs even when the level has no Bobbers
            // mechanic.
            var glassBlocksCount = gameLogic.tokens.Values.OfType<GlassBlockToken>().Count(token => token.HasBobber);
            var key = PuzzleTargetType.Bobbers.ToString();
            
            // Levels without a Bobbers mechanic get no bobbers.
            if (!gameLogic.Mechanics.ContainsKey(key)) return;
            
            var maxOnField = gameLogic.Mechanics[key].Values["maxOnField"];
            // Remaining bobbers = target amount minus progress already made; First throws if no
            // Bobbers target exists, so a level with this mechanic needs that target.
            var total = gameLogic.targets.First(inst => inst.Type == PuzzleTargetType.Bobbers).amount - gameLogic.PuzzleValues.GetValue(PuzzleTargetType.Bobbers, TokenColor.All);

            if (glassBlocksCount >= maxOnField || glassBlocksCount >= total) return;
            var glassBlokenTokens = gameLogic.tokens.Values.OfType<GlassBlockToken>().Where(token => !token.HasBobber).ToList();
            // Shuffling makes the first count entries a random pick of the free glass blocks.
            glassBlokenTokens.Shuffle();
            // Example: maxOnField 3, target 10, progress 8, so total is 2; with 1 existing bobber,
            // count = clamp(1, 0, min(free, 2)) = 1.
            var count = Mathf.Clamp(total - glassBlocksCount, 0, Mathf.Min(glassBlokenTokens.Count, maxOnField - glassBlocksCount));
            for (var i = 0; i < count; i++)
            {
                glassBlokenTokens[i].AddBobber();
            }
        }
    }
}
