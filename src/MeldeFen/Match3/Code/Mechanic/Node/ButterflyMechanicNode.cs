/*
 * Drives butterfly tokens between moves. After each completed move, it queues every ButterflyToken
 * (highest Y first), then the node, into ReadyToActivateTokens. Activating the node tries to add
 * one new butterfly. That happens only when a Butterfly target exists, fewer than three
 * butterflies are on the board, and collected plus on-board butterflies is still below the target
 * amount. The new butterfly goes in a random column of row 0 whose cell is visible, has a visible
 * cell above it, and is empty or holds a free SimpleToken. Any token there is removed and replaced
 * by a ButterflyToken, which is then added to GoingToPopAttempt.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.MeldeFen.Match3;
using MeldeFen.Match3.Code.Mechanic.Token;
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
    public class ButterflyMechanicNode: MechanicNode<ButterflyMechanicNode>, IActivatableMechanic
    {        
        [PoolIt]
        public ButterflyToken Token;
        
        public GameObject Ballons;

        private void OnEnable()
        {
            M3Core.Instance.MoveCompletedEvent += OnMoveCompleted;
        }

        private void OnDisable()
        {
            M3Core.Instance.MoveCompletedEvent -= OnMoveCompleted;
        }

        private static void OnMoveCompleted(string arg)
        {
            // Ordering by descending Y means tokens with the largest Y value are queued first.
            var butterfliesBottomUp =  M3Core.Instance.tokens.Values.OfType<ButterflyToken>()
                .OrderByDescending(token => token.Point.Y).ToList();
          
            foreach (var token in butterfliesBottomUp)
            {
                M3Core.Instance.ReadyToActivateTokens.Add(token);
            }
            
            // The node is queued through the singleton getter after all the butterfly tokens.
            M3Core.Instance.ReadyToActivateTokens.Add(ButterflyMechanicNode.Instance);
        }

        public void Activate()
        {
            TryAddNew();
        }

        private static void TryAddNew()
        {
            M3Core m3 = M3Core.Instance;
            
            PuzzleTargetInst puzzleTargetInst =
                m3.targets.FirstOrDefault(t => t.Type == PuzzleTargetType.Butterfly);

            // Levels without a Butterfly target never spawn butterflies.
            if (puzzleTargetInst == null)
            {
                return;
            }

            int count = m3.tokens.Values.OfType<ButterflyToken>().Count();

            // No more than three butterflies are on the board at once, whatever the target.
            if (count >= 3)
            {
                return;
            }
            
            int colored = m3.PuzzleValues.GetValue(PuzzleTargetType.Butterfly, TokenColor.All);
            
            // Example: target 10, 6 collected and 3 on the board gives 9, which is below 10, so
            // one is added. With 7 collected the total is 10 and nothing is added.
            if (colored + count >= puzzleTargetInst.amount)
            {
                return;
            }
            
            RectPoint newButterflyPoint = FindNewButterflyPoint(m3);
                                    
            // A negative X is the (-1, -1) result meaning no column in row 0 qualified.
            if (newButterflyPoint.X < 0)
            {
                return;                        
            }
                                    
            // The existing occupant is removed before the butterfly is added at the same point.
            m3.RemoveByPoint(newButterflyPoint);

            AbstractToken token = m3.AddByPoint(newButterflyPoint, M3Prefabs.Instance.GetTokenByName("ButterflyToken"));
            
            m3.GoingToPopAttempt.Add(token);
        }

        private static RectPoint FindNewButterflyPoint(M3Core m3)
        {
            // Listing the columns 0 to width-1 and shuffling them tries the columns in random
            // order. The first one that passes every check wins.
            List<int> xes = new List<int>();

            for (int x = 0; x < m3.width; x++)
            {
                xes.Add(x);
            }
            
            xes.Shuffle();

            foreach (var x in xes)
            {
                // This expects a cell at (x, 0) for every column up to the board width.
                CellController cell = m3.Cells[new RectPoint(x, 0)];

                if (IsUpIsolated(cell))
                {
                    continue;
                }

                if (!cell.IsVisible)
                {
                    continue;
                }

                // An empty cell is accepted. An occupied cell qualifies only when it holds a
                // SimpleToken that is free.
                if (cell.Token != null && (!cell.Token.IsFree || !(cell.Token is SimpleToken)))
                {
                    continue;
                }

                return new RectPoint(x, 0);
            }
            
            return new RectPoint(-1, -1);
        }

        private static bool IsUpIsolated(CellController cell)
        {
            // A cell counts as isolated from above when it has no upper cell or that cell is
            // hidden.
            return cell.UpperCell == null || !cell.UpperCell.IsVisible;
        }
    }
}
